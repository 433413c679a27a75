/*
 * Exercises the player character's state machine in a freshly started level. Each test places
 * colliders and props through PlayerScenery, Scenes and EnemyScenery, sets the axes and buttons
 * the program reads, and advances whole frames. It then checks the FSM state, the Spine animation
 * name on a track, velocity, position or side effects. The expected values assume 60 frames per
 * second: 30 frames move half a second's worth, and one frame of gravity shows up as Gravity / 60.
 * Until waits for a condition and fails the test if it never holds, while Press keeps a button
 * down for exactly one frame.
 */
using System;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.AdditionalObjects.Liana;
using Assets.Scripts.AdditionalObjects.Mushroom;
using Assets.Scripts.BezierLines;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Spine.Unity;
using UnityEngine;
using Xunit;
using static PlayerScenery;

/// <summary>
/// The player in the level scene of chapter 1, level 1, driven by the input the program reads.
/// </summary>
public class PlayerTests : GameTest
{
    /// <summary>
    /// Launch speed of a plain jump, sqrt(150) ≈ 12.25. JumpAndLand and Stomp add one frame of
    /// gravity to it, while DoubleJump expects it exactly.
    /// </summary>
    private static readonly float JumpSpeed = Mathf.Sqrt(2 * 3 * 25f);

    private static FSMCharacterControl P
    {
        get { return FSMCharacterControl.Instance; }
    }

    private static StateID State
    {
        get { return P.Fsm.CurrentStateID; }
    }

    /// <summary>
    /// Name of the animation playing on a Spine track, or null when that track is empty. Shoot
    /// reads track 2, where the running shot plays on top of the run.
    /// </summary>
    private static string Track(int index = 0)
    {
        var entry = P.AnimationSystem.AnimationState.GetCurrent(index);
        return entry == null ? null : entry.animation.name;
    }

    /// <summary>
    /// The button is down for one frame and released before the next, so a state sees the press
    /// once. Callers check the result right after it, with no extra frame.
    /// </summary>
    private static void Press(string button)
    {
        Input.SetButton(button, true);
        Frames(1);
        Input.SetButton(button, false);
    }

    /// <summary>
    /// Polls for at most 600 frames (ten seconds) and stops as soon as the condition holds. The
    /// last assertion fails the test on a timeout instead of letting it run on.
    /// </summary>
    private static void Until(Func<bool> done)
    {
        for (int i = 0; i < 600 && !done(); i++)
        {
            Frames(1);
        }
        Assert.True(done());
    }

