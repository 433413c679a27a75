/*
 * Runs xUnit tests against the arena that DarkWoodBossScenery lays, and xUnit builds a new test
 * object, and so a new level and arena, for each test. Each test moves the game forward with
 * RunFrame, RunSeconds or RunUntil, puts the player in place and presses input. It then checks the
 * boss's phase, the clips it plays, its hit points, the webs, the darkness, the spiders and what
 * happens on reload. Every test ends by checking that no exception was raised.
 */
using System.Linq;
using Assets.Scripts.Audio;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.DarkWoodBossFight;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using UnityEngine;
using Xunit;
using static DarkWoodBossScenery;

public class DarkWoodBossTests : GameTest
{
    private readonly DarkWoodBossFightZone _zone;
    private readonly DarkWoodBoss _boss;
    private readonly FSMCharacterControl _player;

    public DarkWoodBossTests()
    {
        // The level has to start before Lay, because Lay and the player lookup use singletons that
        // the level sets up.
        Scenes.StartLevel(4, 10);
        _zone = Lay();
        _boss = _zone.Boss;
        _player = FSMCharacterControl.Instance;
    }

    [Fact]
    public void ApproachAndIntro()
    {
        Camera camera = Camera.main;
        // x 23.5 lies outside the trigger, which spans 25.5 to 26.5, so this checks the camera
        // size while the player is near the zone.
        Place(ZoneX - 2.5f);
        Engine.RunFrame();
        Assert.Equal(6f, camera.orthographicSize, 3);

        // Two frames after entering are enough for the camera, sound, walls, music and HP bar
        // checks below.
        Place(ZoneX);
        Engine.RunFrame();
        Engine.RunFrame();
        Assert.Same(_zone.Animator.transform, camera.transform.parent);
        Assert.Equal("In", _zone.GetComponent<AudioSource>().clip.name);
        Assert.Equal("BossIntro", _zone.Animator.CurrentState);
        Assert.True(_zone.GameObjectsToActivate[0].activeSelf);
        var music = AudioManager.Instance.GetComponent<MusicObject>().MusicSource;
        Assert.Equal("DarkWoodBoss", music.clip.name);
        Assert.True(music.isPlaying);
        Assert.True(UIController.Instance.BossHpHolder.activeSelf);
        Assert.Equal(2f, CameraFollowSquare.Instance.startDuration);

        // After 1.1 s the last platform, at x 42, has reached its FlyTo point.
        Engine.RunSeconds(1.1f);
        Assert.Equal(new Vector3(PlatformX(4), 0.25f, 0), _zone.PlatformToPositions[4].transform.position);
        Assert.Equal(StateID.Idle, Phase(_boss));
        // Standing on platform 1 for 1.4 s moves the boss into phase 1 and makes x 33 the player's
        // start position.
        Place(PlatformX(1));
        Engine.RunSeconds(1.4f);
        Assert.Equal(StateID.FightState1, Phase(_boss));
        Assert.Null(_boss.transform.parent);
        Assert.Equal(new Vector3(PlatformX(1), Scenes.StandHeight, 0), _player.StartPosition);
        // Loading with or without arena entry returns the player from x 0 to platform 1's x 33.
        foreach (bool arenaEntry in new[] { false, true })
        {
            Place(0);
            SaveLoadMenu.Instance.LoadGame(arenaEntry);
            Assert.Equal(PlatformX(1), _player.Transform.position.x);
        }
        NoExceptions();
    }

    [Fact]
    public void PlatformTracking()
    {
        // Platform 2 is attacked with the 1-based clip "attack_3".
        Fight(2);
        Assert.Equal(2, _boss.PlayerCurrentlyOn);
        Assert.Equal("attack_3", _boss.AnimationSystem.AnimationName);
        Place(PlatformX(3));
        // 0.6 s on platform 3 is not enough for the next claw to hurt, so the player keeps all 3
        // lives.
        Engine.RunSeconds(0.6f);
        Assert.Equal(3, _boss.PlayerCurrentlyOn);
        Assert.Equal(3, _player.Lives);

        // The claw hits at 0.5 s into "attack_4", so 0.55 s after it starts the player has lost
        // one life.
        Assert.True(RunUntil(() => _boss.AnimationSystem.AnimationName == "attack_4", 3));
        Engine.RunSeconds(0.55f);
        Assert.Equal(2, _player.Lives);
        NoExceptions();
    }

    [Fact]
    public void Phase1()
    {
        var played = Record(_boss.AnimationSystem);
        Fight(-1);
        // The platform animators stay still at first and start swaying within 1 s.
        Assert.Equal(0f, _boss.PlatformAnimators[0].speed);
        Engine.RunSeconds(1f);
        Assert.Equal(1f, _boss.PlatformAnimators[0].speed);
        Engine.RunSeconds(1.3f);
        Assert.Equal("idle", _boss.AnimationSystem.AnimationName);
        Engine.RunSeconds(6f);
        // One phase 1 cycle is two plain claws and then the vulnerable claw, with idle between
        // each.
        Assert.Equal(new[] { "idle", "attack_1", "idle", "attack_1", "idle", "attack_vulnarable_1", "idle" }, played);
        NoExceptions();
    }

