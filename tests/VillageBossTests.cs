/*
 * Plays the village boss fight of level 1-10 through simulated input and time. Tests check the
 * boss's animation tracks, its vulnerable windows, hit points, the HUD bar and the corn
 * projectiles it spawns. Every test begins with EnterArena, which lays out the arena, makes the
 * player immortal, walks them in and releases input. StrikeInTheWindow and ToShower build on it to
 * reach later phases, and Track gives the animation playing on a Spine track so tests can wait for
 * phase changes. The boss starts with 4 hit points, and the bar shows hit points over four.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// The village boss fight in level 1-10 with the arena laid out (BossScenery): the player walks in
/// at x 15, the boss drives in to x 40 and shoots at the player.
/// </summary>
public class VillageBossTests : GameTest
{
    private Village_Boss_NPC _boss;

    private static FSMCharacterControl Player
    {
        get { return FSMCharacterControl.Instance; }
    }

    private string Track(int track)
    {
        // Returns null when nothing plays on the track; track 1 carries the main phases, 2 the
        // damage reaction and 3 the ram.
        Spine.TrackEntry entry = _boss.AnimationSystem.AnimationState.GetCurrent(track);
        return entry == null ? null : entry.animation.name;
    }

    /// <summary>The level with the arena; the player walks through the open door into it.</summary>
    private void EnterArena()
    {
        Scenes.StartLevel(1, 10);
        _boss = BossScenery.VillageArena();
        // Immortality keeps long stretches of the fight from ending in the player's death; tests
        // that need damage turn it off.
        GALRORENCheater.immortality = true;
        Player.Transform.position = new Vector3(13, Scenes.StandHeight, 0);
        Input.SetAxis("Horizontal", 1);
        // Fails unless the player walks past x 15.5 within 3 seconds.
        Assert.True(RunUntil(() => Player.Transform.position.x > 15.5f, 3));
        Input.ReleaseAll();
        Engine.RunFrame();
    }

    private void Shoot()
    {
        Input.SetButton("Shoot", true);
        Engine.RunFrame();
        Input.SetButton("Shoot", false);
        Engine.RunSeconds(0.5f);
    }

    /// <summary>Waits for the window the fight opens (the rocket fires from the arena's left end),
    /// then shoots once from 7 units to the boss's right, turned towards it.</summary>
    private void StrikeInTheWindow()
    {
        // 60 s covers the volleys, reload, ride and rocket that come before a window.
        Assert.True(RunUntil(() => _boss.Vulnarable, 60));
        Player.Transform.position = new Vector3(_boss.transform.position.x + 7, Scenes.StandHeight, 0);
        Input.SetAxis("Horizontal", -1);
        Engine.Step(3);
        Input.ReleaseAll();
        // Hit points are read before the shot, so the wait passes on any drop within 1 s.
        int hitPoints = _boss.HitPoints;
        Shoot();
        Assert.True(RunUntil(() => _boss.HitPoints < hitPoints, 1));
    }

    /// <summary>The fight on to its first window (three volleys, the reload, a ride, the rocket),
    /// struck twice: the bar at half, the shower falling. Returns when the window opened.</summary>
    private float ToShower()
    {
        EnterArena();
        Assert.True(RunUntil(() => _boss.Vulnarable, 60));
        // The time is taken when the window opens, before the strikes, so RideRocketShower can
        // time the shower from that moment.
        float opened = Time.time;
        StrikeInTheWindow();
        StrikeInTheWindow();
        // Two strikes in one window take the boss from 4 to 2; because Shoot waits 0.5 s, the
        // second hit comes after the 0.3 s guard that HitsCountOnlyWhileVulnerableAndNotWithin0_3s
        // checks.
        Assert.Equal(2, _boss.HitPoints);
        Assert.True(_boss.CornRainObject.activeSelf);
        return opened;
    }

    [Fact]
    public void ActivationAndDriveIn()
    {
        EnterArena();
        // The bar shows full at once, but the boss only activates within the next 0.5 s.
        Assert.True(UIController.Instance.BossHpHolder.activeSelf);
        Assert.Equal(1f, UIController.Instance.BossHpIndicatorImage.fillAmount);
        Assert.False(_boss.IsActive);
        Engine.RunSeconds(0.5f);
        Assert.True(_boss.IsActive);
        Assert.Equal("02a - Intro_Drive_In", Track(1));
        // Beans set here are saved at some point during the intro, since loading after they are
        // zeroed gives back 3.
        Player.Beans = 3;

        Assert.True(RunUntil(() => Track(1) == "02b - Intro_Shooter_Reveal", 5));
        // The reveal starts once the boss is within 0.3 of its target point, with the entry door
        // shut behind the player and its collider on.
        Assert.InRange(Vector2.Distance(_boss.transform.position, _boss.PositionToReachTransform.position), 0, 0.3f);
        Assert.False(_boss.DoorToClose.IsOpened);
        Assert.True(_boss.DoorToClose.DoorCollider.enabled);
        Assert.Equal("Close", _boss.DoorToClose.Animator.CurrentState);
        float revealed = Time.time;
        Assert.True(RunUntil(() => Track(1) == "03 - Shooting", 3));
        // The reveal lasts 1.3 to 1.4 s before shooting begins, and the watch constraint is active
        // from then on.
        Assert.InRange(Time.time - revealed, 1.3f, 1.4f);
        Assert.True(_boss.WatchConstraint.IsActive);

        Player.Beans = 0;
        SaveLoadMenu.Instance.LoadGame(false);
        Assert.Equal(3, Player.Beans);
        NoExceptions();
    }

    [Fact]
    public void Volleys()
    {
        EnterArena();
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<CornShellFollow>() != null));
        Vector3 player = Player.Transform.position;
        // The locked target lies 50 units past the player on the line from the first gunpoint
        // through the player.
        Vector3 target = player + (player - _boss.GunpointTransforms[0].position).normalized * 50;
        Assert.InRange(Vector3.Distance(target, _boss.TargetLockedPosition), 0, 0.01f);
        // While locked, the watch constraint stops rotating and the target bone sits on the
        // player.
        Assert.False(_boss.WatchConstraint.CanRotate);
        Assert.InRange(Vector3.Distance(player, _boss.TargetBone.position), 0, 0.01f);
        var shell = UnityEngine.Object.FindObjectOfType<CornShellFollow>();
        Assert.Equal(_boss.TargetLockedPosition, shell.TargetVector);
        Assert.Contains(_boss.GunpointTransforms, g => Vector2.Distance(g.position, shell.transform.position) < 1);

        var shells = new HashSet<CornShellFollow>();
        Vector3 last = shell.transform.position;
        float fired = Time.time;
        // follow always returns false, so it only gathers every shell seen and the first shell's
        // last position while RunUntil waits on the condition after ||.
        Func<bool> follow = () =>
        {
            shells.UnionWith(UnityEngine.Object.FindObjectsOfType<CornShellFollow>());
            if (shell != null) last = shell.transform.position;
            return false;
        };
        Assert.True(RunUntil(() => follow() || _boss.ShootCount == 1, 2));
        Assert.Equal("01-Idle", Track(1));
        // Three shells have been fired by the time ShootCount reaches 1, and nine by the time it
        // reaches 0.
        Assert.Equal(3, shells.Count);
        Assert.True(RunUntil(() => follow() || shell == null, 3));
        // The first shell is gone within 3 s of firing, with its last seen position within 40/60
        // units of the locked point.
        Assert.InRange(Vector2.Distance(last, _boss.TargetLockedPosition), 0, 40 / 60f);
        Assert.True(Time.time - fired < 3);
        Assert.True(RunUntil(() => follow() || _boss.ShootCount == 0, 5));
        Assert.Equal(9, shells.Count);
        // After the last volley the constraint rotates again and the boss prepares its ride.
        Assert.True(_boss.WatchConstraint.CanRotate);
        Assert.Equal("05 - Leroy_Jenkins_prepare", Track(1));
        NoExceptions();
    }

    [Fact]
    public void RideRocketShower()
    {
        float started = ToShower();
        Assert.True(_boss.Vulnarable);
        // While the window is open Damage is 0, which ContactDamageSwitching uses to tell open
        // from closed.
        Assert.Equal(0, _boss.Damage);
        Assert.True(_boss.RocketLaunched);
        Assert.Equal(SkeletonUtilityBone.Mode.Override, _boss.RocketBones[0].mode);
        Assert.True(_boss.TailParticleGameObject.activeSelf);
        Assert.Equal("01-Idle", Track(1));

        var corn = new HashSet<DamageObjectHolder>();
        float greenMin = 1;
        RunUntil(() =>
        {
            foreach (var piece in UnityEngine.Object.FindObjectsOfType<DamageObjectHolder>())
            {
                // Shells also carry DamageObjectHolder, so pieces with CornShellFollow are left
                // out; each new corn piece must be between x 16 and 44.
                if (piece.GetComponent<CornShellFollow>() == null && corn.Add(piece))
                {
                    Assert.InRange(piece.transform.position.x, 16, 44);
                }
            }
            // Keeps the lowest green value of the boss material, which must drop below 0.5 during
            // the window.
            greenMin = Mathf.Min(greenMin, _boss.BossMaterials[0].GetColor("_Color").g);
            return !_boss.CornRainObject.activeSelf;
        }, 5);
        // The shower ends about 3 s after the window opened and drops 10 to 30 pieces.
        Assert.InRange(Time.time - started, 2.9f, 3.1f);
        Assert.InRange(corn.Count, 10, 30);
        Assert.True(greenMin < 0.5f);

        Assert.True(RunUntil(() => Track(1) == "05 - Leroy_Jenkins_prepare", 2.1f));
        // After the window the boss rides again: RidesCount is 1, contact damage is back to 1, and
        // it drives over 20 units before reloading.
        Assert.Equal(1, _boss.RidesCount);
        Assert.False(_boss.Vulnarable);
        Assert.Equal(1, _boss.Damage);
        float from = _boss.transform.position.x;
        Assert.True(RunUntil(() => Track(1) == "04 - Reload", 6));
        Assert.True(_boss.transform.position.x > from + 20);
        Assert.True(RunUntil(() => Track(1) == "03 - Shooting", 2));
        // No log line may contain FSM ERROR over the whole cycle.
        Assert.DoesNotContain(Engine.LogLines, l => l.Contains("FSM ERROR"));
        NoExceptions();
    }

    [Fact]
    public void CloseRangeRam()
    {
        EnterArena();
        Assert.True(RunUntil(() => Track(1) == "03 - Shooting"));
        // A player above the boss at y 4.5 starts no ram, while one on the floor at x 36.5 starts
        // it in the same frame.
        Player.Transform.position = new Vector3(39, 4.5f, 0);
        Engine.RunFrame();
        Assert.Null(Track(3));
        Player.Transform.position = new Vector3(36.5f, Scenes.StandHeight, 0);
        Engine.RunFrame();
        Spine.TrackEntry ram = _boss.AnimationSystem.AnimationState.GetCurrent(3);
        Assert.Equal("12 - New Raid", ram.animation.name);
        Assert.True(_boss.CurrentlyOnRade);
        // The ram entry is still playing after 0.9 s and is replaced within 0.2 s more.
        Engine.RunSeconds(0.9f);
        Assert.Same(ram, _boss.AnimationSystem.AnimationState.GetCurrent(3));
        Assert.True(RunUntil(() => _boss.AnimationSystem.AnimationState.GetCurrent(3) != ram, 0.2f));
        NoExceptions();
    }

    [Fact]
    public void AWindowInEveryThirdOfTheBarLeadsToTheWin()
    {
        EnterArena();
        // Each pass strikes once and waits for the window to close, so the bar reads 3/4, 2/4 and
        // 1/4, and the fourth strike kills.
        for (int hitPoints = 3; hitPoints > 0; hitPoints--)
        {
            StrikeInTheWindow();
            Assert.Equal(hitPoints, _boss.HitPoints);
            Assert.Equal("09 - Damage", Track(2));
            Assert.Equal(hitPoints / 4f, UIController.Instance.BossHpIndicatorImage.fillAmount);
            Assert.True(RunUntil(() => !_boss.Vulnarable, 10));
        }
        StrikeInTheWindow();
        Assert.Equal("10 - Death", Track(1));
        Assert.False(_boss.Vulnarable);

        Rigidbody2D wheel = _boss.PartsToMove[0];
        // Within 1 s of death the first movable part becomes a simulated dynamic body on the
        // IKColliders layer, and the first death collider is enabled.
        Assert.True(RunUntil(() => wheel.bodyType == RigidbodyType2D.Dynamic, 1));
        Assert.True(wheel.simulated);
        Assert.True(_boss.CollidersToEnalbeForDeath[0].enabled);
        Assert.Equal(LayerMask.NameToLayer("IKColliders"), wheel.gameObject.layer);
        float died = Time.time;
        Assert.True(RunUntil(() => _boss.BossMaterials[0].GetColor("_Color").a < 1, 3));
        // Fading, seen as material alpha below 1, starts about 2 s after death, and the win screen
        // follows within 2 s more.
        Assert.InRange(Time.time - died, 1.9f, 2.1f);
        Assert.True(RunUntil(() => UIController.Instance._winScreen.activeSelf, 2));
        NoExceptions();
    }

    [Fact]
    public void HitsCountOnlyWhileVulnerableAndNotWithin0_3s()
    {
        EnterArena();
        // With no delay the damage is applied at once, and outside a window it is ignored.
        _boss.ApplyDamageWithDelay(1, 0);
        Assert.Equal(4, _boss.HitPoints);
        _boss.MakeVulnerable();
        Engine.RunSeconds(0.5f);
        // Two hits at the same moment count once, and a third 0.35 s later counts, so hits closer
        // than 0.3 s are dropped.
        _boss.ApplyDamageWithDelay(1, 0);
        _boss.ApplyDamageWithDelay(1, 0);
        Assert.Equal(3, _boss.HitPoints);
        Engine.RunSeconds(0.35f);
        _boss.ApplyDamageWithDelay(1, 0);
        Assert.Equal(2, _boss.HitPoints);
    }

    [Fact]
    public void ContactDamageSwitching()
    {
        EnterArena();
        GALRORENCheater.immortality = false;
        // In the window (Damage 0) standing inside the boss does no harm.
        Assert.True(RunUntil(() => _boss.Damage == 0, 5));
        Player.Transform.position = _boss.transform.position;
        Engine.Step(3);
        Assert.NotEqual(StateID.CharacterDmgd, Player.Fsm.CurrentStateID);
        Player.Transform.position = new Vector3(25, Scenes.StandHeight, 0);
        // Once Damage is back to 1, the same overlap puts the player into the damaged state.
        Assert.True(RunUntil(() => _boss.Damage == 1, 2));
        Player.Transform.position = _boss.transform.position;
        Engine.Step(3);
        Assert.Equal(StateID.CharacterDmgd, Player.Fsm.CurrentStateID);
        NoExceptions();
    }

    [Fact]
    public void RespawnMidFight()
    {
        ToShower();
        Engine.RunSeconds(0.5f);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<DamageObjectHolder>());
        GALRORENCheater.immortality = false;
        // Hurting the player with immortality off causes a respawn mid-shower: the shower stops,
        // pieces to be destroyed on load are gone, and the boss goes back to shooting.
        Player.ApplyDamage(1);
        Assert.True(RunUntil(() => !_boss.CornRainObject.activeSelf, 2));
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<DamageObjectHolder>(), d => d.DestructionNeededOnLvlLoad);
        Assert.Equal("03 - Shooting", Track(1));
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<CornShellFollow>() != null, 1));
        NoExceptions();
    }
}
