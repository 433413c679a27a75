/*
 * Checks lives, death, respawn, beans, souls, checkpoints, dark zones, levers and coin removal
 * with the FSM player. It uses LevelScenery's helpers through the static import: StartLevel
 * reaches the level from the main menu at a chosen difficulty with any scenery, RunTo holds the
 * horizontal axis until a point is passed, and Die applies one hit and waits out the death clip.
 * Several tests first run past 8.5 to reach the checkpoint at x 8, which later respawns and saves
 * rely on.
 */
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using UnityEngine;
using Xunit;
using static LevelScenery;

/// <summary>Issue 8: lives, death and respawn, beans, souls, checkpoints, dark zones, levers.</summary>
public class LivesTests : GameTest
{
    private static bool[] Hearts()
    {
        // Child i of the HitPoints row counts as heart i filled when its first child is active;
        // after one lost life the tests expect true, true, false.
        var hearts = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            hearts[i] = Ui.HitPoints.transform.GetChild(i).GetChild(0).gameObject.activeSelf;
        }
        return hearts;
    }

    [Fact]
    public void DamageAndLives()
    {
        StartLevel(1, 1);
        // With the cheat flag set, a hit leaves the FSM idle; the flag is static, so it is cleared
        // at once to keep it away from the later hits and from other tests.
        GALRORENCheater.immortality = true;
        Player.ApplyDamage(1);
        Assert.Equal(StateID.CharacterIdle, Player.Fsm.CurrentStateID);
        GALRORENCheater.immortality = false;

        // Two hits in a row take the count from 3 to 2, not to 1, leaving the damaged state, the
        // "23_death" clip and the third heart out.
        Player.ApplyDamage(1);
        Player.ApplyDamage(1);
        Frames(1);

        Assert.Equal(StateID.CharacterDmgd, Player.Fsm.CurrentStateID);
        Assert.Equal(2, Player.Lives);
        Assert.Equal("23_death", Clip());
        Assert.Equal(new[] { true, true, false }, Hearts());
        NoExceptions();
    }

    [Fact]
    public void DeathByDifficulty()
    {
        StartLevel(1, 1);
        RunTo(8.5f);
        // Lives count down 2, then 1; each death returns the player to the checkpoint at x 8
        // without a death screen. Running back to 3 first means each respawn is a real move back
        // to x 8.
        for (int lives = 2; lives > 0; lives--)
        {
            RunTo(3);
            Die();
            Assert.Equal(lives, Player.Lives);
            Assert.Equal(8, Player.Transform.position.x);
            Assert.False(Ui._deathScreen.activeSelf);
        }
        // The third death, with no lives left, opens the death screen and stays in the damaged
        // state.
        Die();

        Assert.True(Ui._deathScreen.activeSelf);
        Assert.Equal(StateID.CharacterDmgd, Player.Fsm.CurrentStateID);
        NoExceptions();
    }

    [Theory]
    [InlineData(0, 3, false)]
    [InlineData(2, 2, true)]
    public void OneDeathRefillsOnEasyAndEndsOnHard(int difficulty, int lives, bool lost)
    {
        StartLevel(1, 1, difficulty);
        Die();

        Assert.Equal(lives, Player.Lives);
        Assert.Equal(lost, Ui._deathScreen.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void Respawn()
    {
        StartLevel(1, 1);
        RunTo(8.5f);
        RunTo(3);
        Die();

        // Respawn lands exactly at (8, StandHeight), idle, and running on to 10 still works.
        Assert.Equal(new Vector3(8, Scenes.StandHeight, 0), Player.Transform.position);
        Assert.Equal(StateID.CharacterIdle, Player.Fsm.CurrentStateID);
        Assert.Equal("01_idle", Clip());
        RunTo(10);
        Assert.True(Player.Transform.position.x >= 10);
        NoExceptions();
    }

    [Fact]
    public void Beans()
    {
        GameObject first = null;
        StartLevel(1, 1, 1, () =>
        {
            // Beans lie at 2, 6 and 10, and first keeps the one the run picks up first.
            first = Zone("Bean", 2, 0.9f, 0.5f, 0.5f);
            Zone("Bean", 6, 0.9f, 0.5f, 0.5f);
            Zone("Bean", 10, 0.9f, 0.5f, 0.5f);
        });
        RunTo(3);
        Assert.Equal(1, Player.Beans);
        Assert.True(first == null);
        // A hit takes the one bean away.
        Player.ApplyDamage(1);
        Assert.Equal(0, Player.Beans);
        Engine.RunSeconds(1.5f);

        // Running to 10.5 picks up the beans at 6 and 10. The stored BeanValue of 1 matches the
        // one bean held when the run passed the checkpoint at 8.
        RunTo(10.5f);
        Assert.Equal(2, Player.Beans);
        Assert.Equal(1, PlayerPrefs.GetInt("BeanValue"));
        // A hit now costs one of the two beans.
        Player.ApplyDamage(1);
        Assert.Equal(1, Player.Beans);
        NoExceptions();
    }

    [Fact]
    public void Souls()
    {
        StartLevel(1, 1, 1, () =>
        {
            Golem(40, NPCtype.Tiny, 3);
            Golem(50, NPCtype.Large, 5);
            Build.With<CoinBox>("CoinBox").CoinsCount = 4;
            Build.With<CoinSoul>("BoxedSoul").Boxed = true;
            // One soul with two trigger boxes: both enter in the same step.
            GameObject twice = Zone("Soul", 6, 0.9f, 0.6f, 0.6f);
            twice.AddComponent<CoinSoul>();
            var second = twice.AddComponent<BoxCollider2D>();
            second.isTrigger = true;
            second.size = twice.GetComponent<BoxCollider2D>().size;
        });
        // The total of 14 is shown at load, before any pickup.
        Assert.Equal("0/14", Ui.SoulsText.text);

        // The axis stays held, one frame at a time, until the first soul counts.
        Input.SetAxis("Horizontal", 1);
        while (Ui.SoulsCollected == 0)
        {
            Frames(1);
        }
        Assert.Equal("1/14", Ui.SoulsText.text);
        // A pickup plays one of the Soul_1 to Soul_7 clips on the player's AudioSource.
        Assert.Matches("^Soul_[1-7]$", Player.GetComponent<AudioSource>().clip.name);
        RunTo(7);

        // After x 7 the count is 2, and no object tagged "Soul" remains in the scene.
        Assert.Equal("2/14", Ui.SoulsText.text);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Soul"));
        NoExceptions();
    }

    [Fact]
    public void Checkpoint()
    {
        GameObject arrow = null;
        // Level 5-1 gets an arrow checkpoint at x 6, ahead of the level's own object named
        // "Checkpoint".
        StartLevel(5, 1, 1, () =>
        {
            arrow = Scenes.Checkpoint(new Vector3(6, Scenes.StandHeight, 0));
            arrow.AddComponent<Animator>();
            arrow.AddComponent<ParticlesAnable>().Particles = Build.With<ParticleSystem>("Sparks");
        });
        GameObject plain = GameObject.Find("Checkpoint");
        // Passing 6.2 moves StartPosition to the arrow, plays its CheckpointArrowReached state and
        // sparks, and leaves its collider on.
        RunTo(6.2f);
        var sparks = arrow.GetComponent<ParticlesAnable>().Particles;
        Assert.Equal(new Vector3(6, Scenes.StandHeight, 0), Player.StartPosition);
        Assert.Contains("CheckpointArrowReached", arrow.GetComponent<Animator>().PlayedStates);
        Assert.True(sparks.isPlaying);
        Assert.True(arrow.GetComponent<BoxCollider2D>().enabled);
        // Reaching 8.5 moves StartPosition to 8, saves BeanValue and switches the plain
        // checkpoint's collider off; its Spine plays "01 - activation" on track 0 and "Smoke" on
        // track 1.
        RunTo(8.5f);

        Assert.Equal(new Vector3(8, Scenes.StandHeight, 0), Player.StartPosition);
        Assert.True(PlayerPrefs.HasKey("BeanValue"));
        Assert.False(plain.GetComponent<BoxCollider2D>().enabled);
        var state = plain.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState;
        Assert.Equal("01 - activation", state.GetCurrent(0).animation.name);
        Assert.Equal("Smoke", state.GetCurrent(1).animation.name);
        NoExceptions();
    }

    [Fact]
    public void ACheckpointInTheFourthChapterGoesIdleAfterItsActivation()
    {
        StartLevel(4, 1);
        RunTo(8.5f);
        var state = GameObject.Find("Checkpoint").GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState;
        // In chapter 4 the activation clip is "02 - activation", followed 1.1 s later by "03 -
        // active_idle".
        Assert.Equal("02 - activation", state.GetCurrent(0).animation.name);
        Engine.RunSeconds(1.1f);
        Assert.Equal("03 - active_idle", state.GetCurrent(0).animation.name);
        NoExceptions();
    }

    [Fact]
    public void DarkZones()
    {
        StartLevel(1, 1, 1, () =>
        {
            // The zones span 1.75 to 4.25 and 4.25 to 6.75 along x and meet end to end, so the run
            // from 2.5 to 5.5 never leaves the dark. The light is 0.35 to 0.4 inside them and 0.8
            // to 0.85 once past 9.
            Zone("Dark", 3, 1, 2.5f, 3, "Collectible");
            Zone("Dark", 5.5f, 1, 2.5f, 3, "Collectible");
        });
        var light = GameObject.Find("Directional light").GetComponent<Light>();
        RunTo(2.5f);
        Engine.RunSeconds(1);
        Assert.InRange(light.intensity, 0.35f, 0.4f);
        RunTo(5.5f);
        Engine.RunSeconds(1);
        Assert.InRange(light.intensity, 0.35f, 0.4f);
        RunTo(9);
        Engine.RunSeconds(1);
        Assert.InRange(light.intensity, 0.8f, 0.85f);
        NoExceptions();
    }

    [Fact]
    public void Levers()
    {
        InteractableObj lever = null;
        StartLevel(1, 1, 1, () => lever = Lever(3, 30));
        var door = lever.AttachedObject.GetComponent<DoorOpenedByAction>();
        Transform camera = Camera.main.transform;
        // The action button shows only within the lever's reach: on at 3, off at 6, on again back
        // at 3.
        RunTo(3);
        Assert.True(Ui.ActionButton.activeSelf);
        RunTo(6);
        Assert.False(Ui.ActionButton.activeSelf);
        RunTo(3);
        Assert.True(Ui.ActionButton.activeSelf);

        // Use for one frame hides the button. The door then opens within 300 frames with its
        // collider off, while the camera travels beyond x 29 toward the door at 30.
        Input.SetButton("Use", true);
        Frames(1);
        Input.SetButton("Use", false);
        Assert.False(Ui.ActionButton.activeSelf);
        float farthest = 0;
        for (int i = 0; i < 300 && !door.IsOpened; i++)
        {
            Frames(1);
            farthest = Mathf.Max(farthest, camera.position.x);
        }
        Assert.True(door.IsOpened);
        Assert.False(door.DoorCollider.enabled);
        Assert.True(farthest > 29);
        Frames(1);
        Assert.False(Ui.ActionButton.activeSelf);
        // Eight seconds later the camera is back within 2 units of the player.
        Engine.RunSeconds(8);
        Assert.InRange(camera.position.x, Player.Transform.position.x - 2, Player.Transform.position.x + 2);
        NoExceptions();
    }

    [Fact]
    public void CoinsRemoved()
    {
        GameObject coins = null;
        StartLevel(1, 1, 1, () => coins = Build.With<GALRORENCoinRemover>("Coins").gameObject);
        // After a hit, the coin remover's object still exists at 2.9 s and is gone by 3.1 s.
        Player.ApplyDamage(1);
        Engine.RunSeconds(2.9f);
        Assert.True(coins != null);
        Engine.RunSeconds(0.2f);
        Assert.True(coins == null);
        NoExceptions();
    }
}
