/*
 * Drives the menu scene's settings windows with simulated pad presses, stick pushes and pointer
 * clicks, then checks the UI manager's state, the pad controller's current roadmap number, saved
 * PlayerPrefs values and the texts on screen. Press, Stick and Click each wait a little after
 * their input so the next input counts as new. Most tests open the title settings by pad at a
 * given row, change a value and confirm it with Submit. They then change it again and press Cancel
 * to check that the confirmed value comes back.
 */
using System.Linq;
using Assets.Scripts.Enums;
using GALROREN.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The settings windows of the menu scene, driven by the pad (Input) and by clicks from the program's start.
/// </summary>
public class SettingsTests : GameTest
{
    private static UIManager Ui { get { return UIManager.Instance; } }

    private static UIGamepadController Pad { get { return UIGamepadController.Instance; } }

    /// <summary>Presses a pad button for one frame, then lets 0.25 s pass so the next press counts.</summary>
    internal static void Press(string button)
    {
        Input.SetButton(button, true, true);
        Engine.RunFrame();
        Input.SetButton(button, false, true);
        Engine.RunSeconds(0.25f);
    }

    /// <summary>Holds the stick on an axis for some frames, then lets it rest past the one-shot lock (0.3 s).</summary>
    internal static void Stick(string axis, float value, int frames = 1)
    {
        Input.SetAxis(axis, value, true);
        // How long the stick is held sets how far a slider moves: in Sliders, 30 frames to the
        // left take the music slider from 0.75 to 0.25.
        Engine.Step(frames);
        Input.SetAxis(axis, 0, true);
        // The 0.35 s rest is a little over the 0.3 s lock, so a Stick call made right after this
        // one registers as a new push.
        Engine.RunSeconds(0.35f);
    }

    private static void Click(string name)
    {
        // The object's name is the assertion message, so a failed click reports which object it
        // was aimed at.
        Assert.True(Pointer.Click(GameObject.Find(name)), name);
        Engine.RunSeconds(0.3f);
    }

    /// <summary>Opens the title's settings by pad and moves down to row `row` of its column.</summary>
    private void OpenTitleSettingsAt(int row, System.Action layout = null)
    {
        // The layout callback runs right after start and before the 0.5 s wait, so anything it
        // builds, or a language it sets, is in place before the window opens.
        StartProgram();
        layout?.Invoke();
        Engine.RunSeconds(0.5f);
        // One push down and Submit open the settings column from the title; each further push
        // moves one row down, so row 0 is the first row.
        Stick("UIVertical", -1);
        Press("Submit");
        for (int i = 0; i < row; i++)
        {
            Stick("UIVertical", -1);
        }
    }