    [Fact]
    public void VulnerableWindowAndDamage()
    {
        Fight(-1);
        // A hit outside the vulnerable window is ignored, so hit points stay at 300.
        _boss.ApplyDamageWithDelay(120, 0);
        Assert.Equal(300, _boss.HitPoints);
        Assert.True(RunUntil(() => _boss.Vulnarable, 10));
        Engine.RunFrame();
        Spine.Slot jaw = _boss.AnimationSystem.skeleton.FindSlot("jaw_L_BIG");
        // While vulnerable the jaw slot is tinted: red stays full and green drops below 1.
        Assert.True(jaw.G < 1 && jaw.R == 1);
        Assert.True(SoundLoopAdditionalEvent.LoopSource(_boss.gameObject, "Ready").isPlaying);

        // Two hits of 120 leave 180 and not 60, so only one of them lands; 180 / 300 gives the 0.6
        // fill.
        _boss.ApplyDamageWithDelay(120, 0);
        _boss.ApplyDamageWithDelay(120, 0);
        Assert.Equal(180, _boss.HitPoints);
        Assert.Equal(StateID.FightState2, Phase(_boss));
        Assert.Equal(0.6f, UIController.Instance.BossHpIndicatorImage.fillAmount, 3);
        NoExceptions();
    }

    [Fact]
    public void Phases2And3()
    {
        Fight(-1);
        Assert.True(RunUntil(() => _boss.Vulnarable, 10));
        // Recording starts only now, so no phase 1 clip appears in the list.
        var played = Record(_boss.AnimationSystem);
        _boss.ApplyDamageWithDelay(120, 0);
        Assert.True(RunUntil(() => _boss.Spiders[1].activeSelf, 15));
        // Spider 0 stays hidden and spiders 1 to 4 are shown.
        Assert.Equal(new[] { false, true, true, true, true }, _boss.Spiders.Select(s => s.activeSelf));
        Engine.RunSeconds(11f);
        // The interrupt handler cancels the first claw after a phase change at once, so the cycle is read from the web on.
        int spit = played.IndexOf("spit_1");
        Assert.Equal(new[] { "spit_1", "idle", "attack_1", "idle", "idle_blue", "idle", "attack_vulnarable_1", "idle",
            "attack_1", "idle", "attack_1", "idle" }, played.Skip(spit).Take(12));
        NoExceptions();
    }

    [Fact]
    public void WebTrap()
    {
        Fight(-1);
        Assert.True(RunUntil(() => _boss.Vulnarable, 10));
        _boss.ApplyDamageWithDelay(120, 0);
        // Once the web catches the player it is parented to the player, so it moves with them.
        Assert.True(RunUntil(() => _player.Fsm.CurrentStateID == StateID.CharacterSpit, 10));
        GameObject web = _player.Spit;
        Assert.Same(_player.Transform, web.transform.parent);
        Spine.TrackEntry idle = _player.AnimationSystem.AnimationState.GetCurrent(0);
        // Pushing right for 0.5 s neither moves the caught player off x 26 nor starts a new
        // animation track entry.
        Input.SetAxis("Horizontal", 1);
        Engine.RunSeconds(0.5f);
        Input.SetAxis("Horizontal", 0);
        Assert.Equal(ZoneX, _player.Transform.position.x, 3);
        Assert.Same(idle, _player.AnimationSystem.AnimationState.GetCurrent(0));
        // Three sword presses, each held for one frame and followed by 0.5 s, which is longer than
        // the 0.3 s "hit" clip.
        for (int hit = 0; hit < 3; hit++)
        {
            Input.SetButton("Sword", true);
            Engine.RunFrame();
            Input.SetButton("Sword", false);
            Engine.RunSeconds(0.5f);
        }
        Assert.Equal("disappear", web.GetComponent<spit_on_platform>().AnimationSystem.AnimationName);
        Assert.Equal(StateID.CharacterIdle, _player.Fsm.CurrentStateID);
        Engine.RunSeconds(0.5f);
        // Unity's == reports a destroyed object as null, so the web is gone after its 0.5 s
        // "disappear" clip.
        Assert.True(web == null);

        Assert.True(RunUntil(() => _player.Fsm.CurrentStateID == StateID.CharacterSpit, 20));
        web = _player.Spit;
        // Taking damage while caught costs a life (3 to 2), frees the player and makes the web
        // disappear.
        _player.ApplyDamage(1);
        Engine.RunFrame();
        Assert.Equal(2, _player.Lives);
        Assert.Equal(StateID.CharacterIdle, _player.Fsm.CurrentStateID);
        Assert.Equal("disappear", web.GetComponent<spit_on_platform>().AnimationSystem.AnimationName);
        NoExceptions();
    }

