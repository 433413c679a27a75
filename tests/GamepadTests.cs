/*
 * Drives the main menu and the in-level pause with simulated pad axes and buttons, and with
 * pointer events. It then checks the selection kept by UIGamepadController and its roadmaps, and
 * the highlight: a material _Brightness of 1.2 with a scale of 1.05, against 1 and 1 when not
 * highlighted. It also checks which hint objects show for the current device. Axis input passes
 * true as a third argument, and button presses go through SettingsTests' helpers. Most tests start
 * from StartMenu, which waits half a second after the program starts before any input.
 */
using System.Linq;
using Assets.Scripts.Enums;
using GALROREN.Controllers;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus and the pause screen driven by the pad, highlights, and hints that follow the device.
/// </summary>
public class GamepadTests : GameTest
{
    /// <summary>
    /// Singleton read on each access, so it follows the menu scene currently loaded.
    /// </summary>
    private static UIManager Ui { get { return UIManager.Instance; } }

    private static UIGamepadController Pad { get { return UIGamepadController.Instance; } }

    /// <summary>
    /// Reads the highlight value from the Image's material, so the component must carry an Image
    /// whose material has _Brightness.
    /// </summary>
    private static float Brightness(Component c)
    {
        return c.GetComponent<Image>().material.GetFloat("_Brightness");
    }

    private void StartMenu()
    {
        StartProgram();
        Engine.RunSeconds(0.5f);
    }

    /// <summary>
    /// Holding the stick down moves the title roadmap one entry per 10 frames here, 0 to 1 to 2.
    /// Submit on entry 2 is expected to open the About window and switch the current roadmap to 19.
    /// </summary>
    [Fact]
    public void RoadmapNavigation()
    {
        StartMenu();
        UIGamepadRoadmap title = Pad.Roadmaps[0];
        Assert.Equal(0, title.CurrentSelect);
        Input.SetAxis("UIVertical", -1, true);
        Engine.Step(10);
        Assert.Equal(1, title.CurrentSelect);
        Engine.Step(10);
        Assert.Equal(2, title.CurrentSelect);
        Input.SetAxis("UIVertical", 0, true);
        Engine.RunSeconds(0.25f);
        SettingsTests.Press("Submit");
        Assert.True(Ui.AboutWindow.activeSelf);
        Assert.Equal(19, Pad._currentRoadmap);
        NoExceptions();
    }

    /// <summary>
    /// At start the play button is highlighted. Moving down must clear it fully within 0.1 seconds,
    /// highlight the settings button, and swap the plate sprite to variant 1.
    /// </summary>
    [Fact]
    public void Highlight()
    {
        StartMenu();
        var play = GameObject.Find("PlayButton").GetComponent<UIGamepadObject>();
        var settings = GameObject.Find("TitleSettingsButton").GetComponent<UIGamepadObject>();
        var plates = GameObject.Find("FirstMenu").GetComponent<GALRORENPlatesSpriteController>();
        Assert.Equal(1.2f, Brightness(play), 3);
        Assert.Equal(1.05f, play.transform.localScale.x, 3);
        SettingsTests.Stick("UIVertical", -1);
        Engine.RunSeconds(0.1f);
        Assert.Equal(1f, Brightness(play), 3);
        Assert.Equal(1f, play.transform.localScale.x, 3);
        Assert.Equal(1.2f, Brightness(settings), 3);
        Assert.Same(plates.PlateVariants[1], plates.Plate.sprite);

        // With the time scale at 0 the asserts below still expect the fade to progress, so the
        // highlight must run on unscaled time. After 0.07 seconds it is only part way, between
        // 1.01 and 1.19.
        Time.timeScale = 0;
        GameObject about = GameObject.Find("AboutButton");
        Pointer.Enter(about);
        Engine.RunSeconds(0.07f);
        float half = Brightness(about.transform);
        Assert.InRange(half, 1.01f, 1.19f);
        Engine.RunSeconds(0.25f);
        Assert.Equal(1.2f, Brightness(about.transform), 3);
        Assert.Equal(1.05f, about.transform.localScale.y, 3);
        Assert.Same(plates.PlateVariants[2], plates.Plate.sprite);
        Pointer.Exit(about);
        Engine.RunSeconds(0.3f);
        Assert.Equal(1f, Brightness(about.transform), 3);
        Assert.Equal(1f, about.transform.localScale.y, 3);
        NoExceptions();
    }

