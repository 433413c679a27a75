/*
 * Checks the winter boss of level 5-10: its hovering path, activation, eye laser attack, phase
 * changes, death sequence, wrapping platforms and a respawn during the fight. Arena starts the
 * level, builds the arena with the given hit points (6 unless set) and runs one frame. Most tests
 * then call Activate and wait on the boss's Vulnarable flag or on Track0, the animation on Spine
 * track 0. HitInNextWindow applies damage directly rather than through the player's input.
 */
using System;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// The winter boss fight in the game's last level (5-10) with the arena laid out (BossScenery); the
/// player stands on the floor at x 0, left of the boss.
/// </summary>
public class WinterBossTests : GameTest
{
    private WinterBoss _boss;

    private static FSMCharacterControl Player
    {
        get { return FSMCharacterControl.Instance; }
    }

    private string Track0
    {
        // This reads the current entry without a null check, so track 0 needs an animation
        // whenever this is read.
        get { return _boss.AnimationSystem.AnimationState.GetCurrent(0).animation.name; }
    }

    private void Arena(int hitPoints = 6)
    {
        Scenes.StartLevel(5, 10);
        _boss = BossScenery.WinterArena(hitPoints);
        Engine.RunFrame();
    }

    /// <summary>Waits for the window after the next attack and hits the boss, as the sword does,
    /// count times 0.45 s apart.</summary>
    private void HitInNextWindow(int count)
    {
        Assert.True(RunUntil(() => _boss.Vulnarable));
        for (int i = 0; i < count; i++)
        {
            _boss.ApplyDamageWithDelay(1, 0);
            Engine.RunSeconds(0.45f);
        }
    }

    [Fact]
    public void Hovering()
    {
        Arena();
        float maxX = 0, minX = 0;
        for (int i = 0; i < 400; i++)
        {
            Engine.RunFrame();
            // With d = sin²t + 1, the expected offset from (5, 10) is (1.414·cos t / d, 1.414·cos
            // t·sin t / d), a figure eight.
            float t = Time.time, d = Mathf.Sin(t) * Mathf.Sin(t) + 1;
            Vector3 offset = _boss.transform.position - new Vector3(5, 10, 0);
            Assert.InRange(offset.x - 1.414f * Mathf.Cos(t) / d, -0.001f, 0.001f);
            Assert.InRange(offset.y - 1.414f * Mathf.Cos(t) * Mathf.Sin(t) / d, -0.001f, 0.001f);
            // maxX and minX start at 0 and must reach about ±1.414, the x extremes where cos t is
            // ±1 and sin t is 0.
            maxX = Mathf.Max(maxX, offset.x);
            minX = Mathf.Min(minX, offset.x);
        }
        Assert.InRange(maxX, 1.40f, 1.415f);
        Assert.InRange(minX, -1.415f, -1.40f);
        NoExceptions();
    }

    [Fact]
    public void Activation()
    {
        Arena();
        Player.Beans = 3;
        _boss.Activate();
        Assert.True(UIController.Instance.BossHpHolder.activeSelf);
        Assert.Equal(1f, UIController.Instance.BossHpIndicatorImage.fillAmount);
        // Activate detaches the boss and starts the platforms at speed 2, so a platform moves
        // about 2 units left in the next second.
        Assert.Null(_boss.transform.parent);
        Assert.Equal(2f, _boss.Platforms.FlySpeed);
        Assert.Equal("idle", Track0);
        // The player's start position is set to where they stand at activation.
        Assert.Equal(Player.Transform.position, Player.StartPosition);
        float platform = _boss.Platforms.PlatformTransforms[0].position.x;
        Engine.RunSeconds(1);
        Assert.InRange(platform - _boss.Platforms.PlatformTransforms[0].position.x, 1.95f, 2.05f);

        // Beans set before Activate come back from both LoadGame(true) and LoadGame(false).
        Player.Beans = 0;
        SaveLoadMenu.Instance.LoadGame(true);
        Assert.Equal(3, Player.Beans);
        Player.Beans = 0;
        SaveLoadMenu.Instance.LoadGame(false);
        Assert.Equal(3, Player.Beans);
        NoExceptions();
    }

