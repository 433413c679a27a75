/*
 * Backs a graphics settings panel. It keeps pending values for fullscreen mode, a quality index
 * and per-mode resolution indices, shows them as text, and applies them only in ApplyChanges.
 * Start reads the live state and snapshots it as start values. The SetStart methods restore
 * pending values from that snapshot, and ApplyChanges commits them and takes a new snapshot.
 * CheckGraphicsChanges, attached to settingsWasChanged while enabled, compares pending and start
 * values to pick the apply button's sprite. Resolution indices are stored on the resolution
 * manager, so cycling them changes its fields immediately.
 */
using GALROREN.Singleton;

using System;



using UnityEngine;

using UnityEngine.UI;


public class GALRORENGraphicsSettingController : MonoBehaviour
{
    /// <summary>
    /// The start values are read from GALRORENResolutionManager.Instance while edits go through this
    /// field, so both must point at the same manager.
    /// </summary>
    public GALRORENResolutionManager galrorenResolutionManager;

    /// <summary>
    /// Starts as an empty delegate so it can be invoked without a null check even when nothing is
    /// subscribed.
    /// </summary>
    public Action settingsWasChanged = delegate () { };

    public Image applyButtonImage;

    public UnityEngine.Sprite applyButtonActiveSprite;

    public UnityEngine.Sprite applyButtonUnactiveSprite;

    public Text resolutionText;

    public Text fullScreenText;

    public Text graphicsText;


    /// <summary>
    /// Pending quality level; SetGraphicsQualityText wraps it into the range 0 to 2.
    /// </summary>
    private int qualityIndex;

    private int startQualityIndex;

    private bool isFullScreen;

    private bool startFullScreen;

    /// <summary>
    /// Start values are used for the change check and by the SetStart revert methods.
    /// </summary>
    private int startWindowedResolution;

    private int startFullScreenResolution;

    private void OnEnable()
    {
        settingsWasChanged += CheckGraphicsChanges;
    }

    private void OnDisable()
    {
        settingsWasChanged -= CheckGraphicsChanges;
    }

    private void Start()
    {
        // The text setters run before the snapshot. SetGraphicsQualityText wraps qualityIndex
        // first, so a live level above 2 is stored as 0 in both the pending and start values.
        qualityIndex = QualitySettings.GetQualityLevel();
        isFullScreen = Screen.fullScreen;
        AssignResolutionText();
        SetGraphicsQualityText();
        SetFullScreenModeText();

        GetStartFullScreen();
        GetStartQualitySettings();
        GetStartResolution();
    }


    public void GetStartResolution()
    {
        startWindowedResolution = GALRORENResolutionManager.Instance.currentWindowedResolution;
        startFullScreenResolution = GALRORENResolutionManager.Instance.currentFullscreenResolution;
    }

    public void SetStartResolution()
    {
        galrorenResolutionManager.currentWindowedResolution = startWindowedResolution;
        galrorenResolutionManager.currentFullscreenResolution = startFullScreenResolution;
        AssignResolutionText();
    }

    /// <summary>
    /// Moves only the pending mode's index, wrapping past the last entry to 0; for example, with 4
    /// entries index 3 becomes 0.
    /// </summary>
    public void NextResolution()
    {
        if (isFullScreen)
        {
            galrorenResolutionManager.currentFullscreenResolution++;

            if (galrorenResolutionManager.currentFullscreenResolution > galrorenResolutionManager.FullscreenResolutions.Count - 1)
            {
                galrorenResolutionManager.currentFullscreenResolution = 0;
            }
        }
        else
        {
            galrorenResolutionManager.currentWindowedResolution++;

            if (galrorenResolutionManager.currentWindowedResolution > galrorenResolutionManager.WindowedResolutions.Count - 1)
            {
                galrorenResolutionManager.currentWindowedResolution = 0;
            }
        }

        AssignResolutionText();
    }

    /// <summary>
    /// Below 0, the index wraps to Count - 1, which is 3 for 4 entries.
    /// </summary>
    public void PreviousResolution()
    {
        if (isFullScreen)
        {
            galrorenResolutionManager.currentFullscreenResolution--;

            if (galrorenResolutionManager.currentFullscreenResolution < 0)
            {
                galrorenResolutionManager.currentFullscreenResolution = galrorenResolutionManager.FullscreenResolutions.Count - 1;
            }
        }
        else
        {
            galrorenResolutionManager.currentWindowedResolution--;

            if (galrorenResolutionManager.currentWindowedResolution < 0)
            {
                galrorenResolutionManager.currentWindowedResolution = galrorenResolutionManager.WindowedResolutions.Count - 1;
            }
        }

        AssignResolutionText();
    }

