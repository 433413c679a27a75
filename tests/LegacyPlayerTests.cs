/*
 * Plays level 1-1 with the older CharacterControl player in place of the level's own player. It
 * checks running, the double jump, the combo, the life blast, damage, box pushing, ledge climbing,
 * pickups and the clip SetAction picks for each move. StartLegacyLevel registers a scene builder
 * that removes the level's "Player", builds the replacement through LegacyPlayer plus a
 * CheckpointController, and adds any scenery before the level starts. Each test feeds keys through
 * Key or Input.SetKey, advances the engine by frames or seconds, and reads state through Player
 * and Look. Zone, Target and Heart supply triggers, a passive bear and a heart's fill, and every
 * test ends with NoExceptions.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.Enums;
using Assets.Scripts.NPC;
using CreativeSpore.SuperTilemapEditor;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Issue 16: the older player controller in the example's level, laid out as such a level would
/// hold it: CharacterControl with CharacterAnimation in place of FSMCharacterControl, the soul
/// icons it shows its lives on, and a CheckpointController.
/// </summary>
public class LegacyPlayerTests : GameTest
{
    /// <summary>
    /// Resolved on every access, so it always reads the CharacterControl registered as Instance in
    /// the scene now playing; Look below likewise fetches its component anew each time.
    /// </summary>
    private static CharacterControl Player { get { return CharacterControl.Instance; } }

    private static CharacterAnimation Look { get { return Player.GetComponent<CharacterAnimation>(); } }

    /// <summary>Plays level 1-1 laid out as the example's level with the older player, then the
    /// scenery. CameraFollowSquare stays off: it follows FSMCharacterControl only (its Awake still
    /// makes it the Instance the hit path blocks).</summary>
    private static void StartLegacyLevel(Action scenery = null)
    {
        // The builder runs when the level's scene loads, which Scenes.StartLevel below sets off,
        // so the level opens with the older player already in place.
        Engine.RegisterScene(new InfoLoadManager().GetLink(1, 1), () =>
        {
            Scenes.LevelScene();
            // DestroyImmediate removes the level's player at once rather than at frame end, so the
            // object LegacyPlayer builds next is the only one named and tagged "Player" while the
            // scene sets up.
            Object.DestroyImmediate(GameObject.Find("Player"));
            Object.FindObjectOfType<CameraFollowSquare>().enabled = false;
            LegacyPlayer();
            // Scenery is invoked last, after the player and the CheckpointController exist, so a
            // scenery action may look either of them up.
            Build.With<CheckpointController>("CheckpointController");
            scenery?.Invoke();
        });
        Scenes.StartLevel(1, 1);
    }

    /// <summary>The player on the layer "Player" (its rays and the combo's ray skip it): a trigger
    /// box that meets pickups, NPCs and damage, the controller's capsule on a child body of its own,
    /// the sprite Animator, the Spine skeleton with the shot's and first hit's drift events, and the
    /// four ground constraints.</summary>
    private static void LegacyPlayer()
    {
        int layer = LayerMask.NameToLayer("Player");
        // The root carries the trigger box and CharacterControl; the solid capsule lives on the
        // child built below.
        GameObject go = Build.Object("Player", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CharacterController2D),
            typeof(SpriteRenderer), typeof(Animator), typeof(CharacterControl), typeof(CharacterAnimation));
        go.tag = "Player";
        go.layer = layer;
        go.transform.position = new Vector3(0, Scenes.StandHeight);
        // Kinematic, so forces and contacts do not move the root; only changes to its transform
        // do.
        go.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        var box = go.GetComponent<BoxCollider2D>();
        box.isTrigger = true;
        // With the pivot at y = StandHeight and a height of 2 * StandHeight, the box reaches from
        // the floor at y 0 up to 2 * StandHeight.
        box.size = new Vector2(0.8f, 2 * Scenes.StandHeight);
        // Its own Rigidbody2D keeps the capsule from attaching to the root's body, so the trigger
        // and the solid capsule act as two separate bodies on the same layer.
        GameObject body = Build.Object("Body", go.transform, typeof(Rigidbody2D), typeof(CapsuleCollider2D));
        body.layer = layer;
        body.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        // Same size as the trigger, so the solid shape and the touch shape cover one area.
        body.GetComponent<CapsuleCollider2D>().size = box.size;
        var controller = go.GetComponent<CharacterController2D>();
        controller.CapsuleCollider = body.GetComponent<CapsuleCollider2D>();
        // platformMask is a bit mask: shifting 1 by the "Map" layer's index sets only that layer's
        // bit, so the mask holds the Map layer alone.
        controller.platformMask = 1 << LayerMask.NameToLayer("Map");

        var look = go.GetComponent<CharacterAnimation>();
        look.Animator = go.GetComponent<Animator>();
        look.SkeletonAnim = Build.With<SkeletonAnimation>("Skeleton", go.transform);
        look.SkeletonAnim.AnimationName = "Idle";
        look.SkeletonAnim.loop = true;
        // The two ShootMovement events fall at 0.2 s and 0.5 s of a 1.5 s clip; the life blast
        // test expects the player to have drifted left past -0.5 by 1.4 s, and the NPC to be hit
        // only after 1.5 s.
        look.SkeletonAnim.skeletonData.DefineAnimation("Shoot", 1.5f).AddEvent(0.2f, "ShootMovement").AddEvent(0.5f, "ShootMovement");
        // ComboMovement fires at 0.1 s and 0.3 s of the 2 s FirstHit clip; the combo test's drift
        // toward the bear at x -5 rests on these events.
        look.SkeletonAnim.skeletonData.DefineAnimation("FirstHit", 2f).AddEvent(0.1f, "ComboMovement").AddEvent(0.3f, "ComboMovement");
        look.FxAnimPrefab = Engine.CreatePrefab("LegacyFx", fx => { fx.AddComponent<SpriteRenderer>(); fx.AddComponent<Animator>(); });
        var ik = new SkeletonUtilityGroundConstraint[4];
        // The index order fixes the pairing below: 0 is the left leg, 1 the left foot, 2 the right
        // leg and 3 the right foot.
        for (int i = 0; i < 4; i++)
        {
            ik[i] = Build.Object("Ik" + i, look.SkeletonAnim.transform, typeof(SkeletonUtilityGroundConstraint)).GetComponent<SkeletonUtilityGroundConstraint>();
        }
        look.LeftLegIkConstraint = ik[0];
        look.LeftFootIkConstraint = ik[1];
        look.RightLegIkConstraint = ik[2];
        look.RightFootIkConstraint = ik[3];

        var control = go.GetComponent<CharacterControl>();
        // GameObject.Find returns active objects only, so the level's "Playing" HUD must be active
        // when the builder runs; otherwise reading .transform on the null result throws.
        Transform hud = GameObject.Find("Playing").transform;
        // The damage test reads Soul2 to see the lives shown, expecting it active until the third
        // hit.
        control.Soul1 = Build.Ui("Soul1", hud);
        control.Soul2 = Build.Ui("Soul2", hud);
        control.Soul3 = Build.Ui("Soul3", hud);
    }

    /// <summary>
    /// Holds the key for the given number of frames and releases it only after them, so a one-frame
    /// tap is seen down for one whole frame.
    /// </summary>
    private static void Key(KeyCode key, int frames = 1)
    {
        Input.SetKey(key, true);
        Engine.Step(frames);
        Input.SetKey(key, false);
    }

    /// <summary>A 1 x 1 trigger on the floor at x.</summary>
    private static GameObject Zone(string name, float x, string tag = "Untagged")
    {
        var box = Build.With<BoxCollider2D>(name);
        box.tag = tag;
        box.isTrigger = true;
        box.transform.position = new Vector3(x, 0.5f);
        return box.gameObject;
    }

    /// <summary>A bear as a target: its states follow FSMCharacterControl, absent here, so it is
    /// switched off and only takes damage; this controller meets its body (tagged "NPC"), so the
    /// part the FSM player meets is off too.</summary>
    private static WinterBear Target(float x)
    {
        WinterBear bear = EnemyScenery.Bear(x, false);
        bear.enabled = false;
        bear.GetComponentInChildren<NPCAdditionalPart>().GetComponent<Collider2D>().enabled = false;
        // 100 hit points make each test's losses plain subtraction, e.g. 100 to 70 for a 30-point
        // landing.
        bear.HitPoints = 100;
        return bear;
    }

    private static bool Heart(int i)
    {
        // Child i of the HitPoints row is a heart slot; its first child being active counts as
        // that heart being filled.
        return UIController.Instance.HitPoints.transform.GetChild(i).GetChild(0).gameObject.activeSelf;
    }

    [Fact]
    public void RunMovesRightAtRunSpeedWithTheWalkAnimation()
    {
        StartLegacyLevel();
        Key(KeyCode.RightArrow, 30);
        // After 30 frames of holding right (half a second at the sixty frames a second RunTo
        // counts), the speed must be at least 7.5 but no more than runSpeed, and x must be between
        // 3 and 4 from its start at 0.
        Assert.InRange(Player.Controller.velocity.x, 7.5f, Player.runSpeed);
        Assert.InRange(Player.transform.position.x, 3, 4);
        // The controller's own enum reads Walk while the Spine skeleton plays its "Run" clip, and
        // both names are checked as they are.
        Assert.Equal(Animations.Walk, Look.CurrentAnimation);
        Assert.Equal("Run", Look.SkeletonAnim.AnimationName);
        NoExceptions();
    }

    [Fact]
    public void UpJumpsAndJumpsOnceMoreInTheAir()
    {
        StartLegacyLevel();
        Key(KeyCode.UpArrow);
        // The first press, from the ground, launches the player upward at 11.8 to 12.25.
        Assert.InRange(Player.Controller.velocity.y, 11.8f, 12.25f);
        Assert.Equal(Animations.Jump, Look.CurrentAnimation);
        Engine.Step(10);
        // Ten frames later the player is still airborne, and a second press gives the same launch
        // speed with Jump_Second.
        Key(KeyCode.UpArrow);
        Assert.InRange(Player.Controller.velocity.y, 11.8f, 12.25f);
        Assert.Equal(Animations.Jump_Second, Look.CurrentAnimation);
        Engine.Step(10);
        float rising = Player.Controller.velocity.y;
        // A third press in the air must not launch again: the velocity only keeps falling from its
        // value ten frames after the second jump.
        Key(KeyCode.UpArrow);
        Assert.True(Player.Controller.velocity.y < rising);
        NoExceptions();
    }

    [Fact]
    public void ComboHitsThreeTimesAndTheAirStrikeHurtsNear()
    {
        StartLegacyLevel();
        WinterBear bear = Target(-5);
        // One frame of left input turns the player toward the bear at x -5 before the combo
        // starts.
        Key(KeyCode.LeftArrow);
        for (int step = 0; step < 3; step++)
        {
            // Each round attacks, waits 0.4 s, sets CanHit as the hit frame would, then waits 0.1
            // s so that hit lands before the next Attack.
            Player.Attack();
            Engine.RunSeconds(0.4f);
            // The hit clips raise CanHit at their hit frame (an animated field in Unity).
            Player.CanHit = true;
            Engine.RunSeconds(0.1f);
        }
        // Three hits take the bear from 100 to 10, 90 points in all.
        Assert.Equal(10, bear.HitPoints);
        // The ComboMovement drifts carry the player from x 0 to between -3.5 and -1.5, still short
        // of the bear.
        Assert.InRange(Player.transform.position.x, -3.5f, -1.5f);
        Assert.Contains(Look.Animator.PlayedStates, state => state.StartsWith("Second_Hit"));
        Assert.Contains(Look.Animator.PlayedStates, state => state.StartsWith("Third_Hit"));

        // Half a second lets the combo end before the jump, and the strike comes 0.25 s into the
        // jump.
        Engine.RunSeconds(0.5f);
        Key(KeyCode.UpArrow);
        Engine.RunSeconds(0.25f);
        Player.Attack();
        Assert.Equal("Jump_Hit", Look.Animator.CurrentState);
        Engine.RunSeconds(0.3f);
        // The air strike reaches the bear from where the player is and takes 15 more, from 10 to
        // -5.
        Assert.Equal(-5, bear.HitPoints);
        NoExceptions();
    }

    [Fact]
    public void LifeBlastSpendsALifeAndKillsNpcsLaterButNotOnTheLastLife()
    {
        StartLegacyLevel();
        WinterBear bear = Target(6);
        // With one life left Shoot does nothing: after 2 s both the life count and the bear's 100
        // hit points are unchanged.
        Player.Lives = 1;
        Player.Shoot();
        Engine.RunSeconds(2);
        Assert.Equal(1, Player.Lives);
        Assert.Equal(100, bear.HitPoints);

        // With three lives the blast spends one at once and starts the Shoot clip.
        Player.Lives = 3;
        Player.Shoot();
        Assert.Equal(2, Player.Lives);
        Assert.Equal("Shoot", Look.SkeletonAnim.AnimationName);
        // At 1.4 s the bear at x 6 is still untouched while ShootMovement has moved the player
        // left past -0.5; 0.2 s later, past the 1.5 s clip's end, the bear's hit points are below
        // zero.
        Engine.RunSeconds(1.4f);
        Assert.Equal(100, bear.HitPoints);
        Assert.True(Player.transform.position.x < -0.5f);
        Engine.RunSeconds(0.2f);
        Assert.True(bear.HitPoints < 0);
        NoExceptions();
    }

    [Fact]
    public void DamageObjectsTakeLivesUntilTheDeathScreen()
    {
        StartLegacyLevel();
        GameObject spikes = Zone("Spikes", 30, "DamageObject");
        for (int hit = 1; hit <= 3; hit++)
        {
            // Moving the spikes onto the player makes the trigger enter, and one frame is enough
            // to take a life.
            spikes.transform.position = Player.transform.position;
            Engine.RunFrame();
            // Round by round, hit 1 leaves 2 lives and 50 hit points, hit 2 leaves 1 and 50, and
            // hit 3 leaves 0 and 0. Heart 3 - hit goes out each time (2, then 1, then 0), while
            // heart 0, Soul2 and the camera block stay on until the third hit.
            Assert.Equal(3 - hit, Player.Lives);
            Assert.Equal(hit < 3 ? 50 : 0, Player.HitPoints);
            Assert.False(Heart(3 - hit));
            Assert.Equal(hit < 3, Heart(0));
            Assert.Equal(hit < 3, Player.Soul2.activeSelf);
            Assert.Equal(hit < 3, CameraFollowSquare.Instance.MovementBlocked);
            // Moving the spikes back to x 30 lets the trigger exit, so the next round is a fresh
            // entry; half a second later the camera is free again.
            spikes.transform.position = new Vector3(30, 0.5f);
            Engine.RunSeconds(0.5f);
            Assert.False(CameraFollowSquare.Instance.MovementBlocked);
        }
        Assert.False(Player.IS_ALIVE);
        // The death screen waits: it is still hidden at first and shows after 1.6 s more.
        Assert.Equal("Death", Look.Animator.CurrentState);
        Assert.False(UIController.Instance._deathScreen.activeSelf);
        Engine.RunSeconds(1.6f);
        Assert.True(UIController.Instance._deathScreen.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void LandingOnAnNpcBouncesAndHurtsIt()
    {
        StartLegacyLevel();
        WinterBear bear = Target(3);
        // Placed at y 5 straight over the bear at x 3, the player falls onto it; RunUntil allows
        // one second for this.
        Player.transform.position = new Vector3(3, 5);
        Assert.True(RunUntil(() => bear.HitPoints < 100, 1));
        // The landing costs the bear 30 of its 100 and throws the player up at 8 to 8.66 in the
        // Jump animation.
        Assert.Equal(70, bear.HitPoints);
        Assert.InRange(Player.Controller.velocity.y, 8, 8.66f);
        Assert.Equal(Animations.Jump, Look.CurrentAnimation);
        NoExceptions();
    }

    [Fact]
    public void WalkingIntoABoxPushesAndPullsItAtHalfSpeed()
    {
        StartLegacyLevel();
        GameObject box = Zone("Box", 2.5f, "MobileBox");
        Key(KeyCode.RightArrow, 30);
        // While pushing, runSpeed is 4, half the 8 it returns to one second after the push ends.
        Assert.Equal(4, Player.runSpeed);
        Assert.Equal(Animations.Push, Look.CurrentAnimation);
        // Pushed, the box stays 1.65 to 1.75 ahead of the player; after 20 frames of pulling left,
        // it stays 1.75 to 1.85 ahead.
        Assert.InRange(box.transform.position.x - Player.transform.position.x, 1.65f, 1.75f);
        Key(KeyCode.LeftArrow, 20);
        Assert.Equal(Animations.Pull, Look.CurrentAnimation);
        Assert.InRange(box.transform.position.x - Player.transform.position.x, 1.75f, 1.85f);
        // Pulling keeps the player facing right (scale x 1) even though it moves left.
        Assert.Equal(1, Player.transform.localScale.x);
        Engine.RunSeconds(1);
        Assert.Equal(8, Player.runSpeed);
        NoExceptions();
    }

    [Fact]
    public void LedgeLandingPickupsAndTheTilesCharacterPosition()
    {
        StartLegacyLevel(() => Scenes.Ground(-10, 0, 6, 4));
        Player.transform.position = new Vector3(-3.5f, Scenes.StandHeight);
        // Running left from x -3.5 for five frames, then jumping with the key still held, must end
        // in Climbing, standing on the ledge top at x -10 to -4 and y 4 + StandHeight to one
        // decimal place.
        Input.SetKey(KeyCode.LeftArrow, true);
        Engine.Step(5);
        Key(KeyCode.UpArrow);
        Engine.RunSeconds(1);
        Input.SetKey(KeyCode.LeftArrow, false);
        Assert.Contains("Climbing", Look.Animator.PlayedStates);
        Assert.InRange(Player.transform.position.x, -10, -4);
        Assert.Equal(4 + Scenes.StandHeight, Player.transform.position.y, 1);

        // Dropped from y 3, the landing squashes the player (scale y below 1) within a second, and
        // the scale is back to 1 half a second later.
        Player.transform.position = new Vector3(0, 3);
        Assert.True(RunUntil(() => Player.transform.localScale.y < 1, 1));
        Engine.RunSeconds(0.5f);
        Assert.Equal(1, Player.transform.localScale.y);

        // Along the run right come a bean at 2, a dark zone at 6, a soul at 8.8 and a lever at
        // 9.6, and the run is held until the win screen shows, for at most 3 seconds.
        GameObject bean = Zone("Bean", 2, "Bean");
        Zone("Dark", 6);
        Scenes.Soul(new Vector3(8.8f, Scenes.StandHeight));
        Zone("Lever", 9.6f, "Interactable Objects").AddComponent<InteractableObj>();
        Light light = GameObject.Find("Directional light").GetComponent<Light>();
        float darkest = 1;
        bool lever = false;
        Input.SetKey(KeyCode.RightArrow, true);
        // The loop records the darkest light and whether the action button ever showed, since the
        // button is hidden again by the end.
        Assert.True(RunUntil(() =>
        {
            darkest = Mathf.Min(darkest, light.intensity);
            lever |= UIController.Instance.ActionButton.activeSelf;
            return UIController.Instance._winScreen.activeSelf;
        }, 3));
        Input.SetKey(KeyCode.RightArrow, false);
        Assert.Equal(1, Player.Beans);
        // A destroyed Unity object compares equal to null, so this checks the bean was removed
        // when it was picked up.
        Assert.True(bean == null);
        Assert.Equal(2, UIController.Instance.SoulsCollected);
        Assert.InRange(CheckpointController.Instance.LastCheckpoint.x, 7, 8);
        // The soul at 8.8 is listed as gathered since the checkpoint, which lies between x 7 and
        // 8.
        Assert.Equal(new[] { new Vector3(8.8f, Scenes.StandHeight) }, CheckpointController.Instance.SoulsSinceCheckpoint);
        Assert.True(darkest < 0.7f);
        Assert.True(lever);
        Assert.False(UIController.Instance.ActionButton.activeSelf);
        // The tilemap material's _CharacterPosition must match the player's final position, the
        // Vector3 cast to a Vector4 with w 0.
        Assert.Equal((Vector4)Player.transform.position, GameObject.Find("Map").GetComponent<STETilemap>().Material.GetVector("_CharacterPosition"));
        NoExceptions();
    }

    [Fact]
    public void SetActionPlaysEachMovesClipsOnce()
    {
        StartLegacyLevel();
        var spine = Look.SkeletonAnim.AnimationState;
        var sprite = Player.GetComponent<SpriteRenderer>();
        // Each Spine-driven move is set twice and must keep the same TrackEntry, so repeating a
        // move does not restart its clip; the sprite renderer stays off while Spine plays, and
        // Land maps to "Run".
        foreach (var (move, clip) in new[] { (MoveType.Walk, "Run"), (MoveType.Jump, "Jump"), (MoveType.Jump_Second, "Jump_Second"),
            (MoveType.Falling, "Fall"), (MoveType.Attack, "FirstHit"), (MoveType.Shoot, "Shoot"), (MoveType.DamageRecieve, "Damaged"),
            (MoveType.Push, "Push"), (MoveType.Pull, "Pull"), (MoveType.Land, "Run"), (MoveType.Idle, "Idle") })
        {
            Look.SetAction(move, 0, 1);
            Spine.TrackEntry entry = spine.GetCurrent(0);
            Look.SetAction(move, 0, 1);
            Assert.Same(entry, spine.GetCurrent(0));
            Assert.Equal(clip, entry.animation.name);
            Assert.False(sprite.enabled);
        }
        // Animator-driven moves switch the sprite renderer on; Attack with id 5 plays the
        // Animator's "First_Hit", while id 1 above played Spine's FirstHit.
        foreach (var (move, id, state) in new[] { (MoveType.Climbing, 0, "Climbing"), (MoveType.Death, 0, "Death"),
            (MoveType.Jump_Hit, 0, "Jump_Hit"), (MoveType.Attack, 5, "First_Hit") })
        {
            Look.SetAction(move, 0, id);
            Assert.Equal(state, Look.Animator.CurrentState);
            Assert.True(sprite.enabled);
        }
        // With 10 as the second argument, Idle plays the Animator's Idle_Down, and Attack with id
        // 4 plays one of Final_Hit1 to Final_Hit3.
        Look.SetAction(MoveType.Idle, 10);
        Assert.Equal("Idle_Down", Look.Animator.CurrentState);
        Look.SetAction(MoveType.Attack, 0, 4);
        Assert.Matches("^Final_Hit[123]$", Look.Animator.CurrentState);
        NoExceptions();
    }
}