    /// <summary>
    /// StartProgram first writes the default prefs. The ten chapter-0 values and the Trailer flag
    /// are then saved, and RestartProgram reads them back as a later run would.
    /// </summary>
    [Fact]
    public void ChapterWheelByStick()
    {
        StartProgram();
        for (int l = 0; l < 10; l++)
        {
            PlayerPrefs.SetInt("Chapter0Level" + l, 2);
        }
        GALRORENSaveSystem.SetBool("Trailer", true);
        RestartProgram();
        Pointer.Click(GameObject.Find("PlayButton"));
        Engine.RunSeconds(0.5f);
        RotatingBall ball = Ui.rotatingBallWheel;
        Input.SetAxis("UIHorizontal", 1, true);
        Engine.Step(30);
        // Half a second of stick right is expected to turn the wheel to 45 degrees with its one
        // rotate sound playing. After release it settles at 72 degrees and the sound stops.
        Assert.Equal(45f, ball.transform.eulerAngles.z, 2);
        AudioSource rotate = ball.GetComponents<AudioSource>().Single();
        Assert.True(rotate.isPlaying);
        Input.SetAxis("UIHorizontal", 0, true);
        Engine.RunSeconds(1f);
        Assert.Equal(72f, ball.transform.eulerAngles.z, 2);
        Assert.False(rotate.isPlaying);
        SettingsTests.Press("Submit");
        Assert.True(Ui.LevelList.activeSelf);
        Assert.Equal("Swamp", Ui.RibbonText.text);
        Assert.Equal(MainMenuStates.Level, Ui._currentState);
        NoExceptions();
    }