    /// <summary>
    /// Shows the pending mode's entry as width and height, for example "1920 x 1080".
    /// </summary>
    public void AssignResolutionText()
    {
        Vector2 resolution = new Vector2();

        if (isFullScreen)
        {
            resolution = galrorenResolutionManager.FullscreenResolutions[galrorenResolutionManager.currentFullscreenResolution];
            resolutionText.text = resolution.x + " x " + resolution.y;
        }
        else
        {
            resolution = galrorenResolutionManager.WindowedResolutions[galrorenResolutionManager.currentWindowedResolution];
            resolutionText.text = resolution.x + " x " + resolution.y;
        }
    }

    /// <summary>
    /// Only flips the pending flag and shows that mode's resolution; the screen mode changes in
    /// ApplyChanges.
    /// </summary>
    public void ChangeFullScreenMode()
    {
        isFullScreen = !isFullScreen;
        SetFullScreenModeText();
        AssignResolutionText();
    }

    public void GetStartFullScreen()
    {
        startFullScreen = isFullScreen;
    }

    public void SetStartFullScreen()
    {
        isFullScreen = startFullScreen;
        SetFullScreenModeText();
        AssignResolutionText();
    }

    public void SetFullScreenModeText()
    {
        LocalizedText fullScreenLocalizedText = fullScreenText.gameObject.GetComponent<LocalizedText>();

        fullScreenLocalizedText.enabled = false;

        if (isFullScreen)
        {
            fullScreenLocalizedText.key = "On";
        }
        else
        {
            fullScreenLocalizedText.key = "Off";
        }

        fullScreenLocalizedText.enabled = true;
    }

    public void GetStartQualitySettings()
    {
        startQualityIndex = qualityIndex;
    }

    public void SetStartQualityIndex()
    {
        qualityIndex = startQualityIndex;
        SetGraphicsQualityText();
    }

    public void NextGraphicsQuality()
    {
        qualityIndex++;
        SetGraphicsQualityText();
    }

    public void PreviousGraphicsQuality()
    {
        qualityIndex--;
        SetGraphicsQualityText();
    }

    private void SetGraphicsQualityText()
    {
        LocalizedText graphicsLocalizedText = graphicsText.gameObject.GetComponent<LocalizedText>();

        graphicsLocalizedText.enabled = false;

        // Wraps before choosing the key, so 3 becomes 0 and -1 becomes 2, letting Next and
        // Previous cycle Low, Medium, High in either direction.
        if (qualityIndex > 2)
        {
            qualityIndex = 0;
        }
        else if (qualityIndex < 0)
        {
            qualityIndex = 2;
        }

        if (qualityIndex == 0)
        {
            graphicsLocalizedText.key = "Low";
        }
        else if (qualityIndex == 1)
        {
            graphicsLocalizedText.key = "Medium";
        }
        else if (qualityIndex == 2)
        {
            graphicsLocalizedText.key = "High";
        }

        graphicsLocalizedText.enabled = true;
    }

    public void CheckGraphicsChanges()
    {
        // Green when any pending value differs from its start value, gray otherwise.
        if(!NothingToChange())
        {
            SetApplyButtonAsGreen();
        }
        else
        {
            SetApplyButtonAsGray();
        }
    }

    public void SetApplyButtonAsGreen()
    {
        applyButtonImage.sprite = applyButtonActiveSprite;
    }

    public void SetApplyButtonAsGray()
    {
        applyButtonImage.sprite = applyButtonUnactiveSprite;
    }

    public void ApplyChanges()
    {
        // Commits the resolution for the pending mode and then the quality level. The snapshot
        // calls afterwards make these the new baseline, so the change check finds nothing pending.
        galrorenResolutionManager.SetResolution(isFullScreen);
        QualitySettings.SetQualityLevel(qualityIndex);

        GetStartFullScreen();
        GetStartResolution();
        GetStartQualitySettings();

        AssignResolutionText();
        SetApplyButtonAsGray();

    }

    /// <summary>
    /// True only when mode, quality and the pending mode's resolution index all equal their start
    /// values.
    /// </summary>
    private bool NothingToChange()
    {
        if(startFullScreen == isFullScreen  && startQualityIndex == qualityIndex && !ResolutionWasChanged())
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Compares only the index of the pending mode, so a moved index in the other mode does not
    /// count as a change.
    /// </summary>
    private bool ResolutionWasChanged()
    {
        if (isFullScreen)
        {
            if(startFullScreenResolution == GALRORENResolutionManager.Instance.currentFullscreenResolution)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            if (startWindowedResolution == GALRORENResolutionManager.Instance.currentWindowedResolution)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
