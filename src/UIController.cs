/*
 * Runs the in-game HUD and menus through one static Instance, with the game state kept in
 * _currentState and _previousState. Start counts the souls in the level, draws HP, sets the
 * chapter title, applies difficulty and spawns the countdown. Update routes Escape by state:
 * Playing pauses, ConfirmingScreen goes back to the previous state, DeathScreen restarts and
 * WinScreen returns to the menu. Lost and Win swap the HUD for result screens, and Win also grades
 * stars for InfoLoadManager. Boss fights call SetBossHpView once and then UpdateBossHpIndicator
 * after each hit.
 */
using System;
using System.Collections;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.Enums;
using Assets.Scripts.NPC;
using CnControls;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// A duplicate destroys itself and returns before any setup, so only the first instance counts
    /// souls or spawns a countdown.
    /// </summary>
    void Start()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }
        Character = FSMCharacterControl.Instance;
        levelTime = 0.0f;
        // MaxSouls must be counted before UpdateSouls so the text shows the correct total.
        CalculateMaxSouls();
        UpdateSouls();
        UpdateHpImage();
        StartCoroutine(SetterChapter());
        DifficultyAdjuster();
        // The countdown is created under the pause canvas, and ResumeButtonClick turns it on again
        // whenever the game resumes.
        Countdown = Instantiate(Resources.Load("Canvas/CountDown") as GameObject, CanvasPauseTransform);
        // Gamepad input and roadmap 0 stay locked during play. DisableInput unlocks them once the
        // pause screen is up, and ResumeButtonClick locks them again.
        UIGamepadController.Instance.lockInput = true;
        FindObjectOfType<UIGamepadController>().Roadmaps[0].enabled = false;
    }

    /// <summary>
    /// Waits one frame before reading InfoLoadManager. CurrentChapter is 1-based and must be 1 to
    /// 7: chapter 1 picks "Village" and chapter 7 picks "Horror planet". The name is used as a
    /// localization key.
    /// </summary>
    private IEnumerator SetterChapter()
    {
        yield return new WaitForEndOfFrame();
        ChapterText.text = LocalizationManager.GetLocalizedText(ChapterNames[InfoLoadManager.Instance.CurrentChapter-1]);
        // English text gets one font, and every other language gets the second one.
        if(LocalizationManager.currentLanguage == LocalizationManager.Languages.English)
        {
            ChapterText.font = Resources.Load("Fonts/JOINTBYPIZZADUDE") as Font;
        }
        else
        {
            ChapterText.font = Resources.Load("Fonts/Atma-Bold") as Font;
        }
    }

    void Update()
    {
        levelTime += Time.deltaTime;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (_currentState)
            {
                case InGameMenuStates.Playing:

                    Pause();
                    break;
                case InGameMenuStates.ConfirmingScreen:

                    // Either confirm panel may be the open one, so both get a Hide trigger, and
                    // the state goes back to whatever it was before the confirm opened.
                    RestartNotOk();
                    ReturnToMenuNotOk();
                    _currentState = _previousState;
                    break;
                case InGameMenuStates.DeathScreen:

                    // Unlike the death-screen button, Escape here goes through RestartOk, which
                    // also fires unpauseEvent and sets the state to Playing.
                    RestartOk();
                    break;
                case InGameMenuStates.WinScreen:
                    ReturnToMenuOk();
                    break;
            }
        }

        // Cancel is handled only while paused, and PauseSliderStatement decides whether it closes
        // a sub-menu or resumes.
        if (CnInputManager.GetButtonDown("Cancel") && _currentState == InGameMenuStates.Pause)
        {
            PauseSliderStatement();
        }


    }

    /// <summary>
    /// Sets the death state first, so Escape restarts from now on. The joystick and control panel
    /// are optional, but every other HUD object must be assigned. lostPanel subscribers run last,
    /// after the screen is shown.
    /// </summary>
    public void Lost()
    {
        if (UIGamepadController.Instance != null) UIGamepadController.Instance.IsOnLose = true;
        _currentState = InGameMenuStates.DeathScreen;
        if (_joystick != null)
            _joystick.SetActive(false);
        if (ControlPanel != null)
            ControlPanel.SetActive(false);
        PauseButton.SetActive(false);
        PauseScreen.SetActive(false);
        Souls.SetActive(false);
        HitPoints.SetActive(false);
        _deathScreen.SetActive(true);

        lostPanel();
    }

    public void Win()
    {
        // StartCoroutine runs WinLevel up to its first yield at once, so time is frozen and the
        // win screen is active before SetWinScreen grades the level.
        StartCoroutine(WinLevel());
        SetWinScreen();
    }

    private IEnumerator WinLevel()
    {
        // Chapter 5, level 10 keeps time running, so anything shown afterwards that moves by
        // Time.deltaTime can still move. Every other win freezes the game.
        if (InfoLoadManager.Instance.CurrentChapter == 5 && InfoLoadManager.Instance.CurrentLevel == 10)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }

        if (UIGamepadController.Instance != null) UIGamepadController.Instance.IsOnWin = true;
        if (_joystick != null)
            _joystick.SetActive(false);

        if (ControlPanel != null)
            ControlPanel.SetActive(false);

        PauseButton.SetActive(false);
        PauseScreen.SetActive(false);
        Souls.SetActive(false);
        HitPoints.SetActive(false);
        _winScreen.SetActive(true);
        // On the final level the win screen is replaced by FinalTitles. The state never becomes
        // WinScreen, so Escape does nothing from here.
        if (InfoLoadManager.Instance.CurrentChapter == 5 && InfoLoadManager.Instance.CurrentLevel == 10)
        {
            BossHpHolder.SetActive(false);
            WinRestartButton.SetActive(false);
            WinToMenuButton.SetActive(false);
            _winScreen.SetActive(false);
            FinalTitles.SetActive(true);
            WinRestartButton.SetActive(false);
            WinToMenuButton.SetActive(false);
        }
        else
        {
            // Realtime waits are needed because timeScale is 0. The buttons appear after 1 s, and
            // Escape and gamepad input start working 0.5 s later.
            yield return new WaitForSecondsRealtime(1f);
            WinRestartButton.SetActive(true);
            WinToMenuButton.SetActive(true);
            yield return new WaitForSecondsRealtime(0.5f);
            _currentState = InGameMenuStates.WinScreen;
            UIGamepadController.Instance.lockInput = false;
        }
    }

    /// <summary>
    /// Grades two checks: every NPC-tagged object has HitPoints of 0 or less, and no Soul-tagged
    /// object remains. Example: all enemies dead and one soul left gives passed = 1, which shows
    /// two stars and calls LevelCompleted(2, 1). Level 10 of any chapter shows both ticks and three
    /// stars. Each NPC-tagged object must carry an NPC component, and with no NPCs at all, allOk
    /// stays true.
    /// </summary>
    private void SetWinScreen()
    {
        _winScreenHolder = _winScreen.GetComponent<WinScreenHolder>();
        int passed = 0;
        bool allOk = false;
        GameObject[] goes = GameObject.FindGameObjectsWithTag("NPC");
        if (goes == null)
        {
            allOk = true;
        }
        else
        {
            allOk = true;
            foreach (GameObject go in goes)
            {
                if (go.GetComponent<NPC>().HitPoints > 0)
                {
                    allOk = false;
                }
            }
        }

        if (allOk)
        {
            passed++;
        }

        var remainingSoul = GameObject.FindGameObjectWithTag("Soul");
        if (remainingSoul == null)
        {
            passed++;
        }
        _winScreenHolder.EnemiesFallImage.sprite = allOk || InfoLoadManager.Instance.CurrentLevel == 10
                ? _winScreenHolder.OkImage
                : _winScreenHolder.NotOkImage;
        _winScreenHolder.SoulsCollectedImage.sprite = remainingSoul == null || InfoLoadManager.Instance.CurrentLevel == 10
                ? _winScreenHolder.OkImage
                : _winScreenHolder.NotOkImage;
        // The stars are the first three children of StarPlatform. At least one star is always
        // shown, even with passed = 0.
        if (passed == 2 || InfoLoadManager.Instance.CurrentLevel == 10)
        {
            _winScreenHolder.StarPlatform.transform.GetChild(0).gameObject.SetActive(true);
            _winScreenHolder.StarPlatform.transform.GetChild(1).gameObject.SetActive(true);
            _winScreenHolder.StarPlatform.transform.GetChild(2).gameObject.SetActive(true);
            InfoLoadManager.Instance.LevelCompleted(3, 1);
        }
        else if (passed == 1)
        {
            _winScreenHolder.StarPlatform.transform.GetChild(0).gameObject.SetActive(true);
            _winScreenHolder.StarPlatform.transform.GetChild(1).gameObject.SetActive(true);
            _winScreenHolder.StarPlatform.transform.GetChild(2).gameObject.SetActive(false);
            InfoLoadManager.Instance.LevelCompleted(2, 1);
        }
        else
        {
            _winScreenHolder.StarPlatform.transform.GetChild(0).gameObject.SetActive(true);
            _winScreenHolder.StarPlatform.transform.GetChild(1).gameObject.SetActive(false);
            _winScreenHolder.StarPlatform.transform.GetChild(2).gameObject.SetActive(false);
            InfoLoadManager.Instance.LevelCompleted(1, 1);
        }
        
    }

    public void WinRestartConfirm()
    {
        // Saves the current state so that Escape on the confirm panel can return to it.
        _previousState = _currentState;
        _currentState = InGameMenuStates.ConfirmingScreen;
        SoundEvent.Invoke("Click", false, 0, 0);
        RestartWinConfirmPanel.SetActive(true);
    }

    public void WinRestartNotOk()
    {
        SoundEvent.Invoke("Click", false, 0, 0);
        // Hides the panel at once, without a Hide animation.
        RestartWinConfirmPanel.SetActive(false);
    }

    /// <summary>
    /// Shoot, Jump and Fight forward to the FSMCharacterControl instance captured in Start.
    /// </summary>
    public void Shoot()
    {
        Character.RegisterShootButton();
    }

    public void Jump()
    {
        Character.RegisterJumpButton();
    }

    public void Fight()
    {
        Character.RegisterFightButton();
    }

    /// <summary>
    /// Ignored while a UI animation plays, so a panel is not opened during another panel's
    /// transition.
    /// </summary>
    public void Restart()
    {
        if (UIanimationInProgress) return;
        SoundEvent.Invoke("Click", false, 0, 0);
        _previousState = _currentState;
        _currentState = InGameMenuStates.ConfirmingScreen;
        RestartConfirmPanel.SetActive(true);
    }

    public void RestartOk()
    {
        // Runs the unpause callbacks and sets timeScale back to 1 before reloading, since pause
        // and win freeze time.
        unpauseEvent();
        Time.timeScale = 1;
        SoundEvent.Invoke("Click", false, 0, 0);
        InfoLoadManager.Instance.ReloadCurrentLevel();
        _currentState = InGameMenuStates.Playing;
    }

    /// <summary>
    /// The death-screen reload skips unpauseEvent and leaves the state unchanged, because a new
    /// scene load follows.
    /// </summary>
    public void RestartFromDeathScreen()
    {
        Time.timeScale = 1;
        SoundEvent.Invoke("Click", false, 0, 0);
        InfoLoadManager.Instance.ReloadCurrentLevel();
    }

    public void RestartNotOk()
    {
        SoundEvent.Invoke("Click", false, 0, 0);

        // Only starts the Hide animation. The caller decides what _currentState becomes, as Update
        // does on Escape.
        RestartConfirmPanel.GetComponent<Animator>().SetTrigger("Hide");
    }

    public void Pause()
    {
        StartCoroutine(DisableInput());
    }

    /// <summary>
    /// Each callback starts as an empty lambda, so calling it needs no null check. Subscribers add
    /// handlers with +=.
    /// </summary>
    public System.Action pauseEvent = () => { };
    public System.Action unpauseEvent = () => { };
    public System.Action lostPanel = () => { };

    /// <summary>
    /// The pause sequence: callbacks and sounds, then a 0.1 s wait, then roadmap 0 item 4 is
    /// selected, the continue button is highlighted and the pause screen shown. After 0.7 s more,
    /// input is unlocked. Time is frozen last because WaitForSeconds counts scaled time and would
    /// never finish at timeScale 0.
    /// </summary>
    IEnumerator DisableInput()
    {
        pauseEvent();
        SoundEvent.Invoke("Click", false, 0, 0);
        SoundEvent.Invoke("Menu_down", false, 0, 0);
        yield return new WaitForSeconds(0.1f); 
        FindObjectOfType<UIGamepadController>().Roadmaps[0].CurrentSelect = 4;
        PauseContinueButton.GetComponent<UIGamepadObject>().OnActive();
        EventSystem.current.SetSelectedGameObject(PauseContinueButton);
        PauseScreen.SetActive(true);
        _currentState = InGameMenuStates.Pause;
        yield return new WaitForSeconds(0.7f);
        UIGamepadController.Instance.lockInput = false;
        FindObjectOfType<UIGamepadController>().Roadmaps[0].enabled = true;
        Time.timeScale = 0;
    }

    public void ReturnToMenu()
    {
        if (UIanimationInProgress) return;
        SoundEvent.Invoke("Click", false, 0, 0);
        _previousState = _currentState;
        _currentState = InGameMenuStates.ConfirmingScreen;
        ToMenuConfirmPanel.SetActive(true);
    }

    public void ReturnToMenuOk()
    {
        unpauseEvent();
        SoundEvent.Invoke("Click", false, 0, 0);
        // Records the level being left in LastLevel before (-1, -1) loads the menu.
        InfoLoadManager.Instance.LastLevel = InfoLoadManager.Instance.CurrentLevel;
        InfoLoadManager.Instance.LoadLevel(-1, -1);
    }

    public void ReturnToMenuNotOk()
    {
        SoundEvent.Invoke("Click", false, 0, 0);
        ToMenuConfirmPanel.GetComponent<Animator>().SetTrigger("Hide");
        // Puts the gamepad highlight back on the pause menu's "No" button once the confirm panel
        // hides.
        PauseMenuReturnToMenuNoButton.GetComponent<UIGamepadObject>().OnActive();
    }

    /// <summary>
    /// Resumes through the countdown: it turns the countdown on, plays Hide on the pause screen and
    /// locks gamepad input again. This method does not change timeScale.
    /// </summary>
    public void ResumeButtonClick()
    {
        if (UIanimationInProgress) return;
        SoundEvent.Invoke("Menu_up", false, 0, 0);
        SoundEvent.Invoke("Click", false, 0, 0);
        Countdown.SetActive(true);
        _currentState = InGameMenuStates.Playing;
        PauseScreen.GetComponent<Animator>().SetTrigger("Hide");
        UIGamepadController.Instance.lockInput = true;
        FindObjectOfType<UIGamepadController>().Roadmaps[0].enabled = false;
    }

    public void ResumeGame()
    {
        _currentState = InGameMenuStates.Playing;
    }

    public void UpdateHpImage()
    {
        // Uses FSMCharacterControl when one exists, and CharacterControl otherwise.
        int hitPoints = FSMCharacterControl.Instance != null ? FSMCharacterControl.Instance.Lives : CharacterControl.Instance.Lives;
        for (int i = 0; i < 3; i++)
        {
            // Icon i is shown when lives are above i. With 2 lives, icons 0 and 1 are on and icon
            // 2 is off. Lives above 3 still show three icons, and 0 shows none.
            HitPoints.transform.GetChild(i).GetChild(0).gameObject.SetActive(hitPoints > i);
        }
    }

    /// <summary>
    /// Tiny NPCs count 3 souls, Large NPCs 5 and other types 0. Loose coins count 1 each, and a box
    /// adds its CoinsCount, so boxed coins are counted only through their box. Example: 2 Tiny, 1
    /// Large, 4 loose coins and a box of 3 give 6+5+4+3 = 18. Only active objects are found by
    /// these searches.
    /// </summary>
    private void CalculateMaxSouls()
    {
        MaxSouls = 0;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("NPC");
        foreach (var enemy in enemies)
        {
            if (enemy.GetComponent<NPC>().Type == NPCtype.Tiny)
                MaxSouls += 3;
            if (enemy.GetComponent<NPC>().Type == NPCtype.Large)
                MaxSouls += 5;
        }
        CoinSoul[] personalCoins = FindObjectsOfType<CoinSoul>();
        foreach (CoinSoul personalCoin in personalCoins)
        {
            if(!personalCoin.Boxed) MaxSouls++;
        }
        CoinBox[] coinBoxes = FindObjectsOfType<CoinBox>();
        foreach (CoinBox box in coinBoxes)
        {
            MaxSouls += box.CoinsCount;
        }
    }

    private void UpdateSouls()
    {
        SoulsText.text = SoulsCollected + "/" + MaxSouls;
    }

    /// <summary>
    /// Sets the count and redraws the text at once.
    /// </summary>
    public void ForceUpdateSouls(int currentSoulCount)
    {
        SoulsCollected = currentSoulCount;
        StopCoroutine("TextUpdate");
        SoulsText.text = SoulsCollected + "/" + MaxSouls;
    }

    /// <summary>
    /// Redraws the boss bar only while it is visible.
    /// </summary>
    public void CheckpointActivation()
    {
        if(BossHpHolder.activeSelf)
            UpdateBossHpIndicator();
    }

    /// <summary>
    /// AddSouls and SetSouls change only the number. The text changes when BounceSoulsCounter or
    /// ForceUpdateSouls redraws it.
    /// </summary>
    public void AddSouls(int count)
    {
        SoulsCollected += count;
    }

    public void SetSouls(int count)
    {
        SoulsCollected = count;
    }

    public void BounceSoulsCounter()
    {
        UpdateSouls();
    }


    public void Action()
    {
        // Runs the registered object once, then clears it and hides the button, so each
        // registration handles one press.
        if (ActionObject != null)
        {
            ActionObject.ButtonPressed();
        }
        SetActionButtonInactive();
    }

    /// <summary>
    /// ActionButton is optional. The object is registered even when there is no button to show.
    /// </summary>
    public void SetActionButtonActive(InteractableObj thrownInteractableObj)
    {
        if (ActionButton != null)
        {
            ActionButton.SetActive(true);
        }
        ActionObject = thrownInteractableObj;
    }

    public void SetActionButtonInactive()
    {
        if (ActionButton != null)
        {
            ActionButton.SetActive(false);
        }
        ActionObject = null;
    }

    /// <summary>
    /// Takes the boss's current HP as the maximum. The particle rate spreads about 1500 particles
    /// over a full drain: 30 max HP gives 50 per HP point.
    /// </summary>
    public void SetBossHpView(NPC boss)
    {
        _maximumBossHp = boss.HitPoints;
        _lastBossHp = _maximumBossHp;
        _bossToUpdate = boss;
        _particlesToEmit = 1500f/_maximumBossHp;
        BossHpHolder.SetActive(true);
        BossHpIndicatorImage.fillAmount = (_bossToUpdate.HitPoints + .0f) / _maximumBossHp;
    }

    /// <summary>
    /// Does work only below full HP. A call with no new damage gives delta 0 and an empty burst.
    /// </summary>
    public void UpdateBossHpIndicator()
    {
        if (_bossToUpdate.HitPoints < _maximumBossHp)
        {
            // This is the HP lost since the previous update, not since the start.
            int delta = _lastBossHp - _bossToUpdate.HitPoints;

            GameObject nextParticle = Instantiate(LooseHpParticleSystemPrefab, BossHpIndicatorImage.transform);
            ParticleSystem instance = nextParticle.GetComponent<ParticleSystem>();

            var shape = instance.shape;
            shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.Box;
            // The box width is proportional to the lost share of the bar. 3 of 30 HP gives 0.1 × 7
            // = 0.7.
            shape.scale = new Vector3((float)delta/(_maximumBossHp + .0f)*7, 1.5f, 20);
            // The burst is placed where the bar ended before this hit, because fillAmount is
            // updated only further down. A full bar gives x = 3.7 and an empty bar gives x =
            // -12.1.
            shape.position = new Vector3(Mathf.Lerp(-12.1f, 3.7f, BossHpIndicatorImage.fillAmount), 0);
            var emission = instance.emission;

            ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[1];

            // Example: 3 HP lost at 50 particles per point gives one burst of 150. The count is
            // cast to short.
            bursts[0] = new ParticleSystem.Burst(0, (short) (delta*_particlesToEmit));
            bursts[0].repeatInterval = 0.01f;
            bursts[0].cycleCount = 1;



            emission.SetBursts(bursts);

            Destroy(nextParticle, 3f);
            BossHpIndicatorImage.fillAmount = (_bossToUpdate.HitPoints + .0f) / _maximumBossHp;
            // Each checkpoint fires once, at two thirds and at one third of the bar, and each one
            // saves the game. A hit that crosses both lines triggers both in the same call.
            if (BossHpIndicatorImage.fillAmount <= 0.666f && !_firstCheckpoint)
            {
                BossSeparator1.SetActive(false);
                _firstCheckpoint = true;
                FirstBossCheckpointGameObject.SetActive(true);
                SaveLoadMenu.Instance.SaveGame(false);
            }

            if (BossHpIndicatorImage.fillAmount <= 0.333f && !_secondCheckpoint)
            {
                BossSeparator2.SetActive(false);
                _secondCheckpoint = true;
                SecondBossCheckpointGameObject.SetActive(true);
                SaveLoadMenu.Instance.SaveGame(false);
            }


            
            // Stored last, so the next delta is counted from here.
            _lastBossHp = _bossToUpdate.HitPoints;
        }
        else
        {
            // At or above the maximum the bar is only refilled, with no particles or checkpoints.
            BossHpIndicatorImage.fillAmount = (_bossToUpdate.HitPoints + .0f) / _maximumBossHp;
        }
    }



    private void DifficultyAdjuster()
    {
        // Skipped when the chapter or level is negative.
        if (InfoLoadManager.Instance.CurrentChapter < 0 || InfoLoadManager.Instance.CurrentLevel < 0) return;
        // Difficulty 0 and 2 hide the HP icons and move the souls panel to x = -450. Difficulty 2
        // also removes every Checkpoint-tagged object.
        if (InfoLoadManager.Instance.OurInfo.Difficulty == 0 || InfoLoadManager.Instance.OurInfo.Difficulty == 2)
        {
            HitPoints.SetActive(false);
            Souls.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-450, 0, 0);
        }

        if (InfoLoadManager.Instance.OurInfo.Difficulty == 2)
        {
            GameObject[] checkpoints = GameObject.FindGameObjectsWithTag("Checkpoint");
            foreach (var item in checkpoints)
            {
                if (item != null) Destroy(item);
            }
        }

    }

    void PauseSliderStatement()
    {
        // While paused, Cancel on roadmap 3 or 4 exits that roadmap back to 0. On roadmap 0 it
        // resumes the game, and on other roadmaps it does nothing.
        if (UIGamepadController.Instance._currentRoadmap == 3)
        {
            UIGamepadController.Instance.Roadmaps[3].Exit();
            UIGamepadController.Instance._currentRoadmap = 0;
        }
        else if (UIGamepadController.Instance._currentRoadmap == 4)
        {
            UIGamepadController.Instance.Roadmaps[4].Exit();
            UIGamepadController.Instance._currentRoadmap = 0;
        }
        else if (UIGamepadController.Instance._currentRoadmap == 0)
        {
            ResumeButtonClick();
        }
    }

    /// <summary>
    /// Localization keys, indexed by CurrentChapter - 1.
    /// </summary>
    private string[] ChapterNames = new string[] { "Village", "Swamp", "Desert", "Dark Woods", "Kingdom of Ice", "Flying islands", "Horror planet" };

    public static UIController Instance;
    public GameObject LooseHpParticleSystemPrefab;

    public GameObject SoulsImageObject;

    public GameObject _deathScreen;
    public GameObject _winScreen;
    public GameObject PauseScreen;
    public GameObject PauseContinueButton;
    public GameObject PauseMenuReturnToMenuNoButton;
    public GameObject PauseMenuReplayNoButton;
    public GameObject RestartConfirmPanel;
    public GameObject ToMenuConfirmPanel;
    public GameObject RestartWinConfirmPanel;
    public GameObject WinRestartButton;
    public GameObject WinToMenuButton;

    public Transform CanvasPlayingTransform;
    public Transform CanvasPauseTransform;
    private GameObject _joystick;
    public GameObject ControlPanel;
    public GameObject PauseButton;
    public GameObject HitPoints;
    [SerializeField]
    public GameObject Countdown;
    public GameObject Souls;
    public GameObject ActionButton;
    public FSMCharacterControl Character;

    public GameObject BossHpHolder;
    public Image BossHpIndicatorImage;
    public GameObject FirstBossCheckpointGameObject;
    public GameObject SecondBossCheckpointGameObject;
    public GameObject FinalTitles;
    public GameObject[] pauseButtons;

    public Text SoulsText;
    /// <summary>
    /// Recounted in Start, so any value set in the inspector is overwritten.
    /// </summary>
    public int MaxSouls;
    public int SoulsCollected;

    /// <summary>
    /// Set and cleared by UIAnimation, and checked before confirm and resume actions.
    /// </summary>
    public bool UIanimationInProgress;
    private float levelTime;

    public InGameMenuStates _currentState, _previousState;
    public SoundAdditionalEvent SoundEvent;

    private WinScreenHolder _winScreenHolder;

    [HideInInspector]
    public InteractableObj ActionObject;

    public Text ChapterText;

    #region Boss HP indicator

    /// <summary>
    /// The checkpoint flags make sure each boss checkpoint fires only once per scene.
    /// </summary>
    private bool _textUpdateInProgress, _firstCheckpoint, _secondCheckpoint;
    private int _soulsCounted;
    private bool _needUpdate;
    private int _tempCounter;

    private int _maximumBossHp;
    private int _lastBossHp;
    /// <summary>
    /// The number of particles emitted per HP point lost, set in SetBossHpView.
    /// </summary>
    private float _particlesToEmit;
    private NPC _bossToUpdate;

    #endregion

    #region Death, Pause, Win screens

    #endregion

    #region Boss separators

    public GameObject BossSeparator1;
    public GameObject BossSeparator2;
    #endregion
}
