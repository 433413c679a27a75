/*
 * Checks the tutorial points of level 1-1. Each test builds one point of a chosen kind before the
 * level's objects, moves the player into it, and checks that time stops and that the hint and the
 * shaded overlay appear with their spotlights in the right places. The ending input must then
 * restore time, destroy the point and hide the overlay. Level<T> does the layout inside the
 * callback run after the level scene, using the point made in the earlier callback. It keeps the
 * overlay and the point's hint instance in fields that the tests read.
 */
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Assets.Scripts.Tutorial;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tutorial points are laid out before the level's own objects, so they update before the player
/// and a press that ends a tutorial also reaches the player.
/// </summary>
public class TutorialTests : GameTest
{
    private ShadedViewMaskController _overlay;
    private GameObject _hint;

    /// <summary>
    /// The canvas is found by name on each read.
    /// </summary>
    private static UIController Hud { get { return GameObject.Find("Canvas").GetComponent<UIController>(); } }

    private static FSMCharacterControl Player { get { return FSMCharacterControl.Instance; } }

    /// <summary>Starts the level with a tutorial point of kind T (its target on the floor at x, its
    /// hint with "TextGamepad" for a gamepad, its raycast blocker if it has one) and the overlay under
    /// the HUD's playing panel: an inactive Image with two spotlights.</summary>
    private T Level<T>(float x, bool gamepad = false) where T : TutorialPoint
    {
        // The before-callback assigns this ahead of the layout callback, so point is already set
        // when the layout uses it.
        T point = null;
        PresentationScenery.StartLevel(() =>
        {
            // The jump and action buttons are placed at fixed screen points, so the spotlight
            // positions the tests compare come from known places.
            Hud.ControlPanel.transform.Find("JumpButt").position = new Vector3(1700, 150, 0);
            Hud.ActionButton.transform.position = new Vector3(1500, 150, 0);
            _overlay = Build.Ui("ShadedView", Hud.CanvasPlayingTransform, typeof(Image), typeof(ShadedViewMaskController)).GetComponent<ShadedViewMaskController>();
            _overlay.FirstView = Build.Ui("FirstView", _overlay.transform).GetComponent<RectTransform>();
            _overlay.SecondView = Build.Ui("SecondView", _overlay.transform).GetComponent<RectTransform>();
            // The overlay starts inactive, and the tests check that the point turns it on.
            _overlay.gameObject.SetActive(false);
            point.Target = Build.Object("Target").transform;
            point.Target.position = new Vector3(x, Scenes.StandHeight, 0);
            point.ShadedViewMaskController = _overlay;
            // The hint prefab holds an Arrow and, in gamepad tests, an inactive TextGamepad;
            // GamepadTutorial checks that the point shows the text and hides the arrow.
            point.ThingsShowerPrefab = Engine.CreatePrefab("Hint", hint =>
            {
                hint.AddComponent<RectTransform>();
                Build.Ui("Arrow", hint.transform);
                if (gamepad)
                {
                    Build.Ui("TextGamepad", hint.transform).SetActive(false);
                }
                hint.SetActive(false);
            });
            GameObject blocker = Build.Ui("RaycastBlocker", Hud.CanvasPlayingTransform, typeof(Image));
            blocker.SetActive(false);
            // The blocker is set only on kinds that declare a public RaycastBlocker field; for the
            // others GetField returns null and ?. skips the assignment.
            typeof(T).GetField("RaycastBlocker")?.SetValue(point, blocker);
        }, () => point = Build.With<T>(typeof(T).Name));
        // The hint instance is taken once the level has started, and tests keep checking it after
        // the point is destroyed.
        _hint = point.ThingsShowerInstantiated;
        return point;
    }

    /// <summary>
    /// No wait follows the release, so the assertions right after see the state just after the
    /// press was handled.
    /// </summary>
    private static void Press(string button)
    {
        Input.SetButton(button, true);
        Frames(1);
        Input.SetButton(button, false);
    }

