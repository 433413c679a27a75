/*
 * Tests the level's HUD and menus, using LevelScenery's static members (StartLevel, Ui, Player,
 * Lever, Golem, Die, RunTo) alongside Scenes. HUD buttons are clicked and keys pressed, and then
 * the Ui fields, the FSM state, the time scale, the active scene and the saved prefs are checked.
 * Several tests walk each route to the same result, such as a button on the confirm panel, a
 * pointer release on the death screen, and Escape. Every test ends with NoExceptions.
 */
using System.Linq;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.Audio;
using Assets.Scripts.Enums;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static LevelScenery;

/// <summary>Issue 9: the level's HUD and menus.</summary>
public class HudTests : GameTest
{
    /// <summary>
    /// Takes the clip of the first non-looping source on the AudioManager; First throws if there is
    /// none.
    /// </summary>
    private static string LastSound()
    {
        return AudioManager.Instance.GetComponents<AudioSource>().First(s => !s.loop).clip.name;
    }

    /// <summary>
    /// Holds the key for one frame, then releases it.
    /// </summary>
    private static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
    }

    /// <summary>
    /// Language 1 is saved and the program restarted so the level reads it. The chapter title is
    /// then expected in Russian, with the Atma-Bold font. The lever comes from the callback passed
    /// to StartLevel.
    /// </summary>
    [Fact]
    public void HudAtStart()
    {
        StartProgram();
        PlayerPrefs.SetInt("Language", 1);
        PlayerPrefs.Save();
        RestartProgram();
        InteractableObj lever = null;
        StartLevel(4, 1, 1, () => lever = Lever(0, 30));
        Frames(1);

        Assert.Equal("0/1", Ui.SoulsText.text);
        Assert.True(Ui.HitPoints.activeSelf);
        Assert.Equal("Тёмный лес", Ui.ChapterText.text);
        Assert.Equal("Atma-Bold", Ui.ChapterText.font.name);

        Pointer.Down(GameObject.Find("JumpButt"));
        Frames(1);
        Assert.Equal(StateID.CharacterJump, Player.Fsm.CurrentStateID);
        // Each wait lets the previous action finish before the next button is tried.
        Engine.RunSeconds(1.5f);
        Pointer.Click(GameObject.Find("FightButton"));
        Frames(1);
        Assert.Equal(StateID.CharacterFight, Player.Fsm.CurrentStateID);
        Engine.RunSeconds(1.5f);
        Pointer.Click(GameObject.Find("ShootButton"));
        Frames(1);
        Assert.Equal(StateID.CharacterShoot, Player.Fsm.CurrentStateID);
        Engine.RunSeconds(1);

        // Pressing the action button must hide it and hand the lever to the camera as its
        // EventTrigger.
        Assert.True(Ui.ActionButton.activeSelf);
        Pointer.Down(Ui.ActionButton);
        Assert.False(Ui.ActionButton.activeSelf);
        Assert.Same(lever, CameraFollowSquare.Instance.EventTrigger);
        NoExceptions();
    }

    /// <summary>
    /// The third StartLevel argument differs from the other tests. This start expects the hit
    /// points hidden, the souls counter moved to x -450, no checkpoint and the logged coroutine
    /// line.
    /// </summary>
    [Fact]
    public void DifficultyInTheLevel()
    {
        StartLevel(1, 2, 2);

        Assert.False(Ui.HitPoints.activeSelf);
        Assert.Equal(-450, Ui.Souls.GetComponent<RectTransform>().anchoredPosition3D.x);
        Assert.Null(GameObject.FindGameObjectWithTag("Checkpoint"));
        Assert.Contains("woop coroutine", Engine.LogLines);
        NoExceptions();
    }

    /// <summary>
    /// Escape shows the pause screen only after a short delay. The time scale stays 1 for a while
    /// longer, then drops to 0.
    /// </summary>
    [Fact]
    public void PauseAndResume()
    {
        StartLevel(1, 1);
        Press(KeyCode.Escape);
        Assert.False(Ui.PauseScreen.activeSelf);
        Engine.RunSeconds(0.15f);
        Assert.True(Ui.PauseScreen.activeSelf);
        Assert.Equal(InGameMenuStates.Pause, Ui._currentState);
        Assert.Equal(1, Time.timeScale);
        Engine.RunSeconds(0.8f);
        Assert.Equal(0, Time.timeScale);

        Pointer.Click(GameObject.Find("Continue"));
        var countdown = Ui.Countdown.GetComponent<UICountdown>();
        Engine.RunSeconds(0.5f);
        // Continue runs a countdown of one second per number. Each number plays its Timer_ sound
        // while time stays stopped, and time resumes only after "1".
        foreach (string number in new[] { "3", "2", "1" })
        {
            Assert.Equal(number, countdown.Numbers.sprite.name);
            Assert.Equal("Timer_" + number, LastSound());
            Assert.Equal(0, Time.timeScale);
            Engine.RunSeconds(1);
        }
        Assert.Equal(1, Time.timeScale);
        Assert.False(Ui.Countdown.activeSelf);
        Assert.False(Ui.PauseScreen.activeSelf);
        NoExceptions();
    }

    /// <summary>
    /// The == null checks use Unity's equality, which is true once the old player has been
    /// destroyed by the reload. The test walks three routes: the confirm panel, the death screen,
    /// and Escape on the death screen.
    /// </summary>
    [Fact]
    public void Restart()
    {
        StartLevel(1, 1);
        var before = Player;
        Ui.Restart();
        Assert.True(Ui.RestartConfirmPanel.activeSelf);
        Ui.RestartNotOk();
        Engine.RunSeconds(0.5f);
        Assert.False(Ui.RestartConfirmPanel.activeSelf);
        Assert.True(before != null);

        Ui.Restart();
        Pointer.Click(GameObject.Find("RestartYes"));
        Frames(2);
        Assert.True(before == null);
        before = Player;
        Ui.Lost();
        Pointer.Up(GameObject.Find("DeathRestart"));
        Frames(2);
        Assert.True(before == null);
        before = Player;
        Ui.Lost();
        Press(KeyCode.Escape);
        Frames(2);
        Assert.True(before == null);
        Assert.Equal(new InfoLoadManager().GetLink(1, 1), ActiveScene);
        NoExceptions();
    }

    /// <summary>
    /// Leaving through the confirm panel must record level 3 as LastLevel. The death screen and
    /// Escape after a win must also reach the menu.
    /// </summary>
    [Fact]
    public void BackToTheMenu()
    {
        StartLevel(1, 3);
        Ui.ReturnToMenu();
        Assert.True(Ui.ToMenuConfirmPanel.activeSelf);
        Ui.ReturnToMenuNotOk();
        Engine.RunSeconds(0.5f);
        Assert.False(Ui.ToMenuConfirmPanel.activeSelf);
        Ui.ReturnToMenu();
        Pointer.Click(GameObject.Find("ToMenuYes"));
        Frames(2);
        Assert.Equal(Scenes.MainMenu, ActiveScene);
        Assert.Equal(3, InfoLoadManager.Instance.LastLevel);

        Scenes.StartLevel(1, 3);
        Ui.Lost();
        Pointer.Up(GameObject.Find("DeathToMenu"));
        Frames(2);
        Assert.Equal(Scenes.MainMenu, ActiveScene);

        Scenes.StartLevel(1, 3);
        Ui.Win();
        Engine.RunSeconds(2);
        Press(KeyCode.Escape);
        Frames(2);
        Assert.Equal(Scenes.MainMenu, ActiveScene);
        NoExceptions();
    }

    /// <summary>
    /// The lambda reads hitPoints when the level builds, so the restarted level gets a golem with 3
    /// hit points. The first run expects two stars, with the soul uncollected, and saves 2.
    /// </summary>
    [Fact]
    public void Win()
    {
        int hitPoints = 0;
        StartLevel(1, 2, 1, () =>
        {
            Golem(40, NPCtype.Tiny, hitPoints);
            Scenes.Soul(new Vector3(20, 5, 0));
        });
        RunTo(13);
        var holder = Ui._winScreen.GetComponent<WinScreenHolder>();
        Assert.Equal(0, Time.timeScale);
        Assert.True(Ui._winScreen.activeSelf);
        Assert.Same(holder.OkImage, holder.EnemiesFallImage.sprite);
        Assert.Same(holder.NotOkImage, holder.SoulsCollectedImage.sprite);
        Assert.Equal(new[] { true, true, false }, Stars(holder));
        Assert.Equal(2, PlayerPrefs.GetInt("Chapter0Level1"));
        Assert.False(Ui.WinRestartButton.activeSelf);
        Engine.RunSeconds(0.7f);
        Assert.True(Ui.WinRestartButton.activeSelf);

        hitPoints = 3;
        Pointer.Click(Ui.WinRestartButton);
        Pointer.Click(GameObject.Find("WinRestartYes"));
        Frames(2);
        RunTo(13);
        Assert.Equal(new[] { true, false, false }, Stars(Ui._winScreen.GetComponent<WinScreenHolder>()));
        // One star on the second run must leave the saved 2 unchanged.
        Assert.Equal(2, PlayerPrefs.GetInt("Chapter0Level1"));
        NoExceptions();
    }

    /// <summary>
    /// Reads whether each of the first three children of the star platform is active.
    /// </summary>
    private static bool[] Stars(WinScreenHolder holder)
    {
        return Enumerable.Range(0, 3).Select(i => holder.StarPlatform.transform.GetChild(i).gameObject.activeSelf).ToArray();
    }

    [Fact]
    public void DeathScreen()
    {
        StartLevel(1, 1);
        Ui.Lost();

        Assert.True(Ui._deathScreen.activeSelf);
        Assert.False(Ui.ControlPanel.activeSelf || Ui.PauseButton.activeSelf || Ui.Souls.activeSelf || Ui.HitPoints.activeSelf);
        Assert.Equal(InGameMenuStates.DeathScreen, Ui._currentState);
        Assert.True(UIGamepadController.Instance.IsOnLose);
        NoExceptions();
    }

    /// <summary>
    /// The boss has 30 hit points, so 19 fills the bar to 19/30, about 0.633. At 18 the first
    /// checkpoint shows, but dying still returns the player to x 0. At 9 the second checkpoint
    /// shows, and dying is expected to use the moved start at x 5.
    /// </summary>
    [Fact]
    public void BossBar()
    {
        NPC boss = null;
        StartLevel(1, 1, 1, () => boss = Golem(50, NPCtype.Large, 30));
        Ui.SetBossHpView(boss);
        Assert.True(Ui.BossHpHolder.activeSelf);
        Assert.Equal(1, Ui.BossHpIndicatorImage.fillAmount);

        boss.HitPoints = 19;
        Ui.UpdateBossHpIndicator();
        Assert.Equal(19 / 30f, Ui.BossHpIndicatorImage.fillAmount);
        var bursts = new ParticleSystem.Burst[1];
        Ui.BossHpIndicatorImage.GetComponentInChildren<ParticleSystem>().emission.GetBursts(bursts);
        Assert.Equal(550, bursts[0].minCount);
        Assert.False(Ui.BossSeparator1.activeSelf);
        Assert.True(Ui.FirstBossCheckpointGameObject.activeSelf);
        Assert.True(Ui.BossSeparator2.activeSelf);

        // A boss arena moves the start; a save would record it.
        Player.StartPosition = new Vector3(5, Scenes.StandHeight, 0);
        boss.HitPoints = 18;
        Ui.UpdateBossHpIndicator();
        Die();
        Assert.Equal(0, Player.Transform.position.x);

        Player.StartPosition = new Vector3(5, Scenes.StandHeight, 0);
        boss.HitPoints = 9;
        Ui.UpdateBossHpIndicator();
        Assert.False(Ui.BossSeparator2.activeSelf);
        Assert.True(Ui.SecondBossCheckpointGameObject.activeSelf);
        Die();
        Assert.Equal(5, Player.Transform.position.x);
        NoExceptions();
    }

    /// <summary>
    /// The final level's win shows the credits instead of the win screen and keeps time running.
    /// The titles climb about 200 units in one second. Immortality and the settings lock hold until
    /// the credits end, after which the menu loads.
    /// </summary>
    [Fact]
    public void Credits()
    {
        StartLevel(5, 10);
        GALRORENCheater.immortality = true;
        UIGamepadController.Instance.lockSettingsInput = true;
        var titles = Ui.FinalTitles.GetComponent<RectTransform>();
        Ui.Win();
        Frames(1);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Ui.FinalTitles.activeSelf);
        Assert.False(Ui._winScreen.activeSelf);
        float start = titles.anchoredPosition.y;
        Engine.RunSeconds(1);
        Assert.InRange(titles.anchoredPosition.y - start, 196, 204);
        Assert.True(GALRORENCheater.immortality);

        Engine.RunSeconds(4.2f);
        Assert.False(GALRORENCheater.immortality);
        Assert.False(UIGamepadController.Instance.lockSettingsInput);
        Assert.Equal(Scenes.MainMenu, ActiveScene);
        NoExceptions();
    }
}
