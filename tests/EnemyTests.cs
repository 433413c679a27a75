/*
 * Drives the large golem and the winter bear against the FSM player, then checks their FSM state,
 * animation names, positions, hit points and the player's lives. Each test starts a level before
 * asking EnemyScenery for an enemy. The player is moved or given input through PlayerAt and Press,
 * and Engine frames are run until a condition holds or a time passes. Every test ends with
 * NoExceptions, so an exception thrown in any frame fails it even when the other asserts pass.
 */
using System;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Issue 11: the large golem and the winter bear in the example's level, added as a level holds
/// them (EnemyScenery) after the level has started, with the FSM player.
/// </summary>
public class EnemyTests : GameTest
{
    /// <summary>
    /// Reads the singleton on each access, so it returns whichever player the current level holds.
    /// </summary>
    private static FSMCharacterControl Player { get { return FSMCharacterControl.Instance; } }

    /// <summary>
    /// Teleports the player and runs one frame so that the enemies' checks see the new position
    /// before the caller asserts.
    /// </summary>
    private static void PlayerAt(float x, float y)
    {
        Player.Transform.position = new Vector3(x, y);
        Engine.RunFrame();
    }

    /// <summary>
    /// Holds the button for exactly one frame; the release comes after that frame, so the next
    /// frame sees it up.
    /// </summary>
    private static void Press(string button)
    {
        Input.SetButton(button, true);
        Engine.RunFrame();
        Input.SetButton(button, false);
    }

    /// <summary>
    /// The path runs right to 25, then back to 15. RunUntil with 10.1 seconds allows 606 frames at
    /// its 60 per second. The golem must idle at least 3 seconds first. Once currentPoint turns 1
    /// it is expected near x 24 and turned to a positive x scale, which faces left. One second
    /// later it should be between 20 and 22.
    /// </summary>
    [Fact]
    public void GolemIdlesThenPatrolsItsPath()
    {
        Scenes.StartLevel(1, 1);
        var golem = EnemyScenery.Golem(20, true, new Vector3(25, 0), new Vector3(15, 0));
        float start = Time.time;

        Assert.True(RunUntil(() => golem.CurrentStateID == StateID.FollowingPath, 10.1f));
        Assert.InRange(Time.time - start, 3f, 10.1f);
        Assert.Equal("walk", golem.AnimationSystem.AnimationName);
        Assert.True(RunUntil(() => golem.currentPoint == 1, 3));
        Assert.InRange(golem.transform.position.x, 23.8f, 24.2f);
        Assert.Equal(1, golem.transform.localScale.x);
        Engine.RunSeconds(1);
        Assert.InRange(golem.transform.position.x, 20, 22);
        NoExceptions();
    }

    /// <summary>
    /// The block from Scenes.Ground stands between the golem at x 20 and the player at x 23. At
    /// height 2.0 the player is outside the golem's band, and at 1.4 the wall hides the player.
    /// </summary>
    [Fact]
    public void GolemSeesThePlayerInItsBandWithNoWallBetween()
    {
        Scenes.StartLevel(1, 1);
        BoxCollider2D wall = Scenes.Ground(21, 1, 1, 2);
        var golem = EnemyScenery.Golem(20, false, new Vector3(15, 0), new Vector3(25, 0));
        Engine.RunFrame();

        PlayerAt(23, 2.0f);
        Assert.Equal(StateID.Idle, golem.CurrentStateID);
        PlayerAt(23, 1.4f);
        Assert.Equal(StateID.Idle, golem.CurrentStateID);
        Object.Destroy(wall.gameObject);
        PlayerAt(23, 1.4f);
        // A second frame lets the deferred Destroy take effect before the golem looks again.
        PlayerAt(23, 1.4f);
        Assert.Equal(StateID.ChasingPlayer, golem.CurrentStateID);
        Assert.Equal(-1, golem.transform.localScale.x);
        NoExceptions();
    }

    /// <summary>
    /// Expects run speed 6 while chasing and 3 after giving up. The golem stops between 18.3 and
    /// 18.6: from 18.45 the fists, which reach 2.8 ahead, end at 15.65, beside the player at 15.5.
    /// </summary>
    [Fact]
    public void GolemChasesPunchesAndGivesUp()
    {
        Scenes.StartLevel(1, 1);
        var golem = EnemyScenery.Golem(20, false, new Vector3(15, 0), new Vector3(25, 0));
        Engine.RunFrame();

        PlayerAt(15.5f, 1.4f);
        Assert.Equal(StateID.ChasingPlayer, golem.CurrentStateID);
        Assert.Equal(6, golem.RunSpeed);
        Assert.True(RunUntil(() => Player.Lives < 3, 3));
        Assert.StartsWith("attack_", golem.AnimationSystem.AnimationName);
        Assert.True(golem.DamageParts[0].Collider.enabled);
        Assert.InRange(golem.transform.position.x, 18.3f, 18.6f);

        PlayerAt(31, 0.9f);
        Assert.Equal(StateID.Idle, golem.CurrentStateID);
        Assert.Equal(3, golem.RunSpeed);
        Assert.False(golem.DamageParts[0].Collider.enabled);
        NoExceptions();
    }

