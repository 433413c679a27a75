/*
 * Drives the main menu from the program's start as a player would. Click and Press send pointer,
 * key or button input and then step frames, and each test reads UIManager's singleton and the
 * gamepad controller's roadmaps. RestartWith writes a saved run, with the trailer seen and star
 * counts per level, then restarts so the menu loads from those saves. Popups and the wheel
 * animate, so tests wait with RunSeconds before the next input; input sent during an animation is
 * expected to be ignored.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.Enums;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu's jobs (issue 4), from the program's start: the title, the trailer, the chapter
/// wheel, the level list, back, about and exit, the return from a level, popups, parallax, achievements.
/// </summary>
public class MenuTests : GameTest
{
    private static UIManager Ui
    {
        get { return UIManager.Instance; }
    }

    private static void Click(string name)
    {
        // GameObject.Find returns active objects only, so a hidden or missing button fails here
        // with its name as the message.
        Assert.True(Pointer.Click(GameObject.Find(name)), name);
        Frames(1);
    }

    private static void Press(KeyCode key)
    {
        // Down for one frame and up for one frame, so the release is seen too before the next
        // input.
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    private static void Press(string button)
    {
        Input.SetButton(button, true);
        Frames(1);
        Input.SetButton(button, false);
        Frames(1);
    }

    /// <summary>A later run with the trailer seen and that chapter's levels at these stars.</summary>
    private void RestartWith(int chapter, params int[] stars)
    {
        StartProgram();
        GALRORENSaveSystem.SetBool("Trailer", true);
        for (int l = 0; l < stars.Length; l++)
        {
            // Keys use the chapter less one and levels from 0: RestartWith(1, 3, 2) writes
            // Chapter0Level0 = 3 and Chapter0Level1 = 2.
            PlayerPrefs.SetInt("Chapter" + (chapter - 1) + "Level" + l, stars[l]);
        }
        // Saved before the restart so the reloaded program reads them.
        PlayerPrefs.Save();
        RestartProgram();
    }

    [Fact]
    public void TitlePlay()
    {
        StartProgram();
        var plates = Object.FindObjectOfType<GALRORENPlatesSpriteController>();
        // Hovering over About shows plate variant 2.
        Assert.True(Pointer.Enter(GameObject.Find("AboutButton")));
        Assert.Same(plates.PlateVariants[2], plates.Plate.sprite);
        AudioSource music = AudioManager.Instance.GetComponent<MusicObject>().MusicSource;
        Assert.True(music.isPlaying && music.volume > 0);
        // Play fades the music to volume 0 within 0.2 s and, on a first run, opens the trailer
        // scene ten frames later.
        Click("PlayButton");
        Engine.RunSeconds(0.2f);
        Assert.Equal(0f, music.volume);
        Frames(10);
        Assert.Equal(Scenes.Trailer, ActiveScene);

        // The restart keeps the trailer as seen, so Play now opens the chapter wheel with the
        // souls counter and back button, in Chapter state on roadmap 1.
        RestartProgram();
        Click("PlayButton");
        Assert.True(Ui.PizzaMenu.activeSelf && Ui.SoulsCounter.activeSelf && Ui.BackButton.activeSelf);
        Assert.False(Ui.FirstMenu.activeSelf);
        Assert.Equal(MainMenuStates.Chapter, Ui._currentState);
        Assert.Equal(1, UIGamepadController.Instance._currentRoadmap);
        NoExceptions();
    }

    [Fact]
    public void LegacyMainMenuShowsAndHidesItsObjects()
    {
        StartProgram();
        // UIMainMenu is built by hand, with its four objects hidden and three buttons wired to
        // Play, Settings and Exit.
        var menu = Build.Ui("UIMainMenu", null).AddComponent<UIMainMenu>();
        menu.PizzaMenu = Build.Ui("LegacyPizza", null);
        menu.PizzaSettingsButton = Build.Ui("LegacyPizzaSettings", null);
        menu.CloseSettingsButton = Build.Ui("LegacyCloseSettings", null);
        menu.SettingsScreen = Build.Ui("LegacySettings", null, typeof(Animator), typeof(UIAnimation));
        // The Hide clip lasts 0.25 s and fires DeactivateEvent at its end, so Escape hides the
        // close button at once but the settings screen only after the 0.3 s wait.
        menu.SettingsScreen.GetComponent<Animator>().SetClip("Hide", 0.25f, new KeyValuePair<float, string>(0.25f, "DeactivateEvent"));
        foreach (GameObject go in new[] { menu.PizzaMenu, menu.PizzaSettingsButton, menu.CloseSettingsButton, menu.SettingsScreen })
        {
            go.SetActive(false);
        }
        foreach (var button in new Dictionary<string, UnityAction> { { "LegacyPlay", menu.Play }, { "LegacySettingsButton", menu.Settings }, { "LegacyExit", menu.Exit } })
        {
            Build.Ui(button.Key, menu.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(button.Value);
        }
        Frames(1);

        Click("LegacySettingsButton");
        Assert.True(menu.SettingsScreen.activeSelf && menu.CloseSettingsButton.activeSelf);
        Press(KeyCode.Escape);
        Assert.False(menu.CloseSettingsButton.activeSelf);
        Engine.RunSeconds(0.3f);
        Assert.False(menu.SettingsScreen.activeSelf);

        Click("LegacyPlay");
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(menu.PizzaMenu.activeSelf && menu.PizzaSettingsButton.activeSelf);
        // Play hid the menu, and it is shown again because Click's GameObject.Find cannot reach
        // the Exit button under an inactive object.
        menu.gameObject.SetActive(true);
        Click("LegacyExit");
        Assert.True(Engine.QuitRequested);
        NoExceptions();
    }

    [Fact]
    public void TrailerShowsSubtitlesAndAnyButtonSkipsToTheFirstLevel()
    {
        StartProgram();
        Click("PlayButton");
        Frames(10);
        Assert.Equal(Scenes.Trailer, ActiveScene);
        // Thirty frames into the trailer the first subtitle shows, and the trailer is already
        // recorded as seen in both the save system and OurInfo.
        Frames(30);
        Text subtitles = GameObject.Find("Subtitles").GetComponent<Text>();
        Assert.Equal("Long ago the souls of the village were stolen.", subtitles.text);
        Assert.True(GALRORENSaveSystem.GetBool("Trailer"));
        Assert.True(InfoLoadManager.Instance.OurInfo.WasTrailer);

        // Space skips straight to chapter 1's Level_1.
        Press(KeyCode.Space);
        Frames(20);
        Assert.Equal("Assets/Scenes/Chapter1/Level_1.unity", ActiveScene);
        NoExceptions();
    }

    [Fact]
    public void TrailerEndLoadsTheFirstLevel()
    {
        StartProgram();
        Click("PlayButton");
        Frames(10);
        Text subtitles = GameObject.Find("Subtitles").GetComponent<Text>();
        // The subtitle is blank at about 3.2 s and shows the second line by 4.2 s, and the first
        // level is loaded by 11.2 s with CurrentLevel 1.
        Engine.RunSeconds(3.2f);
        Assert.Equal("", subtitles.text);
        Engine.RunSeconds(1f);
        Assert.Equal("One hero set out to bring them home.", subtitles.text);
        Engine.RunSeconds(7f);
        Assert.Equal("Assets/Scenes/Chapter1/Level_1.unity", ActiveScene);
        Assert.Equal(1, InfoLoadManager.Instance.CurrentLevel);
        NoExceptions();
    }

    [Fact]
    public void ChapterWheelOpensUnlockedChaptersOnly()
    {
        StartProgram();
        GALRORENSaveSystem.SetBool("Trailer", true);
        // Chapter 2 needs 5 stars and a fresh run has none, so clicking it opens the wrong-chapter
        // popup in Confirming state instead of the level list.
        Ui.ChapterStarsToUnlock[1] = 5;
        Click("PlayButton");
        Assert.Equal("0", Ui.SoulsCounter.transform.Find("Count").GetComponent<Text>().text);
        Click("Chapter2");
        Assert.True(Ui.WrongChapterPopup.activeSelf);
        Assert.False(Ui.LevelList.activeSelf);
        Assert.Equal(MainMenuStates.Confirming, Ui._currentState);
        Engine.RunSeconds(0.3f);
        Click("ChapterOkButton");
        Engine.RunSeconds(0.3f);
        Assert.False(Ui.WrongChapterPopup.activeSelf);
        Assert.Equal(MainMenuStates.Chapter, Ui._currentState);
        // After LockClick, the OK click must leave the menu in Chapter state.
        Ui.LockClick();
        Click("ChapterOkButton");
        Engine.RunSeconds(0.3f);
        Assert.Equal(MainMenuStates.Chapter, Ui._currentState);

        // Six levels at 3 stars and one at 2 sum to 20, shown on the souls counter; chapter 2 is
        // then open, while chapter 3's lock reads 45.
        RestartWith(1, 3, 3, 3, 3, 3, 3, 2);
        Assert.Equal("20", Ui.SoulsCounter.transform.Find("Count").GetComponent<Text>().text);
        Click("PlayButton");
        Transform chapter2 = GameObject.Find("Chapter2").transform;
        Assert.True(chapter2.Find("Open").gameObject.activeSelf);
        Assert.False(chapter2.Find("Locked").gameObject.activeSelf);
        Assert.Equal("45", GameObject.Find("Chapter3").transform.Find("Locked/Stars/Text").GetComponent<Text>().text);
        // Opening chapter 2 shows its level list, the ribbon "Swamp" and map sprite 1.
        Click("Chapter2");
        Assert.True(Ui.LevelList.activeSelf);
        Assert.Equal(MainMenuStates.Level, Ui._currentState);
        Assert.Equal("Swamp", Ui.RibbonText.text);
        Assert.Same(Ui.MapSprites[1], Ui.MapImage.sprite);
        NoExceptions();
    }

    [Fact]
    public void ChapterWheelTurnsByDragAndSettlesOnAChapter()
    {
        RestartWith(1, 3);
        Click("PlayButton");
        RotatingBall wheel = Ui.rotatingBallWheel;
        var pizza = (UIGamepadPizzaRoadmap)UIGamepadController.Instance.Roadmaps[1];
        Frames(2);
        // A 100-pixel drag starts the rotate loop sound. A second later the wheel rests at 72
        // degrees, the pizza roadmap's _prevChap is 2, and the sound has stopped.
        Assert.True(Pointer.Drag(wheel.gameObject, new Vector2(100, 0), new Vector2(100, 0)));
        Assert.True(SoundLoopAdditionalEvent.LoopSource(wheel.gameObject, "rotate").isPlaying);
        Engine.RunSeconds(1f);
        Assert.Equal(72f, wheel.transform.eulerAngles.z, 2);
        Assert.Equal(2, pizza._prevChap);
        Assert.False(SoundLoopAdditionalEvent.LoopSource(wheel.gameObject, "rotate").isPlaying);
        NoExceptions();
    }

    [Fact]
    public void LevelListShowsProgressAndPlaysOpenLevelsOnly()
    {
        // Level 1 at 0 stars leaves level 2 locked, so clicking it shows the popup and the main
        // menu scene stays.
        RestartWith(1, 0);
        Click("PlayButton");
        Click("Chapter1");
        Engine.RunSeconds(0.3f);
        Click("Level2");
        Assert.True(Ui.WrongLevelPopup.activeSelf);
        Engine.RunSeconds(1f);
        Assert.Equal(Scenes.MainMenu, ActiveScene);

        // With level 1 at 2 stars, two of its three star slots are on with the complete sprite,
        // level 2 is open, level 3 is locked, and only the first way part is drawn.
        RestartWith(1, 2);
        Click("PlayButton");
        Click("Chapter1");
        Transform level1 = Ui.LevelChoiceObjects[0], level2 = Ui.LevelChoiceObjects[1], level3 = Ui.LevelChoiceObjects[2];
        Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(s => level1.Find("Open/Plate").GetChild(s).gameObject.activeSelf));
        Assert.Same(Ui.LevelCompleteImage, level1.Find("Open/Plate").GetComponent<Image>().sprite);
        Assert.True(level2.Find("Open").gameObject.activeSelf && !level2.Find("Lock").gameObject.activeSelf);
        Assert.True(!level3.Find("Open").gameObject.activeSelf && level3.Find("Lock").gameObject.activeSelf);
        Assert.True(Ui.WayParts[0].enabled && !Ui.WayParts[1].enabled);
        Engine.RunSeconds(0.3f);
        Click("Level2");
        Frames(20);
        Assert.Equal("Assets/Scenes/Chapter1/Level_2.unity", ActiveScene);
        NoExceptions();
    }

    [Fact]
    public void BackWalksFromTheLevelListToTheTitle()
    {
        RestartWith(1, 1);
        Click("PlayButton");
        Click("Chapter1");
        Engine.RunSeconds(0.3f);
        // Escape from the level list steps back to Chapter and hides the list once its animation
        // ends.
        Press(KeyCode.Escape);
        Assert.Equal(MainMenuStates.Chapter, Ui._currentState);
        Engine.RunSeconds(0.3f);
        Assert.False(Ui.LevelList.activeSelf);

        Click("Chapter2");
        Engine.RunSeconds(0.3f);
        // Escape also closes the wrong-chapter popup, leaving the wheel in Chapter state.
        Press(KeyCode.Escape);
        Engine.RunSeconds(0.3f);
        Assert.False(Ui.WrongChapterPopup.activeSelf);
        Assert.True(Ui.PizzaMenu.activeSelf);
        Assert.Equal(MainMenuStates.Chapter, Ui._currentState);

        Click("Chapter1");
        Engine.RunSeconds(0.3f);
        // The back button's return takes longer, hence the 1.1 s wait; Cancel from Chapter then
        // goes to the first menu and roadmap 0.
        Click("BackButton");
        Engine.RunSeconds(1.1f);
        Assert.False(Ui.LevelList.activeSelf);
        Assert.Equal(MainMenuStates.Chapter, Ui._currentState);
        Press("Cancel");
        Assert.True(Ui.FirstMenu.activeSelf);
        Assert.False(Ui.PizzaMenu.activeSelf);
        Assert.Equal(MainMenuStates.FirstMenu, Ui._currentState);
        Assert.Equal(0, UIGamepadController.Instance._currentRoadmap);
        NoExceptions();
    }

    [Fact]
    public void AboutShowsUntilBackAndExitAsksFirst()
    {
        StartProgram();
        // About opens its window and sets IsOnAbout; Escape after the opening animation clears
        // both and returns to the first menu.
        Click("AboutButton");
        Assert.True(Ui.AboutWindow.activeSelf && Ui.IsOnAbout);
        Engine.RunSeconds(0.3f);
        Press(KeyCode.Escape);
        Engine.RunSeconds(0.3f);
        Assert.False(Ui.AboutWindow.activeSelf || Ui.IsOnAbout);
        Assert.True(Ui.FirstMenu.activeSelf);

        // Exit asks first: No closes the window and clears IsOnExit, and only Yes requests quit.
        Click("ExitButton");
        Assert.True(Ui.ExitConfirmWindow.activeSelf);
        Engine.RunSeconds(0.3f);
        Click("ExitNoButton");
        Engine.RunSeconds(0.3f);
        Assert.False(Ui.ExitConfirmWindow.activeSelf || Ui.IsOnExit);
        Click("ExitButton");
        Engine.RunSeconds(0.3f);
        Assert.False(Engine.QuitRequested);
        Click("ExitYesButton");
        Assert.True(Engine.QuitRequested);
        NoExceptions();
    }

    [Fact]
    public void ReturningFromALevelOpensItsChapterAtThatLevel()
    {
        // Ten levels at 3 stars leave Level4 open, and the level roadmap starts at selection 0.
        RestartWith(1, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3);
        Click("PlayButton");
        Click("Chapter1");
        Assert.Equal(0, UIGamepadController.Instance.Roadmaps[2].CurrentSelect);
        Engine.RunSeconds(0.3f);
        Click("Level4");
        Frames(20);
        Assert.Equal("Assets/Scenes/Chapter1/Level_4.unity", ActiveScene);

        // Escape inside the level, then ToMenu and ToMenuYes, return to the main menu.
        Press(KeyCode.Escape);
        Engine.RunSeconds(0.5f);
        Click("ToMenu");
        Engine.RunSeconds(0.5f);
        Click("ToMenuYes");
        Frames(3);
        Assert.Equal(Scenes.MainMenu, ActiveScene);
        // The menu reopens on chapter 1's level list with the ribbon "Village", on roadmap 2 with
        // selection 3, the zero-based index of Level4.
        Assert.True(Ui.LevelList.activeSelf);
        Assert.Equal(MainMenuStates.Level, Ui._currentState);
        Assert.Equal("Village", Ui.RibbonText.text);
        Assert.Equal(2, UIGamepadController.Instance._currentRoadmap);
        Assert.Equal(3, UIGamepadController.Instance.Roadmaps[2].CurrentSelect);
        NoExceptions();
    }

    [Fact]
    public void PopupAnimationsGuardTheMenu()
    {
        RestartWith(1, 1);
        Click("PlayButton");
        Click("Chapter1");
        // Opening chapter 1 starts an animation; Escape during it is ignored and the state stays
        // Level until the animation ends 0.3 s later.
        Assert.True(Ui.animationInProgress);
        Press(KeyCode.Escape);
        Assert.Equal(MainMenuStates.Level, Ui._currentState);
        Engine.RunSeconds(0.3f);
        Assert.False(Ui.animationInProgress);

        // Escape starts the closing animation with the list still shown, and a Settings click
        // during it opens nothing.
        Press(KeyCode.Escape);
        Assert.True(Ui.animationInProgress && Ui.LevelList.activeSelf);
        Click("SettingsButton");
        Assert.False(Ui.SettingsWindow.activeSelf);
        Engine.RunSeconds(0.3f);
        Assert.False(Ui.animationInProgress || Ui.LevelList.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void ParallaxLayersMoveAgainstTheMouseWithinTheirLimits()
    {
        StartProgram();
        var parallax = Object.FindObjectOfType<UIParallax>();
        // Mouse X +1 and Y -1 push the layers the other way, left and up. After 2 s the front has
        // moved farthest, then HalfedFront, then Back, all left of 0.
        Input.SetAxis("Mouse X", 1);
        Input.SetAxis("Mouse Y", -1);
        Engine.RunSeconds(2f);
        Assert.True(parallax.Front.anchoredPosition.x < parallax.HalfedFront.anchoredPosition.x);
        Assert.True(parallax.HalfedFront.anchoredPosition.x < parallax.Back.anchoredPosition.x && parallax.Back.anchoredPosition.x < 0);
        Assert.True(parallax.Front.anchoredPosition.y > 0);
        // After 20 s more each layer rests at its limit: the front at (-100, 100), and HalfedFront
        // and Back at x -75.
        Engine.RunSeconds(20f);
        Assert.Equal(-100f, parallax.Front.anchoredPosition.x, 3);
        Assert.Equal(100f, parallax.Front.anchoredPosition.y, 3);
        Assert.Equal(-75f, parallax.HalfedFront.anchoredPosition.x, 3);
        Assert.Equal(-75f, parallax.Back.anchoredPosition.x, 3);
        NoExceptions();
    }

    [Fact]
    public void AchievementsButtonOnlyWithAnInitializedPlatform()
    {
        StartProgram();
        Assert.False(Ui.AchievementsButton.activeSelf);
        APIManager.Instance.Initialized = true;
        // Once Initialized is set, the button shows after LoadLevel(-1, -1) and two frames, and
        // clicking it opens the achievements UI once.
        InfoLoadManager.Instance.LoadLevel(-1, -1);
        Frames(2);
        Assert.True(Ui.AchievementsButton.activeSelf);
        Click("AchievementsButton");
        Assert.Equal(1, Social.AchievementsUIShown);
        NoExceptions();
    }
}
