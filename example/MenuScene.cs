/*
 * Builds the main menu and trailer scenes in code. MenuScene creates the managers and then one
 * 23-slot roadmap array that every builder fills. Roadmap stores each roadmap at a fixed slot, and
 * PadButton's leadsTo numbers point at those slots; for example, the About button leads to 19,
 * where the About window's roadmap is stored. Column and Row link neighbouring gamepad objects for
 * up/down or left/right moves. Settings is called twice with different suffixes and slot sets.
 * UIManager fields are read back by child index, so the order in which children are built matters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Audio;
using GALROREN.Controllers;
using GALROREN.Singleton;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public static partial class Scenes
{
    /// <summary>The main menu: the persistent managers and the menu canvas. UIManager reads the
    /// chapter buttons at canvas child 0 (MainMenuWindow), 1 (PizzaMenu), 1 (Worlds).</summary>
    public static void MenuScene()
    {
        // The managers come first, before anything that reads them.
        Managers();
        new GameObject("DifficultyAdjuster", typeof(DifficultyAdjuster));
        new GameObject("APIManager", typeof(APIManager));
        // The audio manager carries a music object set to the menu clip from Resources.
        new GameObject("AudioManager", typeof(AudioManager)).AddComponent<MusicObject>().Music = Resources.Load<AudioClip>("Music/Menu");
        new GameObject("EventSystem", typeof(EventSystem));
        // The manager lives on from the first menu load; the settings must edit that one.
        GALRORENResolutionManager resolutions = GALRORENResolutionManager.Instance != null ? GALRORENResolutionManager.Instance : ResolutionManager();

        // Slots 0 to 22 are each filled once below: 0 to 2 by the title, wheel and level list; 3
        // to 8 and 12 to 18 and 20 to 22 by the two settings windows; and 9, 10, 11 and 19 by the
        // popups.
        var maps = new UIGamepadRoadmap[23];
        var gamepad = Build.With<UIGamepadController>("UIGamepadController");
        gamepad.Roadmaps = maps;
        // The non-public instance field is set by reflection. If its name does not match, GetField
        // returns null and SetValue throws.
        typeof(UIGamepadController).GetField("delayAfterOneShot", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gamepad, 0.3f);

        Transform canvas = Build.Ui("MenuCanvas", null).transform;
        var ui = canvas.gameObject.AddComponent<UIManager>();
        // There is one star threshold per chapter, and chapter 1 needs 0 stars.
        ui.ChapterStarsToUnlock = new[] { 0, 20, 45, 75, 105 };
        ui.MainMenuWindow = Build.Ui("MainMenuWindow", canvas);
        // The title and wheel are both built under MainMenuWindow, before the level list.
        ui.FirstMenu = Title(ui, ui.MainMenuWindow.transform, maps);
        ui.PizzaMenu = Wheel(ui, ui.MainMenuWindow.transform, maps);
        ui.LevelList = LevelList(ui, canvas, maps);
        // The souls counter and three of the buttons start hidden; the achievements button stays
        // visible.
        ui.SoulsCounter = Hidden(Build.Ui("SoulsCounter", canvas));
        Build.Ui("Icon", ui.SoulsCounter.transform, typeof(Image));
        Build.Ui("Count", ui.SoulsCounter.transform, typeof(Text));
        ui.SettingsButton = Hidden(Button("SettingsButton", canvas, ui.OpenSettings));
        ui.BackButton = Hidden(Button("BackButton", canvas, ui.BackButtonClick));
        ui.CloseSettingsButton = Hidden(Button("CloseSettingsButton", canvas, ui.CloseSettings));
        ui.AchievementsButton = Button("AchievementsButton", canvas, ui.ShowAchievements);

        // The first window uses page slot 3. Its rows, in the order music, sound, language,
        // difficulty, resolution, fullscreen and quality, go to slots 4, 5, 12, 13, 16, 17 and 18.
        // The "" and "_2" suffixes keep the two windows' object names distinct.
        ui.FirstMenuSettingsScreen = Settings("FirstMenuSettingsScreen", "", canvas, resolutions, maps, 3, 4, 5, 12, 13, 16, 17, 18);
        ui.SettingsWindow = Settings("SettingsWindow", "_2", canvas, resolutions, maps, 6, 7, 8, 14, 15, 20, 21, 22);
        Transform first = ui.FirstMenuSettingsScreen.transform, second = ui.SettingsWindow.transform;
        // A settings window built with a null text key has no Label child, so its children are the
        // rows in build order: 2 is language, 3 difficulty, 4 resolution, 5 fullscreen, 6 quality.
        ui.LanguageSettingButton = first.GetChild(2).gameObject;
        ui.DifficultySettingsButton = first.GetChild(3).gameObject;
        ui.ResolutionSettingsButton = first.GetChild(4).gameObject;
        ui.FullScreenSettingsButton = first.GetChild(5).gameObject;
        ui.GraphicsSettingsButton = first.GetChild(6).gameObject;
        ui.LanguageSettingButton_2 = second.GetChild(2).gameObject;
        ui.DifficultySettingsButton_2 = second.GetChild(3).gameObject;
        // The DifficultyDropdown is added to the difficulty row object itself, so it is read from
        // there.
        ui.difficultyDropDown = ui.DifficultySettingsButton.GetComponent<DifficultyDropdown>();
        ui.difficultyDropDown_2 = ui.DifficultySettingsButton_2.GetComponent<DifficultyDropdown>();

        ui.AboutWindow = Popup("AboutWindow", canvas, "AboutText");
        // The About popup's roadmap sits at slot 19, which is where the title's About button
        // leads; its Ok button leads to −1.
        Roadmap<UIGamepadRoadmap>(maps, 19, ui.AboutWindow, PadButton("AboutOkButton", ui.AboutWindow.transform, 0, -1, ui.ProcessBack, "Ok"));
        ui.ExitConfirmWindow = Popup("ExitConfirmWindow", canvas, "ExitQuestion");
        // Yes and No are linked left to right, and CurrentSelect 1 starts the selection on No.
        Roadmap<UIGamepadRoadmap>(maps, 11, ui.ExitConfirmWindow, Row(
            PadButton("ExitYesButton", ui.ExitConfirmWindow.transform, 0, -1, ui.ExitConfirm, "Yes"),
            PadButton("ExitNoButton", ui.ExitConfirmWindow.transform, 1, 0, ui.ExitDecline, "No"))).CurrentSelect = 1;
        ui.WrongChapterPopup = Popup("WrongChapterPopup", canvas, "ChapterLocked");
        // The chapter-locked Ok button leads to slot 1, the wheel, and the level-locked Ok button
        // leads to slot 2, the level list.
        Roadmap<UIGamepadRoadmap>(maps, 10, ui.WrongChapterPopup, PadButton("ChapterOkButton", ui.WrongChapterPopup.transform, 0, 1, ui.WrongChapterOk, "Ok"));
        ui.WrongLevelPopup = Popup("WrongLevelPopup", canvas, "LevelLocked");
        Roadmap<UIGamepadRoadmap>(maps, 9, ui.WrongLevelPopup, PadButton("LevelOkButton", ui.WrongLevelPopup.transform, 0, 2, ui.WrongLevelOk, "Ok"));

        // The parallax gets three layers as direct children: Back, HalfedFront and Front.
        var parallax = Build.Ui("Parallax", canvas).AddComponent<UIParallax>();
        parallax.Back = (RectTransform)Build.Ui("Back", parallax.transform).transform;
        parallax.HalfedFront = (RectTransform)Build.Ui("HalfedFront", parallax.transform).transform;
        parallax.Front = (RectTransform)Build.Ui("Front", parallax.transform).transform;
    }

    /// <summary>The trailer: TrailerVideo with its video player, picture, tint, skip button and subtitles.</summary>
    public static void TrailerScene()
    {
        // The trailer needs only the managers and an event system, without the menu's other
        // managers.
        Managers();
        new GameObject("EventSystem", typeof(EventSystem));
        var trailer = Build.Ui("Trailer", null, typeof(VideoPlayer)).AddComponent<TrailerVideo>();
        trailer.VideoPlayer = trailer.GetComponent<VideoPlayer>();
        // The length is set to 10, above the last subtitle line's end at 9.5.
        trailer.VideoPlayer.length = 10;
        trailer.Image = Build.Ui("Screen", trailer.transform, typeof(RawImage)).GetComponent<RawImage>();
        trailer.BlackTint = Build.Ui("BlackTint", trailer.transform, typeof(Image));
        trailer.SkipButton = Button("SkipButton", trailer.transform, trailer.Skip);
        trailer.Subtitles = Build.Ui("Subtitles", trailer.transform, typeof(Text)).AddComponent<Subtitles>();
        trailer.Subtitles.Text = trailer.Subtitles.GetComponent<Text>();
        trailer.Subtitles.VideoPlayer = trailer.VideoPlayer;
        // The lines are in time order and do not overlap.
        trailer.Subtitles.Lines = new[]
        {
            new Subtitles.Line { Start = 0.3f, End = 3f, Text = "Long ago the souls of the village were stolen." },
            new Subtitles.Line { Start = 3.5f, End = 6.5f, Text = "One hero set out to bring them home." },
            new Subtitles.Line { Start = 7f, End = 9.5f, Text = "His road starts in the village." },
        };
    }

    /// <summary>What every scene that can start the game holds: progress, Rewired and the device watcher.</summary>
    private static void Managers()
    {
        // InfoLoadManager is told the same MainMenu value that StartLevel loads.
        new GameObject("InfoLoadManager").AddComponent<InfoLoadManager>().MainMenu = MainMenu;
        new GameObject("Rewired Input Manager", typeof(Rewired.InputManager));
        new GameObject("GALRORENControllerPC", typeof(GALRORENControllerPC));
    }

    /// <summary>
    /// Windowed and fullscreen modes each get three resolutions, and they share only 1280×720 and
    /// 1920×1080.
    /// </summary>
    private static GALRORENResolutionManager ResolutionManager()
    {
        var manager = Build.With<GALRORENResolutionManager>("GALRORENResolutionManager");
        manager.WindowedResolutions = new List<Vector2> { new Vector2(1280, 720), new Vector2(1600, 900), new Vector2(1920, 1080) };
        manager.FullscreenResolutions = new List<Vector2> { new Vector2(1280, 720), new Vector2(1920, 1080), new Vector2(2560, 1440) };
        return manager;
    }

    /// <summary>The title (roadmap 0): Play, settings, about and exit over a plate that follows the highlight.</summary>
    private static GameObject Title(UIManager ui, Transform parent, UIGamepadRoadmap[] maps)
    {
        // The title uses slot 0. Its plate controller holds one Image and four sprite variants
        // loaded from Resources.
        var title = Build.Ui("FirstMenu", parent);
        var plates = title.AddComponent<GALRORENPlatesSpriteController>();
        plates.Plate = Build.Ui("Plate", title.transform, typeof(Image)).GetComponent<Image>();
        plates.PlateVariants = Sprites("Menu/Plate", 4);
        // The buttons have indices 0 to 3. About leads to slot 19 and Exit to slot 11, the exit
        // confirmation; Play and Settings lead to −1.
        UIGamepadObject[] buttons =
        {
            PadButton("PlayButton", title.transform, 0, -1, ui.Play, "Play"),
            PadButton("TitleSettingsButton", title.transform, 1, -1, ui.FirstMenuSettings, "Settings"),
            PadButton("AboutButton", title.transform, 2, 19, ui.OpenAbout, "About"),
            PadButton("ExitButton", title.transform, 3, 11, ui.Exit, "Exit"),
        };
        foreach (UIGamepadObject button in buttons)
        {
            // Every title button is marked as a main menu object and shares the one plate
            // controller.
            button.mainMenuObject = true;
            button.galroRenPlatesSpriteController = plates;
        }
        // Column links the four buttons top to bottom.
        Roadmap<UIGamepadRoadmap>(maps, 0, title, Column(buttons));
        return title;
    }

    /// <summary>The chapter wheel (roadmap 1): five chapter buttons, each with its open plate (stars)
    /// and its locked plate (stars to unlock), on the RotatingBall.</summary>
    private static GameObject Wheel(UIManager ui, Transform parent, UIGamepadRoadmap[] maps)
    {
        // The wheel starts hidden. Its frame is the roadmap's only gamepad object and has no
        // action, and it is not activated on init.
        var pizza = Hidden(Build.Ui("PizzaMenu", parent));
        var frame = Pad(Build.Ui("WheelFrame", pizza.transform, typeof(Image)), 0, -1, null);
        frame.ActivateOnInit = false;
        var ball = Build.Ui("Worlds", pizza.transform).AddComponent<RotatingBall>();
        ui.rotatingBallWheel = ball;
        var grow = new List<Transform>();
        var images = new List<Image>();
        for (int c = 1; c <= 5; c++)
        {
            // The loop variable is copied first because a C# for variable is shared across
            // iterations; without the copy, every chapter button's lambda would call
            // TryChapter(6).
            int chapter = c;
            Transform world = Button("Chapter" + c, ball.transform, () => ui.TryChapter(chapter)).transform;
            images.Add(world.GetComponent<Image>());
            // Each chapter gets an Open and a Locked plate, each with a Stars Image holding a
            // Text, so grow ends with 10 transforms.
            foreach (string plate in new[] { "Open", "Locked" })
            {
                Transform part = Build.Ui(plate, world).transform;
                Build.Ui("Text", Build.Ui("Stars", part, typeof(Image)).transform, typeof(Text));
                grow.Add(part);
            }
        }
        ui.ChapterImages = images.ToArray();
        frame.ImagesToSaturate = ui.ChapterImages;
        frame.TransformsToIncrease = grow.ToArray();
        // The pizza roadmap at slot 1 is given the RotatingBall it turns.
        Roadmap<UIGamepadPizzaRoadmap>(maps, 1, pizza, frame).RotatingBall = ball;
        return pizza;
    }

    /// <summary>The level list (roadmap 2): ribbon, map, way parts and ten levels, each with
    /// Open/Plate/Star1..3 and Lock, as UpdateLevels reads them.</summary>
    private static GameObject LevelList(UIManager ui, Transform parent, UIGamepadRoadmap[] maps)
    {
        // The level list is a popup with no label, so its children are Ribbon, Map, Way and then
        // Level1 to Level10, in that order.
        var list = Popup("LevelList", parent, null);
        list.AddComponent<GALRORENLevelSelect>();
        ui.RibbonText = Build.Ui("Ribbon", list.transform, typeof(Text)).GetComponent<Text>();
        ui.MapImage = Build.Ui("Map", list.transform, typeof(Image)).GetComponent<Image>();
        ui.MapSprites = Sprites("Menu/Map", 5);
        ui.LevelCompleteImage = Resources.Load<Sprite>("Menu/LevelComplete");
        ui.LevelNotCompleteImage = Resources.Load<Sprite>("Menu/LevelNotComplete");
        Transform way = Build.Ui("Way", list.transform).transform;
        // Nine way parts are made, named WayPart1 to WayPart9.
        ui.WayParts = Enumerable.Range(1, 9).Select(i => Build.Ui("WayPart" + i, way, typeof(Image)).GetComponent<Image>()).ToArray();
        var levels = new UIGamepadObject[10];
        for (int l = 1; l <= 10; l++)
        {
            // The level number is copied per iteration for the same capture reason as the
            // chapters.
            int level = l;
            // Levels take indices 0 to 9 and all lead to slot 9, the locked-level popup. They have
            // no label, so each level's children are Open (holding Plate with Star1 to Star3) and
            // Lock.
            levels[l - 1] = PadButton("Level" + l, list.transform, l - 1, 9, () => ui.PlayLevel(level), null);
            var plate = Build.Ui("Plate", Build.Ui("Open", levels[l - 1].transform).transform, typeof(Image));
            for (int s = 1; s <= 3; s++)
            {
                Build.Ui("Star" + s, plate.transform, typeof(Image));
            }
            Build.Ui("Lock", levels[l - 1].transform, typeof(Image));
        }
        ui.LevelChoiceObjects = levels.Select(o => o.transform).ToArray();
        ui.Levels = levels.Select(o => o.gameObject).ToArray();
        // The ten levels are linked left to right.
        Roadmap<UIGamepadRoadmap>(maps, 2, list, Row(levels));
        return list;
    }

    /// <summary>A settings window (its page roadmap and one roadmap a row, in the order music, sound,
    /// language, difficulty, resolution, fullscreen, quality) with rows 0..6 and the Apply button.</summary>
    private static GameObject Settings(string name, string s, Transform parent, GALRORENResolutionManager resolutions, UIGamepadRoadmap[] maps, int page, params int[] rows)
    {
        // Popup is given a null text key, so the window has no label child; the language and
        // graphics controllers sit on the window itself.
        var window = Popup(name, parent, null);
        var language = window.AddComponent<GALRORENLanguageController>();
        var graphics = window.AddComponent<GALRORENGraphicsSettingController>();
        graphics.galrorenResolutionManager = resolutions;
        var objects = new UIGamepadObject[8];
        // Rows 0 and 1 are sliders: Music starts at 0.5 and Sound at 1. Each points back to the
        // page slot as its previous roadmap.
        for (int i = 0; i < 2; i++)
        {
            // The slider rows pass null actions, so they get neither a Value text nor Prev/Next
            // buttons.
            var row = SettingRow<UIGamepadSliderRoadmap>(i == 0 ? "Music" : "Sound", s, window.transform, i, maps, rows[i], null, null, out objects[i]);
            row.Slider = objects[i].gameObject.AddComponent<Slider>();
            row.Slider.value = i == 0 ? 0.5f : 1f;
            row.PreviousRoadmap = page;
        }
        SettingRow<UIGamepadButtonLanguageRoadmap>("Language", s, window.transform, 2, maps, rows[2], language.PreviousLanguage, language.NextLanguage, out objects[2])
            .galrorenLanguageController = language;
        // Child 0 of a labelled row is Label and child 1 is Value, so index 1 is the value text.
        language.currentLanguageText = objects[2].transform.GetChild(1).GetComponent<Text>();
        // difficulty is declared before the lambdas so they capture the variable itself and see
        // the dropdown assigned on the next line when they run later.
        DifficultyDropdown difficulty = null;
        var difficultyMap = SettingRow<UIGamepadButtonDifficultyRoadmap>("Difficulty", s, window.transform, 3, maps, rows[3], () => difficulty.PreviousDifficultyLevel(), () => difficulty.NextDifficultyLevel(), out objects[3]);
        difficultyMap.difficultyDropDown = difficulty = objects[3].gameObject.AddComponent<DifficultyDropdown>();
        difficulty.DifficultyText = objects[3].transform.GetChild(1).GetComponent<LocalizedText>();
        // Edit wraps both resolution steps so that every click also runs the change check.
        SettingRow<UIGamepadButtonResolutionRoadmap>("Resolution", s, window.transform, 4, maps, rows[4], Edit(graphics, graphics.PreviousResolution), Edit(graphics, graphics.NextResolution), out objects[4])
            .graphicsController = graphics;
        // Fullscreen hooks the same toggle to both Prev and Next.
        SettingRow<UIGamepadButtonFullscreenRoadmap>("Fullscreen", s, window.transform, 5, maps, rows[5], Edit(graphics, graphics.ChangeFullScreenMode), Edit(graphics, graphics.ChangeFullScreenMode), out objects[5])
            .graphicsController = graphics;
        SettingRow<UIGamepadButtonGraphicsRoadmap>("Quality", s, window.transform, 6, maps, rows[6], Edit(graphics, graphics.PreviousGraphicsQuality), Edit(graphics, graphics.NextGraphicsQuality), out objects[6])
            .graphicsController = graphics;
        graphics.resolutionText = objects[4].transform.GetChild(1).GetComponent<Text>();
        graphics.fullScreenText = objects[5].transform.GetChild(1).GetComponent<Text>();
        graphics.graphicsText = objects[6].transform.GetChild(1).GetComponent<Text>();
        // Apply is the eighth object, index 7, and leads to −1.
        objects[7] = PadButton("ApplyButton" + s, window.transform, 7, -1, graphics.ApplyChanges, "Apply");
        graphics.applyButtonImage = objects[7].GetComponent<Image>();
        graphics.applyButtonActiveSprite = Resources.Load<Sprite>("Menu/ApplyActive");
        graphics.applyButtonUnactiveSprite = Resources.Load<Sprite>("Menu/ApplyInactive");
        // All eight objects are linked top to bottom on the page roadmap.
        Roadmap<UIGamepadRoadmap>(maps, page, window, Column(objects));
        return window;
    }

    /// <summary>A graphics edit from the mouse: the step, then the change check that recolours Apply.</summary>
    private static UnityAction Edit(GALRORENGraphicsSettingController graphics, UnityAction step)
    {
        return () =>
        {
            // The step runs before the check, so the check sees the new value.
            step();
            graphics.settingsWasChanged();
        };
    }

    /// <summary>A settings row: Label, Value and the hidden Arrows (the row's roadmap, Prev and Next)
    /// that GALRORENButtonHelper shows when the row is chosen.</summary>
    private static T SettingRow<T>(string key, string s, Transform window, int index, UIGamepadRoadmap[] maps, int map, UnityAction previous, UnityAction next, out UIGamepadObject pad) where T : UIGamepadRoadmap
    {
        pad = PadButton(key + "Row" + s, window, index, map, null, key);
        var helper = pad.gameObject.AddComponent<GALRORENButtonHelper>();
        pad.ToDo.AddListener(helper.EnableButtons);
        pad.GetComponent<Button>().onClick.AddListener(helper.EnableButtons);
        // A Value text is made only when a previous action is given. Language and Resolution get a
        // plain Text without LocalizedText.
        if (previous != null)
        {
            var value = Build.Ui("Value", pad.transform, typeof(Text));
            if (key != "Language" && key != "Resolution")
            {
                value.AddComponent<LocalizedText>();
            }
        }
        // Arrows starts hidden and is the only entry in the helper's arrows.
        var arrows = Hidden(Build.Ui("Arrows", pad.transform));
        helper.arrows = new[] { arrows };
        if (previous != null)
        {
            Button(key + "Prev" + s, arrows.transform, previous);
            Button(key + "Next" + s, arrows.transform, next);
        }
        // The row's roadmap lives on the Arrows object at slot map, and the row's pad is its only
        // object.
        var roadmap = Roadmap<T>(maps, map, arrows, pad);
        // GetField without binding flags finds only a public field named "button", so the row's
        // Button is set only when T declares one.
        FieldInfo button = typeof(T).GetField("button");
        if (button != null)
        {
            button.SetValue(roadmap, pad.GetComponent<Button>());
        }
        return roadmap;
    }

    /// <summary>A window or popup whose Animator plays "Show" when enabled and "Hide" on its trigger,
    /// calling UIAnimation's events (unscaled time); hidden at the start.</summary>
    private static GameObject Popup(string name, Transform parent, string textKey)
    {
        // Every popup gets an Animator and a UIAnimation as it is created.
        var popup = Build.Ui(name, parent, typeof(Animator), typeof(UIAnimation));
        var animator = popup.GetComponent<Animator>();
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        // Each clip fires its start event at 0 and its end event at 0.25: Show ends with
        // AnimationIsDone and Hide with DeactivateEvent.
        animator.SetClip("Show", 0.25f, Event(0f, "AnimationStarted"), Event(0.25f, "AnimationIsDone"));
        animator.SetClip("Hide", 0.25f, Event(0f, "AnimationStarted"), Event(0.25f, "DeactivateEvent"));
        // Show is the default state, so it plays when the popup is enabled.
        animator.DefaultState = "Show";
        if (textKey != null)
        {
            Label(popup.transform, textKey);
        }
        // Every popup is returned inactive.
        return Hidden(popup);
    }

    private static KeyValuePair<float, string> Event(float time, string method)
    {
        return new KeyValuePair<float, string>(time, method);
    }

    private static GameObject Button(string name, Transform parent, UnityAction onClick)
    {
        var go = Build.Ui(name, parent, typeof(Image), typeof(Button));
        go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    /// <summary>A button that the gamepad can select too: a click and Submit do the same.</summary>
    private static UIGamepadObject PadButton(string name, Transform parent, int index, int leadsTo, UnityAction action, string labelKey)
    {
        var go = Build.Ui(name, parent, typeof(Image), typeof(Button));
        if (labelKey != null)
        {
            Label(go.transform, labelKey);
        }
        if (action != null)
        {
            go.GetComponent<Button>().onClick.AddListener(action);
        }
        return Pad(go, index, leadsTo, action);
    }

    /// <summary>
    /// By default the pad saturates only its own Image and enlarges only its own transform; the
    /// wheel frame overrides both afterwards.
    /// </summary>
    private static UIGamepadObject Pad(GameObject go, int index, int leadsTo, UnityAction toDo)
    {
        var pad = go.AddComponent<UIGamepadObject>();
        pad.Index = index;
        pad.LeadsToRoadmap = leadsTo;
        if (toDo != null)
        {
            pad.ToDo.AddListener(toDo);
        }
        pad.ImagesToSaturate = new[] { go.GetComponent<Image>() };
        pad.TransformsToIncrease = new[] { go.transform };
        return pad;
    }

    /// <summary>
    /// The roadmap is added to on and written into slot index, replacing whatever was there.
    /// </summary>
    private static T Roadmap<T>(UIGamepadRoadmap[] maps, int index, GameObject on, params UIGamepadObject[] objects) where T : UIGamepadRoadmap
    {
        var map = on.AddComponent<T>();
        map.GamepadObjects = objects;
        maps[index] = map;
        return map;
    }

    /// <summary>
    /// Each consecutive pair is linked both ways, so the first object has no top and the last no
    /// bottom; arrays of zero or one are returned unchanged.
    /// </summary>
    private static UIGamepadObject[] Column(params UIGamepadObject[] objects)
    {
        for (int i = 1; i < objects.Length; i++)
        {
            objects[i - 1].BottomObject = objects[i];
            objects[i].TopObject = objects[i - 1];
        }
        return objects;
    }

    /// <summary>
    /// This works like Column but links left and right.
    /// </summary>
    private static UIGamepadObject[] Row(params UIGamepadObject[] objects)
    {
        for (int i = 1; i < objects.Length; i++)
        {
            objects[i - 1].RightObject = objects[i];
            objects[i].LeftObject = objects[i - 1];
        }
        return objects;
    }

    private static void Label(Transform parent, string key)
    {
        // The label is a Text with a LocalizedText set to key.
        Build.Ui("Label", parent, typeof(Text)).AddComponent<LocalizedText>().key = key;
    }

    private static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The paths are numbered from 1, so ("Menu/Plate", 4) loads Menu/Plate1 to Menu/Plate4.
    /// </summary>
    private static Sprite[] Sprites(string path, int count)
    {
        return Enumerable.Range(1, count).Select(i => Resources.Load<Sprite>(path + i)).ToArray();
    }
}
