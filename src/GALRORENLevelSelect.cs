/*
 * On enable, sets the selected index of the third gamepad roadmap from saved progress.
 */
using UnityEngine;


using UnityEngine.EventSystems;


public class GALRORENLevelSelect : MonoBehaviour
{
    public bool changeChapter()
    {
        if (InfoLoadManager.Instance.galrorenCurrentChapter != InfoLoadManager.Instance.galrorenLastCurrentChapter)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private void OnEnable()
    {
        if (InfoLoadManager.Instance.AllLevelsComplete())
        {
            // With all levels complete, selects the last level minus one, never below 0; LastLevel
            // 0 or 1 gives 0, and 5 gives 4.
            UIGamepadController.Instance.Roadmaps[2].CurrentSelect = Mathf.Max(InfoLoadManager.Instance.LastLevel, 1) - 1;
        }
        else if (!InfoLoadManager.Instance.AllLevelsComplete() && !changeChapter())
        {
            // Otherwise the remembered level is restored only when the chapter is unchanged; after
            // a chapter change the index is left as it was.
            UIGamepadController.Instance.Roadmaps[2].CurrentSelect = UIManager.Instance.lastCurrentLevel;
        }
    }
}