    [Fact]
    public void AWebThatHasNotCaughtThePlayerStaysWhenThePlayerIsHurt()
    {
        // This web is spawned directly at platform 2 (x 36), without starting the fight.
        GameObject web = Object.Instantiate(_boss.SpitPrefab, new Vector3(PlatformX(2), 0.5f, 0), Quaternion.identity);
        Engine.RunFrame();
        _player.ApplyDamage(1);
        Engine.RunFrame();
        Assert.Equal(StateID.CharacterDmgd, _player.Fsm.CurrentStateID);
        Assert.NotEqual("disappear", web.GetComponent<spit_on_platform>().AnimationSystem.AnimationName);

        // After 2 s the damage state is over, so walking onto the web catches the player and holds
        // them for at least 0.5 s.
        Engine.RunSeconds(2);
        Place(PlatformX(2));
        Assert.True(RunUntil(() => _player.Fsm.CurrentStateID == StateID.CharacterSpit, 1));
        Engine.RunSeconds(0.5f);
        Assert.Equal(StateID.CharacterSpit, _player.Fsm.CurrentStateID);
        NoExceptions();
    }

    [Fact]
    public void Darkness()
    {
        Fight(-1);
        Assert.True(RunUntil(() => _boss.Vulnarable, 10));
        // 210 damage leaves 90 of 300 and puts the boss straight into phase 3.
        _boss.ApplyDamageWithDelay(210, 0);
        Assert.Equal(StateID.FightState3, Phase(_boss));
        Assert.True(_boss.DarknessGameObject.activeSelf);
        Assert.True(_boss.LightsOnlyGameObject.GetComponent<MeshRenderer>().enabled);
        Assert.All(_boss.Spiders, s => Assert.True(s.GetComponent<DarkWoodLittleSpiderOnBoss>().DarkLook.activeSelf));
        Engine.RunSeconds(0.25f);
        // The darkness fades in: part way after 0.25 s and fully opaque by 0.6 s.
        Assert.InRange(_boss.DarknessMaterial.GetFloat("_Alpha"), 0.3f, 0.7f);
        Engine.RunSeconds(0.35f);
        Assert.Equal(1f, _boss.DarknessMaterial.GetFloat("_Alpha"));
        Assert.Equal("black", _boss.AnimationSystem.skeleton.Skin.Name);
        // The lights skeleton plays the same clip as the boss at each of these steps.
        foreach (string step in new[] { "spit_1", "attack_1", "idle_blue", "attack_vulnarable_1" })
        {
            Assert.True(RunUntil(() => _boss.AnimationSystem.AnimationName == step, 5));
            Assert.Equal(step, _boss.LightsAnimationSystem.AnimationName);
        }
        NoExceptions();
    }

    [Fact]
    public void Death()
    {
        Fight(-1);
        Assert.True(RunUntil(() => _boss.Vulnarable, 10));
        _boss.ApplyDamageWithDelay(300, 0);
        // The 1.5 s death clip explains the timing below: no win screen at 1.4 s, a win screen by
        // 1.6 s.
        Assert.Equal("death", _boss.AnimationSystem.AnimationName);
        Engine.RunSeconds(1.4f);
        Assert.False(UIController.Instance._winScreen.activeSelf);
        Engine.RunSeconds(0.2f);
        Assert.True(UIController.Instance._winScreen.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void RespawnMidFight()
    {
        Fight(-1);
        Assert.True(RunUntil(() => _boss.Vulnarable, 10));
        _boss.ApplyDamageWithDelay(120, 0);
        Assert.True(RunUntil(() => _boss.Spiders[1].activeSelf, 15));
        Assert.True(_boss.IsAttacking);
        Place(PlatformX(4));
        // Reloading mid-attack puts the player back at the zone, calms the boss and hides the
        // spiders, but keeps phase 2 and 180 hit points.
        SaveLoadMenu.Instance.LoadGame(false);
        Assert.Equal(ZoneX, _player.Transform.position.x);
        Assert.Equal("idle", _boss.AnimationSystem.AnimationName);
        Assert.False(_boss.IsAttacking);
        Assert.All(_boss.Spiders, s => Assert.False(s.activeSelf));
        Assert.Equal(StateID.FightState2, Phase(_boss));
        Assert.Equal(180, _boss.HitPoints);
        NoExceptions();
    }

    [Fact]
    public void LittleSpiderDiesToTheSwordAndHurtsOnTouch()
    {
        // Spiders are switched on by hand, without the fight, so only their own behaviour is
        // tested.
        _boss.Spiders[1].SetActive(true);
        _boss.Spiders[2].SetActive(true);
        // The player stands at x 32.2 and swings at spider 1, which stands at 33.5.
        Place(PlatformX(1) - 0.8f);
        Input.SetButton("Sword", true);
        Engine.RunSeconds(0.3f);
        Input.SetButton("Sword", false);
        Assert.False(_boss.Spiders[1].activeSelf);
        Assert.Equal(3, _player.Lives);
        // At x 36 the player overlaps spider 2's trigger at 36.5 and loses a life within 0.1 s.
        Place(PlatformX(2));
        Engine.RunSeconds(0.1f);
        Assert.Equal(2, _player.Lives);
        NoExceptions();
    }
}
