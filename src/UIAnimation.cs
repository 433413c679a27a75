/*
 * Sets the UI-animation flag on UIManager when one exists, and otherwise on UIController, whose
 * Restart, ReturnToMenu and ResumeButtonClick return early while the flag is set. DeactivateEvent
 * clears the flag and then hides this object. ResumeGameEvent passes through to
 * UIController.ResumeButtonClick.
 */
using UnityEngine;

public sealed class UIAnimation : MonoBehaviour
{
    public void DeactivateEvent()
    {
        AnimationIsDone();
        gameObject.SetActive(false);
    }

    public void AnimationIsDone()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.animationInProgress = false;
        }
        else if (UIController.Instance != null)
        {
            UIController.Instance.UIanimationInProgress = false;
        }
    }

    public void AnimationStarted()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.animationInProgress = true;
        }
        else if (UIController.Instance != null)
        {
            UIController.Instance.UIanimationInProgress = true;
        }
    }

    public void TryToHideAnimation()
    {
        gameObject.GetComponent<Animator>().SetTrigger("Hide");
    }

    public void ResumeGameEvent()
    {
        UIController.Instance.ResumeButtonClick();
    }
}
