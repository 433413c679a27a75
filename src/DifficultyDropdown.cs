using UnityEngine;
using GALROREN.Singleton;

/// <summary>
/// The difficulty row of the settings: shows a difficulty from 0 to 2 and hands every change to
/// UIManager.OnDifficultyChanged, which saves it. SetPrev makes the shown value the one that
/// SetPrevOption goes back to.
/// </summary>
public class DifficultyDropdown : MonoBehaviour
{
    public LocalizedText DifficultyText;

    public string[] DifficultyKeys = { "Easy", "Normal", "Hard" };

    private int _shown;

    private int _prev;

    private void OnEnable()
    {
        if (InfoLoadManager.Instance != null)
        {
            _shown = InfoLoadManager.Instance.OurInfo.Difficulty;
            _prev = _shown;
            Show();
        }
    }

    public void NextDifficultyLevel()
    {
        SetShown(Mathf.Min(_shown + 1, DifficultyKeys.Length - 1));
    }

    public void PreviousDifficultyLevel()
    {
        SetShown(Mathf.Max(_shown - 1, 0));
    }

    public void SetPrev()
    {
        _prev = _shown;
    }

    public void SetPrevOption()
    {
        SetShown(_prev);
    }

    private void SetShown(int difficulty)
    {
        if (difficulty == _shown)
        {
            return;
        }
        _shown = difficulty;
        Show();
        UIManager.Instance.OnDifficultyChanged(_shown);
    }

    private void Show()
    {
        DifficultyText.key = DifficultyKeys[_shown];
        DifficultyText.GetLocalizedText();
    }
}