    [Fact]
    public void Language()
    {
        LocalizedText village = null;
        // A Text with a LocalizedText keyed "Village" is built under the UI manager before
        // settings open, so the test can watch a text that is already shown update when the
        // language changes.
        OpenTitleSettingsAt(2, () => (village = Build.Ui("Village", Ui.transform, typeof(Text)).AddComponent<LocalizedText>()).key = "Village");
        Press("Submit");
        // Submit on the language row enters its own roadmap, 12, and a second Submit returns to
        // the settings column's roadmap, 3.
        Assert.Equal(12, Pad._currentRoadmap);
        Stick("UIHorizontal", 1);
        // One push right shows the next language in the row's second child before it is confirmed.
        Assert.Equal("Русский", GameObject.Find("LanguageRow").transform.GetChild(1).GetComponent<Text>().text);
        Press("Submit");
        Assert.Equal(3, Pad._currentRoadmap);
        // Confirming stores the language index in PlayerPrefs, here 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Language"));
        Assert.Equal("Деревня", village.GetComponent<Text>().text);

        // After two pushes left from the confirmed choice, currentLanguage already follows the row
        // while browsing; Cancel then restores the confirmed language and leaves settings for
        // FirstMenu.
        Press("Submit");
        Stick("UIHorizontal", -1);
        Stick("UIHorizontal", -1);
        Assert.Equal(LocalizationManager.Languages.Українська, LocalizationManager.currentLanguage);
        Press("Cancel");
        Assert.Equal(LocalizationManager.Languages.Русский, LocalizationManager.currentLanguage);
        Assert.Equal(MainMenuStates.FirstMenu, Ui._currentState);
        NoExceptions();

        // After a restart the stored language is loaded again, and the play button's label is
        // shown in it.
        RestartProgram();
        Assert.Equal(LocalizationManager.Languages.Русский, LocalizationManager.currentLanguage);
        Assert.Equal("Играть", GameObject.Find("PlayButton").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void Difficulty()
    {
        OpenTitleSettingsAt(3);
        var text = GameObject.Find("DifficultyRow").transform.GetChild(1).GetComponent<LocalizedText>();
        // The row holds a localisation key rather than fixed text, so the test checks the key,
        // which is the same in every language.
        Assert.Equal("Normal", text.key);
        Press("Submit");
        Assert.Equal(13, Pad._currentRoadmap);
        // Two pushes right from Normal reach Hard, which is saved as 2.
        Stick("UIHorizontal", 1);
        Stick("UIHorizontal", 1);
        Press("Submit");
        Assert.Equal(3, Pad._currentRoadmap);
        Assert.Equal("Hard", text.key);
        Assert.Equal(2, PlayerPrefs.GetInt("Difficulty"));

        Press("Submit");
        Stick("UIHorizontal", -1);
        // Unlike the label, the stored value changes while browsing: one push left already writes
        // 1, and Cancel writes the confirmed 2 back.
        Assert.Equal(1, PlayerPrefs.GetInt("Difficulty"));
        Press("Cancel");
        Assert.Equal("Hard", text.key);
        Assert.Equal(2, PlayerPrefs.GetInt("Difficulty"));
        NoExceptions();
    }

    [Fact]
    public void ResolutionFullscreenAndQuality()
    {
        // The language is set to Russian before the window opens, so every quality label below is
        // compared in that language.
        OpenTitleSettingsAt(6, () => LocalizationManager.currentLanguage = LocalizationManager.Languages.Русский);
        var screen = Ui.FirstMenuSettingsScreen.GetComponent<GALRORENGraphicsSettingController>();
        Text quality = screen.graphicsText;
        Press("Submit");
        // Pushing right previews the next quality label, and Cancel puts back the label of the
        // level that is applied.
        Stick("UIHorizontal", 1);
        Assert.Equal("Высокое", quality.text);
        Press("Cancel");
        Assert.Equal("Среднее", quality.text);
        Assert.Equal(3, Pad._currentRoadmap);

        Assert.Equal("1920 x 1080", screen.resolutionText.text);
        // Clicks work apart from the pad: clicking a row selects it and its Next arrow steps the
        // value, and a pending change shows the apply button's active sprite until ApplyButton
        // commits it.
        Click("ResolutionRow");
        Click("ResolutionNext");
        Assert.Equal("2560 x 1440", screen.resolutionText.text);
        Assert.Same(screen.applyButtonActiveSprite, screen.applyButtonImage.sprite);
        Click("QualityRow");
        Click("QualityNext");
        Assert.Equal("Высокое", quality.text);
        Click("ApplyButton");
        // Apply commits both pending values at once: quality level 2 and a screen 2560 wide.
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(2560, Screen.width);
        Assert.Same(screen.applyButtonUnactiveSprite, screen.applyButtonImage.sprite);

        Click("FullscreenRow");
        // Turning fullscreen off sets the resolution text back to 1920 x 1080, and QualityNext,
        // clicked without its row, steps from level 2 round to 0.
        Click("FullscreenNext");
        Assert.Equal("1920 x 1080", screen.resolutionText.text);
        Click("QualityNext");
        Assert.Equal("Выкл", screen.fullScreenText.text);
        Assert.Equal("Низкое", quality.text);
        Assert.Same(screen.applyButtonActiveSprite, screen.applyButtonImage.sprite);
        Click("ApplyButton");
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal("1920 x 1080", screen.resolutionText.text);
        NoExceptions();
    }

    [Fact]
    public void Sliders()
    {
        // Row 0 is the music slider; Submit enters its roadmap, 4.
        OpenTitleSettingsAt(0);
        Press("Submit");
        Assert.Equal(4, Pad._currentRoadmap);
        Slider music = GameObject.Find("MusicRow").GetComponent<Slider>();
        // Time is stopped, so the slider has to move while the game is paused.
        Time.timeScale = 0;
        Stick("UIHorizontal", 1, 15);
        // The last argument compares to 3 decimal places.
        Assert.Equal(0.75f, music.value, 3);
        Press("Submit");
        Assert.Equal(3, Pad._currentRoadmap);

        Press("Submit");
        Stick("UIHorizontal", -1, 30);
        Assert.Equal(0.25f, music.value, 3);
        // Cancel brings back the confirmed 0.75 and the column's roadmap, 3.
        Press("Cancel");
        Assert.Equal(0.75f, music.value, 3);
        Assert.Equal(3, Pad._currentRoadmap);
        NoExceptions();
    }

    [Fact]
    public void OpenAndClose()
    {
        StartProgram();
        GALRORENSaveSystem.SetBool("Trailer", true);
        // The title settings use roadmap 3 while open and go back to 0 when closed.
        Click("TitleSettingsButton");
        Assert.True(Ui.FirstMenuSettingsScreen.activeSelf);
        Assert.True(Ui.CloseSettingsButton.activeSelf);
        Assert.Equal(3, Pad._currentRoadmap);
        Assert.True(Pad.IsOnSettings);
        Click("CloseSettingsButton");
        Assert.False(Ui.FirstMenuSettingsScreen.activeSelf);
        Assert.False(Ui.CloseSettingsButton.activeSelf);
        Assert.Equal(0, Pad._currentRoadmap);
        Assert.False(Pad.IsOnSettings);

        Click("PlayButton");
        // From the chapter screen the settings window uses roadmap 6 and state Settings. Selecting
        // a row shows its arrows and the state SettingsButton. Each click on close steps back one
        // level: first out of the row, then out of the window into Chapter with roadmap 1.
        Click("SettingsButton");
        Assert.True(Ui.SettingsWindow.activeSelf);
        Assert.False(Ui.SettingsButton.activeSelf);
        Assert.Equal(6, Pad._currentRoadmap);
        Assert.Equal(MainMenuStates.Settings, Ui._currentState);
        Click("LanguageRow_2");
        GameObject arrows = Ui.LanguageSettingButton_2.transform.Find("Arrows").gameObject;
        Assert.True(arrows.activeSelf);
        Assert.Equal(MainMenuStates.SettingsButton, Ui._currentState);
        Click("CloseSettingsButton");
        Assert.False(arrows.activeSelf);
        Assert.True(Ui.SettingsWindow.activeSelf);
        Assert.Equal(MainMenuStates.Settings, Ui._currentState);
        Click("CloseSettingsButton");
        Assert.False(Ui.SettingsWindow.activeSelf);
        Assert.True(Ui.SettingsButton.activeSelf);
        Assert.Equal(1, Pad._currentRoadmap);
        Assert.Equal(MainMenuStates.Chapter, Ui._currentState);
        NoExceptions();
    }

    [Fact]
    public void TableHoldsEveryKeyTheScreensPass()
    {
        StartProgram();
        // Ukrainian is set because a key counts as covered only when its lookup gives something
        // other than the key itself.
        LocalizationManager.currentLanguage = LocalizationManager.Languages.Українська;
        // The true argument includes inactive children and empty keys are skipped; the difficulty
        // keys and the fixed on/off and quality keys are added because code passes them rather
        // than components.
        var keys = Ui.GetComponentsInChildren<LocalizedText>(true).Select(t => t.key).Where(k => k != "")
            .Concat(Ui.difficultyDropDown.DifficultyKeys).Concat(new[] { "On", "Off", "Low", "Medium", "High" });
        Assert.All(keys, key => Assert.NotEqual(key, LocalizationManager.GetLocalizedText(key)));
    }
}