    [Fact]
    public void EyeLaserAttack()
    {
        Arena();
        _boss.Activate();
        float activated = Time.time;
        Assert.True(RunUntil(() => Track0 == "aggro"));
        // Aggro begins 2 to 2.05 s after activation and sets the eye bones to override.
        Assert.InRange(Time.time - activated, 2f, 2.05f);
        Assert.True(_boss.IsAttacking);
        Assert.Equal(SkeletonUtilityBone.Mode.Override, _boss.EyeBones[0].mode);

        Assert.True(RunUntil(() => Track0 == "attack_eyes"));
        // The player (x 0) is 7.4 right of platform A's pivot, just past its end; B starts 2.6 further.
        Assert.InRange(Player.Transform.position.x - _boss.Platforms.PlatformTransforms[0].position.x, 7.3f, 7.5f);
        Assert.Equal(0, _boss.PlatformToHitIn);
        Assert.False(_boss.EyeConstraints[0].enabled);

        Assert.True(RunUntil(() => _boss.Lasers[0].gameObject.activeSelf, 1));
        Engine.RunFrame();
        Transform target = _boss.Platforms.PlatformTransforms[0];
        // Once the lasers show, each one's right axis must point within 0.02 at the target
        // platform plus that laser's Offset.
        foreach (Laser laser in _boss.Lasers)
        {
            Vector3 aim = (target.position + laser.Offset - laser.transform.position).normalized;
            Assert.InRange(Vector3.Distance(aim, laser.transform.right), 0, 0.02f);
        }
        // Standing on that aim point damages the player.
        Player.Transform.position = target.position + _boss.Lasers[0].Offset;
        Engine.RunFrame();
        Assert.Equal(StateID.CharacterDmgd, Player.Fsm.CurrentStateID);

        Assert.True(RunUntil(() => !_boss.Lasers[0].gameObject.activeSelf, 1));
        Assert.False(_boss.Vulnarable);
        // The window opens within 0.3 s after the lasers go off, with the boss idle, not attacking
        // and its eye constraints back on.
        Assert.True(RunUntil(() => _boss.Vulnarable, 0.3f));
        Assert.Equal("idle", Track0);
        Assert.False(_boss.IsAttacking);
        Assert.True(_boss.EyeConstraints[0].enabled);
        Engine.RunSeconds(0.2f);
        // 0.2 s into the window the material's green value is below 1.
        Assert.True(_boss.BossMaterials[0].GetColor("_Color").g < 1);
        NoExceptions();
    }

    [Fact]
    public void Phases()
    {
        Arena();
        _boss.Activate();
        // Three hits take 6 to 3 and raise the platform speed from 2 to 3, and the window is
        // closed afterward; two more take it to 1 and the speed to 4.
        HitInNextWindow(3);
        Assert.Equal(3, _boss.HitPoints);
        Assert.Equal(3f, _boss.Platforms.FlySpeed);
        Assert.False(_boss.Vulnarable);
        HitInNextWindow(2);
        Assert.Equal(1, _boss.HitPoints);
        Assert.Equal(4f, _boss.Platforms.FlySpeed);
        Assert.DoesNotContain(Engine.LogLines, l => l.Contains("FSM ERROR"));
        NoExceptions();
    }

    [Fact]
    public void DamageAndDeath()
    {
        Arena(3);
        _boss.Activate();
        Assert.True(RunUntil(() => _boss.Vulnarable));
        _boss.ApplyDamageWithDelay(1, 0);
        // With 3 hit points, the first hit plays hit and a non-looping Hurt_ sound and drops the
        // bar by a third.
        Assert.Equal("hit", Track0);
        Assert.Contains(_boss.GetComponents<AudioSource>(), a => !a.loop && a.clip.name.StartsWith("Hurt_"));
        Assert.InRange(UIController.Instance.BossHpIndicatorImage.fillAmount, 0.66f, 0.67f);
        Engine.RunSeconds(0.45f);
        _boss.ApplyDamageWithDelay(1, 0);
        Assert.True(RunUntil(() => _boss.Vulnarable));
        // The second hit lands 0.45 s later and the third, in the next window, kills.
        _boss.ApplyDamageWithDelay(1, 0);
        Assert.Equal("death", Track0);
        // On death the player is made immortal, the boss sinks about 3 units in the first second
        // and the platforms slow to about 1.5. When the final titles show, the platforms have
        // stopped, the boss is near y -25 and the HP bar is hidden.
        Assert.True(GALRORENCheater.immortality);
        float y = _boss.transform.position.y;
        Engine.RunSeconds(1);
        Assert.InRange(y - _boss.transform.position.y, 2.9f, 3.1f);
        Assert.InRange(_boss.Platforms.FlySpeed, 1.4f, 1.6f);
        Assert.True(RunUntil(() => UIController.Instance.FinalTitles.activeSelf, 15));
        Assert.Equal(0f, _boss.Platforms.FlySpeed);
        Assert.InRange(_boss.transform.position.y, -25.1f, -25);
        Assert.False(UIController.Instance.BossHpHolder.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void PlatformsWrapRound()
    {
        Arena();
        Transform platform = _boss.Platforms.PlatformTransforms[0];
        // A platform just inside x -30 crosses it within one frame and comes back just inside +30,
        // a wrap over 60 units.
        platform.position = new Vector3(-29.99f, 0, 0);
        Engine.RunFrame();
        Assert.InRange(platform.position.x, 29.97f, 29.98f);
    }

    [Fact]
    public void RespawnMidFight()
    {
        Arena();
        _boss.Activate();
        HitInNextWindow(3);
        Assert.True(RunUntil(() => Track0 == "aggro"));
        // After three hits and with the next attack under way, a respawn puts the player 3.2 right
        // of and 2.6 above platform index 1 at z -1, cancels the attack back to idle, and keeps
        // the phase speed of 3.
        Player.ApplyDamage(1);
        Transform highest = _boss.Platforms.PlatformTransforms[1];
        Assert.True(RunUntil(() => Vector2.Distance(Player.Transform.position, highest.position + new Vector3(3.2f, 2.6f)) < 0.1f, 2));
        Assert.Equal(-1f, Player.Transform.position.z);
        Assert.Equal("idle", Track0);
        Assert.False(_boss.IsAttacking);
        Assert.Equal(3f, _boss.Platforms.FlySpeed);
        NoExceptions();
    }
}