    private static string LastSound
    {
        get { return P.GetComponent<AudioSource>().clip.name; }
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts from a fresh level with the
    /// player idle at x 0 on the ground.
    /// </summary>
    public PlayerTests()
    {
        Scenes.StartLevel(1, 1);
    }

    [Fact]
    public void Run()
    {
        Input.SetAxis("Horizontal", 1);
        Frames(30);
        Assert.Equal(StateID.CharacterRun, State);
        Assert.Equal("02_run", Track());
        // Full run speed is reached within 30 frames, and facing right keeps lossyScale.x at 1.
        Assert.Equal(P.RunSpeed, P.Velocity.x, 1);
        Assert.Equal(1, P.Transform.lossyScale.x);

        Input.SetAxis("Horizontal", 0);
        Frames(1);
        Assert.Equal(StateID.CharacterIdle, State);
        Assert.Equal("01_idle", Track());

        Frames(30);
        // At x -10.5 the player cannot go further left: holding left for 10 frames leaves it idle
        // with x unchanged.
        P.Transform.position = new Vector3(-10.5f, Scenes.StandHeight);
        Input.SetAxis("Horizontal", -1);
        Frames(10);
        Assert.Equal(StateID.CharacterIdle, State);
        Assert.Equal(-10.5f, P.Transform.position.x, 3);
        NoExceptions();
    }

    [Fact]
    public void IdleAtALedge()
    {
        Platform();
        Input.SetAxis("Horizontal", 1);
        // Platform puts the player at x -6 on a block that ends at x -4. A short run right and a
        // stop must leave it idle within 0.8 of that edge, playing the edge-standing animation.
        Frames(14);
        Input.SetAxis("Horizontal", 0);
        Frames(10);
        Assert.Equal(StateID.CharacterIdle, State);
        Assert.Equal("09_edge_standing", Track());
        Assert.InRange(P.Transform.position.x, -4.8f, -4);
        NoExceptions();
    }

    [Fact]
    public void JumpAndLand()
    {
        Platform();
        Press("Jump");
        Assert.Equal(StateID.CharacterJump, State);
        Assert.Equal("05_jump", Track());
        // The press frame has already applied one frame of gravity, so y speed is 12.25 + Gravity
        // / 60.
        Assert.Equal(JumpSpeed + P.Gravity / 60, P.Velocity.y, 3);
        Until(() => State == StateID.CharacterIdle);
        Assert.Equal(2 + Scenes.StandHeight, P.Transform.position.y, 1);

        Input.SetAxis("Horizontal", 1);
        // Walking off the platform keeps the run state for five frames after the controller stops
        // being grounded. Two frames later the state is jump, with the fall loop playing.
        Until(() => !P.Controller.isGrounded);
        Frames(5);
        Assert.Equal(StateID.CharacterRun, State);
        Frames(2);
        Assert.Equal(StateID.CharacterJump, State);
        Assert.Equal("06_fall_loop", Track());
        NoExceptions();
    }

    [Fact]
    public void DoubleJump()
    {
        Press("Jump");
        Frames(10);
        // A second press in the air sets y speed back to exactly JumpSpeed.
        Press("Jump");
        Assert.Equal("07_double_jump", Track());
        Assert.Equal(JumpSpeed, P.Velocity.y, 3);
        var second = P.AnimationSystem.AnimationState.GetCurrent(0);

        Frames(5);
        // A third press is ignored: the same track entry keeps playing, and gravity has pulled y
        // speed below JumpSpeed - 2.
        Press("Jump");
        Assert.Same(second, P.AnimationSystem.AnimationState.GetCurrent(0));
        Assert.InRange(P.Velocity.y, 0, JumpSpeed - 2);
        NoExceptions();
    }

    [Fact]
    public void LedgeClimb()
    {
        // A block from x -5 to -3, 2 high. Running left into it and jumping makes the player catch
        // its edge.
        Scenes.Ground(-5, 0, 2, 2);
        Input.SetAxis("Horizontal", -1);
        Frames(30);
        Press("Jump");
        Until(() => State == StateID.CharacterClimb);
        Assert.Equal("08_edge_climbing", Track());
        Input.SetAxis("Horizontal", 0);

        // The climb ends between 45 and 50 frames after it starts, with the player grounded on top
        // of the block and x inside it.
        Frames(45);
        Assert.Equal(StateID.CharacterClimb, State);
        Frames(5);
        Assert.Equal(StateID.CharacterIdle, State);
        Assert.True(P.Controller.isGrounded);
        Assert.Equal(2 + Scenes.StandHeight, P.Transform.position.y, 1);
        Assert.InRange(P.Transform.position.x, -5, -3);
        NoExceptions();
    }

    [Fact]
    public void SwordCombo()
    {
        var bear = EnemyScenery.Bear(1.8f, false);
        // The first swing is one of two animations. RunSpeed drops from 8 to 4 while fighting and
        // returns to 8 once idle.
        Press("Sword");
        Assert.Equal(StateID.CharacterFight, State);
        string first = Track();
        Assert.Contains(first, new[] { "16_hit_1", "17_hit_2" });
        Assert.Equal(4, P.RunSpeed);

        Frames(10);
        // A press during a swing chains the next hit: hit_1 leads to hit_2 and hit_2 to hit_3,
        // with ComboState at 1. The bear is at 4 hit points here and at 3 after the combo.
        Press("Sword");
        Frames(14);
        Assert.Equal(first == "16_hit_1" ? "17_hit_2" : "18_hit_3", Track());
        Assert.Equal(4, bear.HitPoints);
        Assert.Equal(1, ((CharacterFightingState)P.Fsm.CurrentState).ComboState);

        Until(() => State == StateID.CharacterIdle);
        Assert.Equal(3, bear.HitPoints);
        Assert.Equal(8, P.RunSpeed);

        Press("Jump");
        Frames(3);
        // A sword press in the air plays the jump hit, and it does not chain: a later press leaves
        // the same track entry playing.
        Press("Sword");
        Assert.Equal("20_jump_hit", Track());
        var swing = P.AnimationSystem.AnimationState.GetCurrent(0);
        Frames(5);
        Press("Sword");
        Frames(10);
        Assert.Same(swing, P.AnimationSystem.AnimationState.GetCurrent(0));
        NoExceptions();
    }

    [Fact]
    public void Shoot()
    {
        // A Breakable-tagged trigger with DoorBreak, 3 units to the right. One shot destroys it,
        // which Unity's overloaded == reports as null.
        var door = Box("Door", 3, 1, 0.5f, 3, true, "Breakable").AddComponent<DoorBreak>();
        Frames(20);
        Press("Shoot");
        Assert.Equal(StateID.CharacterShoot, State);
        Assert.Equal("21_shot_idle", Track());
        // The shoot state still holds 27 frames after the press and is back to idle two frames
        // later.
        Frames(27);
        Assert.Equal(StateID.CharacterShoot, State);
        Frames(2);
        Assert.Equal(StateID.CharacterIdle, State);
        Assert.True(door == null);

        // A shot reaches a bear 6 units away and leaves it at 4 hit points.
        var bear = EnemyScenery.Bear(6, false);
        Press("Shoot");
        Frames(30);
        Assert.Equal(4, bear.HitPoints);

        // A shell that hits the BulletShield moves HitLight to the hit point, between x 2 and 3,
        // where it is partly faded 20 frames later. No PlayerShell is left in the scene.
        var shield = Box("Shield", 3, 1, 0.5f, 3).AddComponent<BulletShield>();
        shield.HitLight = Build.With<SpriteRenderer>("HitLight");
        Press("Shoot");
        Frames(20);
        Assert.InRange(shield.HitLight.transform.position.x, 2, 3);
        Assert.InRange(shield.HitLight.color.a, 0.01f, 0.99f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PlayerShell>());

        Input.SetAxis("Horizontal", -1);
        Frames(15);
        // Shooting while running keeps the run state and plays the hand-only shot on track 2. The
        // shell flies left.
        Press("Shoot");
        Assert.Equal(StateID.CharacterRun, State);
        Assert.Equal("22_shot_running_hand_only", Track(2));
        Frames(10);
        PlayerShell shell = UnityEngine.Object.FindObjectOfType<PlayerShell>();
        Assert.Equal(-1, shell.Direction.x);
        Input.SetAxis("Horizontal", 0);
        // The shell still exists 160 frames after the press and is gone 40 frames later.
        Frames(150);
        Assert.True(shell != null);
        Frames(40);
        Assert.True(shell == null);
        NoExceptions();
    }

    [Fact]
    public void Stomp()
    {
        var bear = EnemyScenery.Bear(-5, false);
        // The player is dropped onto a bear at the same x. The landing bounces it up at plain jump
        // speed plus one gravity frame, scales the bear's y above 1.1, and costs no life.
        P.Transform.position = new Vector3(-5, 5);
        Until(() => P.Velocity.y > 1);
        Assert.Equal(StateID.CharacterJump, State);
        Assert.Equal(JumpSpeed + P.Gravity / 60, P.Velocity.y, 3);
        Frames(5);
        Assert.True(bear.transform.localScale.y > 1.1f);
        Assert.Equal(3, P.Lives);
        NoExceptions();
    }

    [Fact]
    public void TouchingAnNpcFromTheSideCostsALife()
    {
        EnemyScenery.Bear(-5, false);
        Input.SetAxis("Horizontal", -1);
        // Walking into the bear from the side drops Lives from 3 to 2 and puts the player in the
        // damaged state.
        Until(() => P.Lives == 2);
        Assert.Equal(StateID.CharacterDmgd, State);
        Assert.Equal("23_death", Track());
    }

    [Fact]
    public void Elevator()
    {
        // A solid Elevator-tagged lift whose walker has a single point at (-5, 5), with a trigger
        // above it holding the walker. The walker stays inactive until the player lands.
        GameObject lift = Box("Lift", -5, 0.75f, 3, 0.5f, false, "Elevator");
        var walker = lift.AddComponent<SplineWalker>();
        walker.Points = new[] { new Vector3(-5, 5) };
        Box("Activation", -5, 1.5f, 1, 1).AddComponent<ElevatorActivation>().SplineWalker = walker;
        P.Transform.position = new Vector3(-5, 3);
        Assert.False(walker.IsActive);

        // Landing makes the lift the player's parent and starts the walker. The player's height
        // above the lift then stays fixed while the lift climbs past y 2.
        Until(() => P.Transform.parent == lift.transform);
        Assert.True(walker.IsActive);
        Frames(10);
        float above = P.Transform.position.y - lift.transform.position.y;
        Frames(30);
        Assert.Equal(above, P.Transform.position.y - lift.transform.position.y, 2);
        Assert.True(lift.transform.position.y > 2);

        // A jump removes the parent within the press frame.
        Press("Jump");
        Assert.Null(P.Transform.parent);
        Assert.Equal(StateID.CharacterJump, State);
        NoExceptions();
    }

    [Fact]
    public void Crate()
    {
        // A 3.4-wide trigger holds the BoxHolder, and a 1-wide solid child tagged MobileBox serves
        // as its HardCollider.
        GameObject crate = Box("Crate", -3, 0.52f, 3.4f, 1);
        var holder = crate.AddComponent<BoxHolder>();
        holder.HardCollider = Box("Hard", -3, 0.52f, 1, 1, false, "MobileBox").GetComponent<BoxCollider2D>();
        holder.HardCollider.transform.SetParent(crate.transform, true);

        Input.SetAxis("Horizontal", -1);
        Frames(40);
        Assert.Equal(StateID.CharacterBoxHandle, State);
        Assert.Same(holder, P.BoxToMove);
        Assert.Equal("14_box_push", Track());
        float x = crate.transform.position.x;
        Frames(15);
        // Pushing moves at half RunSpeed. Fifteen frames are 0.25 s, so with RunSpeed 8 the crate
        // moves 4 × 0.25 = 1 unit left.
        Assert.Equal(-P.RunSpeed / 2 * 0.25f, crate.transform.position.x - x, 2);

        // Reversing pulls the crate at the same half speed, and the player's own x speed is
        // RunSpeed / 2 as well.
        Input.SetAxis("Horizontal", 1);
        Frames(15);
        Assert.Equal("15_box_pull", Track());
        x = crate.transform.position.x;
        Frames(15);
        Assert.Equal(P.RunSpeed / 2 * 0.25f, crate.transform.position.x - x, 2);
        Assert.Equal(P.RunSpeed / 2, P.Velocity.x, 1);

        // Box handling survives a 20-frame pause. After a 5-frame nudge it still holds 29 frames
        // past the release, then turns idle within 2 more frames and clears BoxToMove.
        Input.SetAxis("Horizontal", 0);
        Frames(20);
        Input.SetAxis("Horizontal", 1);
        Frames(5);
        Input.SetAxis("Horizontal", 0);
        Frames(29);
        Assert.Equal(StateID.CharacterBoxHandle, State);
        Frames(2);
        Assert.Equal(StateID.CharacterIdle, State);
        Assert.Null(P.BoxToMove);
        NoExceptions();
    }

    [Fact]
    public void Vine()
    {
        // A vine trigger centred at x -8, 1 wide. Grabbing it places the player at -8 + 1/2 =
        // -7.5.
        var vine = Box("Vine", -8, 4, 1, 8).AddComponent<Liana>();
        vine.IsLeft = true;
        Input.SetAxis("Horizontal", -1);
        Until(() => State == StateID.CharacterLiana);
        Assert.Same(vine, P.LianaToHandle);
        Assert.Equal(-7.5f, P.Transform.position.x, 3);
        Input.SetAxis("Horizontal", 0);

        Input.SetAxis("Vertical", 1);
        // Climbing moves 3 units per second both ways: 30 frames up add 1.5, and 10 frames down
        // take 0.5 off.
        Frames(30);
        Assert.Equal("13_liana_moving_up", Track());
        Assert.Equal(Scenes.StandHeight + 1.5f, P.Transform.position.y, 2);
        Input.SetAxis("Vertical", -1);
        Frames(10);
        Assert.Equal("13_liana_moving_down", Track());
        Assert.Equal(Scenes.StandHeight + 1f, P.Transform.position.y, 2);
        Input.SetAxis("Vertical", 0);
        Frames(1);
        Assert.Equal("12_liana_idle", Track());

        Press("Jump");
        Assert.Equal(StateID.CharacterJump, State);
        Frames(20);
        Assert.Equal(StateID.CharacterJump, State);
        NoExceptions();
    }

    [Fact]
    public void VineFarFromTheOriginIsLetGoWhenItMovesAway()
    {
        GameObject vine = Box("Vine", -8, 4, 1, 8);
        vine.AddComponent<Liana>().IsLeft = true;
        var walker = vine.AddComponent<SplineWalker>();
        walker.Points = new[] { new Vector3(-11, 4) };
        Input.SetAxis("Horizontal", -1);
        Until(() => State == StateID.CharacterLiana);
        Input.SetAxis("Horizontal", 0);

        // The walker carries the vine toward x -11. The player is still hanging after 36 frames
        // and lets go once the vine is between x -9.6 and -9.5.
        walker.IsActive = true;
        Frames(36);
        Assert.Equal(StateID.CharacterLiana, State);
        Until(() => State != StateID.CharacterLiana);
        Assert.InRange(vine.transform.position.x, -9.6f, -9.5f);
    }

    [Fact]
    public void Mushroom()
    {
        var mushroom = Box("Mushroom", -4, 0.25f, 1, 0.5f).AddComponent<Mushroom>();
        mushroom.transform.rotation = Quaternion.Euler(0, 0, 30);
        mushroom.Strength = 0.5f;
        Vector3 launch = Vector3.zero;
        // The delegate records the player's velocity at the moment of the launch.
        P.OnMushroomJumpDelegate = () => launch = P.Velocity;
        P.Transform.position = new Vector3(-4, 3);

        Until(() => State == StateID.CharacterMushroom);
        // Lerp(1.5, 5, 0.5) = 3.25, so the speed is sqrt(150 × 3.25) ≈ 22.08. It points along the
        // mushroom tilted 30°: x = -speed / 2 ≈ -11.04 and y = speed × √3 / 2 ≈ 19.12.
        float speed = Mathf.Sqrt(2 * 3 * 25 * Mathf.Lerp(1.5f, 5, 0.5f));
        Assert.Equal(-speed / 2, launch.x, 3);
        Assert.Equal(speed * Mathf.Sqrt(3) / 2, launch.y, 3);
        Assert.Equal("05_jump", Track());
        Until(() => State == StateID.CharacterIdle);
        Assert.True(P.Transform.position.x < -8);
        NoExceptions();
    }

    [Fact]
    public void MushroomLaunchesOnlyAFallingPlayer()
    {
        // The mushroom hangs above the standing player. Jumping up through it keeps the plain jump
        // state, and only on the way down does it launch the player faster than JumpSpeed.
        Box("Mushroom", 0, 2.25f, 1, 0.5f).AddComponent<Mushroom>();
        Press("Jump");
        Until(() => P.Velocity.y < 0);
        Assert.Equal(StateID.CharacterJump, State);
        Until(() => State == StateID.CharacterMushroom);
        Assert.True(P.Velocity.y > JumpSpeed);
    }

    [Fact]
    public void TransitionTheStateDoesNotAcceptIsLoggedAndIgnored()
    {
        // Idle has no target for the climb transition, so the FSM logs this error and stays idle.
        P.SetTransition(Transition.CharacterClimb);
        Assert.Equal(StateID.CharacterIdle, State);
        Assert.Contains("Error: FSM ERROR: State CharacterIdle does not have a target state for transition CharacterClimb", Engine.LogLines);
    }

    [Fact]
    public void Ice()
    {
        P.SetTransition(Transition.CharacterIce);
        float standX = P.Transform.position.x;
        Press("Jump");
        // A jump from the ice state enters JumpIce and lands back in idle at the same x and
        // standing height.
        Assert.Equal(StateID.CharacterJumpIce, State);
        Until(() => State == StateID.CharacterIdle);
        Assert.Equal(standX, P.Transform.position.x);
        Assert.Equal(Scenes.StandHeight, P.Transform.position.y, 2);

        P.SetTransition(Transition.CharacterIce);
        Assert.Equal("11_ice_skating", Track());
        Input.SetAxis("Horizontal", -1);
        Frames(60);
        // Closing 0.5/60 of the gap to -16 each frame gives -16 × (1 - (1 - 1/120)^60) ≈ -16 ×
        // 0.395 ≈ -6.32 after 60 frames.
        Assert.Equal(-16 * (1 - Mathf.Pow(1 - 0.5f / 60, 60)), P.Velocity.x, 3);

        Input.SetAxis("Horizontal", 0);
        float x = P.Transform.position.x;
        float speed = P.Velocity.x;
        // With input released the speed stays constant, so 30 frames slide the player speed × 0.5
        // s while y speed stays 0.
        Frames(30);
        Assert.Equal(speed, P.Velocity.x);
        Assert.Equal(x + speed / 2, P.Transform.position.x, 2);
        Assert.Equal(0, P.Velocity.y, 2);

        Press("Jump");
        Assert.Equal(StateID.CharacterJumpIce, State);
        NoExceptions();
    }

    [Fact]
    public void Mud()
    {
        Transform dirt = Build.Object("Dirt").transform;
        // A mud trigger from x -6 to -2. Its SlowingDirtBuilder sizes the Dirt transform, whose y
        // scale ends up equal to the distance between the right foot and right leg IK targets.
        Box("Mud", -4, 0.5f, 4, 1).AddComponent<SlowingDirtBuilder>().Dirt = dirt;
        Input.SetAxis("Horizontal", -1);
        Until(() => State == StateID.CharacterSlowingDirt);
        Assert.Equal("10_dirt_walking", Track());
        Frames(30);
        Assert.Equal(2, P.RunSpeed);
        Assert.Equal(-2, P.Velocity.x, 2);
        Assert.Equal(Vector3.Distance(P.RightFootIkConstraint.Transform.position, P.RightLegIkConstraint.Transform.position), dirt.localScale.y, 3);

        Input.SetAxis("Horizontal", 0);
        Frames(1);
        // Stopping in mud freezes the animation by setting track 0's TimeScale to 0.
        Assert.Equal(0, P.AnimationSystem.AnimationState.GetCurrent(0).TimeScale);

        Input.SetAxis("Horizontal", -1);
        // The player leaves the mud near its left edge, between x -6.5 and -6.3, which restores
        // RunSpeed 8.
        Until(() => State != StateID.CharacterSlowingDirt);
        Assert.Equal(8, P.RunSpeed);
        Assert.InRange(P.Transform.position.x, -6.5f, -6.3f);
        NoExceptions();
    }

    [Fact]
    public void InputLock()
    {
        // Held input is ignored while locked. After unlocking, a time scale of 0 still keeps the
        // player idle at x 0, and one frame at scale 1 starts the run.
        P.lockCharacterInput = true;
        Input.SetAxis("Horizontal", 1);
        Frames(10);
        P.lockCharacterInput = false;
        Time.timeScale = 0;
        Frames(10);
        Assert.Equal(StateID.CharacterIdle, State);
        Assert.Equal(0, P.Transform.position.x);

        Time.timeScale = 1;
        Frames(1);
        Assert.Equal(StateID.CharacterRun, State);
        NoExceptions();
    }

    [Fact]
    public void Footsteps()
    {
        // Ground from -10 to -4 is tagged Metal and ground from 14 to 20 is tagged Tree, both 1
        // high. The untagged start at x 0 gives grass steps, and Tree gives wood.
        Scenes.Ground(-10, 0, 6, 1).tag = "Metal";
        Scenes.Ground(14, 0, 6, 1).tag = "Tree";
        foreach (var run in new[] { (x: 0, sound: "Step_Grass_"), (x: -5, sound: "Step_Metal_"), (x: 15, sound: "Step_Wood_") })
        {
            P.Transform.position = new Vector3(run.x, run.x == 0 ? Scenes.StandHeight : 1 + Scenes.StandHeight);
            Input.SetAxis("Horizontal", run.x == 15 ? 1 : -1);
            Frames(20);
            Assert.StartsWith(run.sound, LastSound);
            Input.SetAxis("Horizontal", 0);
            Frames(30);
        }
        NoExceptions();
    }

    [Fact]
    public void FootIk()
    {
        // A solid pebble whose top is at 0.4 sits under the right foot. The foot target rises
        // adjustSpeed / 60 in the first frame and rests at 0.4 after ten, with the leg target 0.45
        // above it, while the left foot and the body stay where they were.
        Box("Pebble", 0.25f, 0.2f, 0.22f, 0.4f, false);
        Frames(1);
        Assert.Equal(P.RightFootIkConstraint.adjustSpeed / 60, P.RightFootIkConstraint.Transform.position.y, 3);
        Frames(9);
        Assert.Equal(0.4f, P.RightFootIkConstraint.Transform.position.y, 3);
        Assert.Equal(0.4f + 0.45f, P.RightLegIkConstraint.Transform.position.y, 3);
        Assert.Equal(0, P.LeftFootIkConstraint.Transform.position.y, 3);
        Assert.Equal(Scenes.StandHeight, P.Transform.position.y, 3);

        // Over a ledge with a step below, the foot moves ahead, as its linked foot has not.
        Platform();
        P.Transform.position = new Vector3(-4.1f, 2 + Scenes.StandHeight);
        P.RightFootIkConstraint.additionalCheckOffset = 3;
        P.RightFootIkConstraint.AttachedAdditional = P.LeftFootIkConstraint;
        Frames(1);
        Assert.Equal(P.RightFootIkConstraint.XadditionalOffsetting, P.RightFootIkConstraint.HitXDelta, 3);
        NoExceptions();
    }

    [Fact]
    public void Followers()
    {
        // Three followers: an active WatchConstraint, a TargetLookAt that drives another
        // transform, and a spit target. After 20 frames of running left, each one sits exactly on
        // the player.
        var watch = Build.Object("Watch", null, typeof(SkeletonUtilityBone), typeof(WatchConstraint)).GetComponent<WatchConstraint>();
        watch.IsActive = true;
        var look = Build.With<TargetLookAt>("Look");
        look.Transform = Build.Object("LookTarget").transform;
        var spit = Build.With<DarkWoodBossSpitTarget>("SpitTarget");
        Input.SetAxis("Horizontal", -1);
        Frames(20);
        Vector3 player = P.Transform.position;
        Assert.True(player.x < -1);
        Assert.Equal(player, watch.transform.position);
        Assert.Equal(player, look.Transform.position);
        Assert.Equal(player, spit.transform.position);

        // An inactive WatchConstraint is back at the origin one frame later.
        watch.IsActive = false;
        Frames(1);
        Assert.Equal(Vector3.zero, watch.transform.position);
        NoExceptions();
    }
}