    /// <summary>
    /// A second Settings press, like Cancel below, switches the state to Playing at once. The pause
    /// screen and the time scale are expected back only after 3.5 seconds.
    /// </summary>
    [Fact]
    public void PauseByPad()
    {
        Scenes.StartLevel(1, 1);
        UIController hud = UIController.Instance;
        SettingsTests.Press("Settings");
        Engine.RunSeconds(1f);
        Assert.True(hud.PauseScreen.activeSelf);
        Assert.Equal(InGameMenuStates.Pause, hud._currentState);
        Assert.Equal(0f, Time.timeScale);
        SettingsTests.Press("Settings");
        Assert.Equal(InGameMenuStates.Playing, hud._currentState);
        Engine.RunSeconds(3.5f);
        Assert.False(hud.PauseScreen.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        SettingsTests.Press("Settings");
        Engine.RunSeconds(1f);
        Assert.Equal(InGameMenuStates.Pause, hud._currentState);
        SettingsTests.Press("Cancel");
        Assert.Equal(InGameMenuStates.Playing, hud._currentState);
        Engine.RunSeconds(3.5f);
        Assert.Equal(1f, Time.timeScale);
        NoExceptions();
    }

    /// <summary>
    /// Builds a hint setter with one sprite and one position per device and a child label, a
    /// tutorial with one hint object per device, and a button that selects itself on start. The
    /// empty arrays give the button nothing to highlight. The keyboard is the device at start.
    /// </summary>
    [Fact]
    public void DeviceHints()
    {
        StartMenu();
        Transform canvas = Ui.transform;
        var hint = Build.Ui("Hint", canvas, typeof(Image)).AddComponent<GALRORENHintSetter>();
        Build.Ui("KeyLabel", hint.transform);
        hint.keyboardSprite = new Sprite("Key", Vector2.one);
        hint.joystickSprite = new Sprite("Pad", Vector2.one);
        hint.keyboardHintPosition = new Vector3(10, 20);
        hint.joystickHintPosition = new Vector3(30, 40);
        var tutorial = Build.With<GALRORENTutorialSpriteController>("Tutorial", canvas);
        tutorial.keyboardHint = Build.Object("KeyboardHint", tutorial.transform);
        tutorial.joystickHint = Build.Object("JoystickHint", tutorial.transform);
        var button = Build.Ui("StartButton", canvas, typeof(Image), typeof(Button)).AddComponent<GALRORENButtonController>();
        button.activeOnStart = true;
        button.ImagesToSaturate = new Image[0];
        button.TransformsToIncrease = new Transform[0];
        Engine.Step(2);
        Assert.True(tutorial.keyboardHint.activeSelf);
        Assert.False(tutorial.joystickHint.activeSelf);
        // Clearing the selection lets the later check show that the switch to the pad reselects
        // the start button.
        EventSystem.current.SetSelectedGameObject(null);

        // A pad button switches to the joystick. The hint must then take the pad sprite and
        // position (30, 40), and its keyboard label is hidden.
        SettingsTests.Press("Jump");
        Assert.Equal(GALRORENControlSchemeType.Joystick, GALRORENControllerPC.Instance._currentController);
        Assert.True(tutorial.joystickHint.activeSelf);
        Assert.False(tutorial.keyboardHint.activeSelf);
        Assert.Same(hint.joystickSprite, hint.GetComponent<Image>().sprite);
        Assert.Equal(new Vector2(30, 40), hint.GetComponent<RectTransform>().anchoredPosition);
        Assert.False(hint.transform.GetChild(0).gameObject.activeSelf);
        Assert.Same(button.gameObject, EventSystem.current.currentSelectedGameObject);

        // The Space key switches back. Two frames are run because the controller is expected to
        // see the key before the hints follow.
        Input.SetKey(KeyCode.Space, true);
        Engine.Step(2);
        Assert.Equal(GALRORENControlSchemeType.Keyboard, GALRORENControllerPC.Instance._currentController);
        Assert.True(tutorial.keyboardHint.activeSelf);
        Assert.False(tutorial.joystickHint.activeSelf);
        Assert.Same(hint.keyboardSprite, hint.GetComponent<Image>().sprite);
        Assert.True(hint.transform.GetChild(0).gameObject.activeSelf);
        NoExceptions();
    }

    /// <summary>
    /// Each pointer event must fire its listener exactly once. With switchSpeed 0.1, 0.2 seconds
    /// are enough for the button to reach full highlight.
    /// </summary>
    [Fact]
    public void SelectionHelpers()
    {
        StartMenu();
        var focus = Build.With<GALRORENFocusHelper>("FocusHelper");
        var pointer = Build.Ui("Pointed", Ui.transform, typeof(Image)).AddComponent<GALRORENPointerHandler>();
        int entered = 0, exited = 0;
        pointer.onPointerEnter = new UnityEvent();
        pointer.onPointerExit = new UnityEvent();
        pointer.onPointerEnter.AddListener(() => entered++);
        pointer.onPointerExit.AddListener(() => exited++);
        var button = Build.Ui("Selectable", Ui.transform, typeof(Image), typeof(Button)).AddComponent<GALRORENButtonController>();
        button.switchSpeed = 0.1f;
        button.ImagesToSaturate = new[] { button.GetComponent<Image>() };
        button.TransformsToIncrease = new[] { button.transform };
        Engine.Step(2);

        Pointer.Enter(pointer.gameObject);
        Pointer.Exit(pointer.gameObject);
        Assert.Equal(1, entered);
        Assert.Equal(1, exited);

        EventSystem.current.SetSelectedGameObject(button.gameObject);
        Engine.RunSeconds(0.2f);
        Assert.Equal(1.2f, Brightness(button), 3);
        Assert.Equal(1.05f, button.transform.localScale.x, 3);

        // SetDummyAsSelected is expected to leave the button selected for the next two frames,
        // hand the selection to dummyButton within 0.2 seconds, and clear the highlight.
        focus.SetDummyAsSelected();
        Engine.Step(2);
        Assert.Same(button.gameObject, EventSystem.current.currentSelectedGameObject);
        Engine.RunSeconds(0.2f);
        Assert.Equal("dummyButton", EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal(1f, Brightness(button), 3);
        Assert.Equal(1f, button.transform.localScale.x, 3);

        // Loading the menu scene right after the call must leave nothing selected.
        focus.SetDummyAsSelected();
        SceneManager.LoadScene(Scenes.MainMenu);
        Engine.RunSeconds(0.2f);
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        NoExceptions();
    }

    /// <summary>
    /// Before the program starts, HasPlayer must return false. Afterward it fills the ref argument
    /// with the player of id 0.
    /// </summary>
    [Fact]
    public void HasPlayerOnceRewiredIsReady()
    {
        Player player = null;
        Assert.False(GALRORENControlUtility.HasPlayer(ref player));
        StartProgram();
        Assert.True(GALRORENControlUtility.HasPlayer(ref player));
        Assert.Equal(0, player.id);
    }
}