    /// <summary>
    /// Two damage leaves 3 hit points, so the golem starts with 5. The next 3 bring it to zero. The
    /// shield check uses Unity's == null, which is true for a destroyed object.
    /// </summary>
    [Fact]
    public void GolemFlinchesWhenHitAndDiesAtZero()
    {
        Scenes.StartLevel(1, 1);
        var golem = EnemyScenery.Golem(9, false, new Vector3(4, 0), new Vector3(14, 0));
        Engine.RunFrame();

        golem.ApplyDamageWithDelay(2, 0);
        Engine.RunFrame();
        Assert.Equal(StateID.Dmg, golem.CurrentStateID);
        Assert.Equal(3, golem.HitPoints);
        Assert.Equal("hit", golem.AnimationSystem.AnimationName);
        Assert.True(CameraFollowSquare.Instance.shakeAmount > 0);
        Engine.RunSeconds(0.35f);
        Assert.Equal(StateID.ChasingPlayer, golem.CurrentStateID);

        golem.ApplyDamageWithDelay(3, 0);
        Engine.RunFrame();
        Assert.False(golem.IS_ALIVE);
        Assert.True(golem.ShieldGameObject == null);
        Assert.False(golem.GetComponent<CapsuleCollider2D>().enabled);
        Assert.Equal("Death", golem.GetComponent<AudioSource>().clip.name);
        Assert.Equal("death", golem.AnimationSystem.AnimationName);
        NoExceptions();
    }

    /// <summary>
    /// The bear stands on the raised ground at y 1. The expected stop between 29 and 30.8 at y 1
    /// means it halts at the platform's edge when the player at 33 is below it, instead of walking
    /// off.
    /// </summary>
    [Fact]
    public void BearChasesSwipesStopsAtALedgeAndGivesUp()
    {
        Scenes.StartLevel(1, 1);
        Scenes.Ground(20, 0, 10, 1);
        var bear = EnemyScenery.Bear(25, false, 1);
        Engine.RunFrame();

        PlayerAt(28.5f, 1.9f);
        Assert.Equal(StateID.ChasingPlayer, bear.CurrentStateID);
        Assert.Equal("walk", bear.AnimationSystem.AnimationName);
        Assert.True(RunUntil(() => bear.MovementBlocked, 1));
        Assert.Equal("attack", bear.AnimationSystem.AnimationName);
        Assert.Equal("Attack", bear.GetComponent<AudioSource>().clip.name);
        Assert.True(RunUntil(() => !bear.MovementBlocked, 1));
        // The swipe's end is expected to refresh LastAgroTime to the current time, to three
        // decimals.
        Assert.Equal(Time.time, bear.LastAgroTime, 3);
        Engine.RunFrame();
        Assert.Equal("idle", bear.AnimationSystem.AnimationName);

        PlayerAt(33, 0.9f);
        Engine.RunSeconds(2);
        Assert.Equal(StateID.Idle, bear.CurrentStateID);
        Assert.InRange(bear.transform.position.x, 29, 30.8f);
        Assert.Equal(1, bear.transform.position.y, 2);

        PlayerAt(25.5f, 1.9f);
        Assert.Equal(StateID.ChasingPlayer, bear.CurrentStateID);
        PlayerAt(14, 0.9f);
        Assert.Equal(StateID.Idle, bear.CurrentStateID);
        NoExceptions();
    }

    /// <summary>
    /// The bear at 2.2 is within the player's reach. Sword and shot each take one hit point, and
    /// neither costs the player a life. Walking right into the bear then must cost one within a
    /// second.
    /// </summary>
    [Fact]
    public void EnemiesHurtThePlayerAndTakeItsSwordAndBullets()
    {
        Scenes.StartLevel(1, 1);
        var bear = EnemyScenery.Bear(2.2f, false);
        Engine.Step(30);

        Press("Sword");
        Engine.RunSeconds(0.5f);
        Assert.Equal(4, bear.HitPoints);
        Press("Shoot");
        Engine.RunSeconds(0.5f);
        Assert.Equal(3, bear.HitPoints);
        Assert.Equal(3, Player.Lives);

        Input.SetAxis("Horizontal", 1);
        Assert.True(RunUntil(() => Player.Lives == 2, 1));
        Input.SetAxis("Horizontal", 0);
        NoExceptions();
    }
}