    [Fact]
    public void JumpTutorial()
    {
        var point = Level<JumpButtonTutorialPoint>(3);
        Transform jumpButton = Hud.ControlPanel.transform.Find("JumpButt");
        Input.SetAxis("Horizontal", 1);
        // Walking right for 10 frames brings the player to the target at x 3.
        Frames(10);
        Assert.Equal(0, Time.timeScale);
        Assert.True(_hint.activeSelf);
        Assert.True(_overlay.gameObject.activeSelf);
        Assert.Same(point, _overlay.ActivatedWithPoint);
        Assert.True(_overlay.FirstView.gameObject.activeSelf);
        Assert.False(_overlay.SecondView.gameObject.activeSelf);
        // The first spotlight sits on the jump button's first child, and the button moves onto the
        // playing canvas after the overlay in sibling order, so it is drawn on top of it.
        Assert.Equal(jumpButton.GetChild(0).position, _overlay.FirstView.position);
        Assert.Same(Hud.CanvasPlayingTransform, jumpButton.parent);
        Assert.True(jumpButton.GetSiblingIndex() > _overlay.transform.GetSiblingIndex());

        Press("Jump");
        Assert.Equal(1, Time.timeScale);
        // Unity's == reports a destroyed object as null, so this checks that the point was
        // destroyed.
        Assert.True(point == null);
        Assert.False(_hint.activeSelf);
        Assert.False(_overlay.gameObject.activeSelf);
        // Ending puts the button back in its panel, and the same Jump press also reaches the
        // player, who enters the jump state.
        Assert.Same(Hud.ControlPanel.transform, jumpButton.parent);
        Assert.Equal(StateID.CharacterJump, Player.Fsm.CurrentStateID);
        NoExceptions();
    }

    [Fact]
    public void ActionTutorial()
    {
        var point = Level<ActionButtonTutorialPoint>(3);
        // A trigger lever tagged as interactable sits at the target with a door attached, so the
        // action button has something to act on.
        var lever = Build.With<BoxCollider2D>("Lever");
        lever.isTrigger = true;
        lever.tag = "Interactable Objects";
        lever.transform.position = point.Target.position;
        lever.gameObject.AddComponent<InteractableObj>().AttachedObject = Build.Object("Door");
        lever.GetComponent<InteractableObj>().AttachedObject.transform.position = new Vector3(10, 3, 0);
        Transform button = Hud.ActionButton.transform;
        Input.SetAxis("Horizontal", 1);
        Frames(30);
        Assert.Equal(0, Time.timeScale);
        Assert.True(_hint.activeSelf);
        Assert.True(_overlay.SecondView.gameObject.activeSelf);
        Assert.Equal(point.Target.position, _overlay.FirstView.position);
        // The second spotlight sits on the action button's first child, offset by (4, -4).
        Assert.Equal(button.GetChild(0).position + new Vector3(4, -4), _overlay.SecondView.position);
        Assert.Same(Hud.CanvasPlayingTransform, button.parent);

        Press("Use");

        Assert.Equal(1, Time.timeScale);
        Assert.True(point == null);
        Assert.False(_overlay.gameObject.activeSelf);
        Assert.Same(Hud.ControlPanel.transform, button.parent);
        // After Use the button is back in its panel but hidden, and the same press triggered the
        // lever, which CameraFollowSquare now holds as its EventTrigger.
        Assert.False(button.gameObject.activeSelf);
        Assert.Same(lever.GetComponent<InteractableObj>(), CameraFollowSquare.Instance.EventTrigger);
        NoExceptions();
    }

    [Fact]
    public void PlaceTargetTutorial()
    {
        var point = Level<PlaceTargerTutorialPoint>(2);
        // The second target is set after the level starts and before the next frame, where the
        // second spotlight already follows it.
        point.SecondTarget = Build.Object("SecondTarget").transform;
        point.SecondTarget.position = new Vector3(6, 4, 0);
        Frames(1);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(point.Target.position, _hint.transform.position);
        Assert.Equal(point.Target.position, _overlay.FirstView.position);
        Assert.Equal(point.SecondTarget.position, _overlay.SecondView.position);
        Assert.True(_overlay.SecondView.gameObject.activeSelf);
        // Time stays stopped after 30 more frames without input; a click on the overlay ends this
        // kind.
        Frames(30);
        Assert.Equal(0, Time.timeScale);

        Assert.True(Pointer.Click(_overlay.gameObject));
        Frames(1);

        Assert.Equal(1, Time.timeScale);
        Assert.True(point == null);
        Assert.False(_hint.activeSelf);
        Assert.False(_overlay.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void GamepadTutorial()
    {
        // In the gamepad variant the overlay shows with no spotlight, and Jump rather than a click
        // ends the tutorial.
        var point = Level<PlaceTargerTutorialPoint>(2, gamepad: true);
        Frames(1);
        Assert.Equal(0, Time.timeScale);
        Assert.True(_hint.transform.Find("TextGamepad").gameObject.activeSelf);
        Assert.False(_hint.transform.Find("Arrow").gameObject.activeSelf);
        Assert.True(_overlay.gameObject.activeSelf);
        Assert.False(_overlay.FirstView.gameObject.activeSelf);
        Assert.False(_overlay.SecondView.gameObject.activeSelf);

        Press("Jump");

        Assert.Equal(1, Time.timeScale);
        Assert.True(point == null);
        Assert.False(_overlay.gameObject.activeSelf);
        NoExceptions();
    }
}
