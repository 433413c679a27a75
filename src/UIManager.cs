using Assets.Scripts.Audio;
using Assets.Scripts.Enums;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu controller. Only the first instance survives; later copies destroy themselves in
/// Start, so other scripts can reach it through Instance.
/// </summary>
public class UIManager : MonoBehaviour {
    public static UIManager Instance;

    /// <summary>
    /// Indexed by chapter number minus one and compared with the star total of the first five
    /// chapters; entry 0 is never read because chapter 1 is always open.
    /// </summary>
    public int[] ChapterStarsToUnlock;
    public Image[] ChapterImages;
    private Transform Worlds;

    public GameObject WrongChapterPopup, WrongLevelPopup, LevelList, SettingsWindow, MainMenuWindow,
        SettingsButton, BackButton, CloseSettingsButton, SoulsCounter, FirstMenu, FirstMenuSettingsScreen, PizzaMenu, AboutWindow,
        ExitConfirmWindow, LanguageSettingButton, DifficultySettingsButton, LanguageSettingButton_2, DifficultySettingsButton_2, 
        ResolutionSettingsButton, GraphicsSettingsButton, FullScreenSettingsButton;

    public DifficultyDropdown difficultyDropDown, difficultyDropDown_2;

    public RotatingBall rotatingBallWheel;

    private int currentChapter = -1;

    public GameObject[] Levels;
    public int lastCurrentLevel;

    [HideInInspector] public bool IsOnExit, IsOnAbout;

    /// <summary>
    /// Indexed by chapter minus one; these strings are passed as localization keys, so renaming one
    /// breaks the ribbon title lookup.
    /// </summary>
    private string[] ChapterNames = new string[] 
    {
        "Village",
        "Swamp",
        "Desert",
        "Dark Woods",
        "Kingdom of Ice",
        "Flying islands",
        "Horror planet"
    };                                              // названия глав

    public Transform[] LevelChoiceObjects;      // объекты для выбора уровней в главе

    public bool animationInProgress;    // в процессе анимации

    private bool wasLevelWindowOpened;  // было ли открыто окно с уровнями

    /// <summary>
    /// _previousState is where Back returns after settings or a warning popup; several handlers
    /// reset it to FirstMenu once it has been consumed.
    /// </summary>
    public MainMenuStates _currentState, _previousState;    // текущее и предыдущее состояние

    // Переменные, связанные с картой с открытыми уровнями
    public Text RibbonText;
    public Image MapImage;
    public Sprite[] MapSprites;
    public Sprite LevelCompleteImage, LevelNotCompleteImage;
    public Image[] WayParts;
    public GameObject AchievementsButton;
    public bool firstMenuSettings;
    public SoundAdditionalEvent SoundEvent;
    private int _starsSum;

    private void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        // запускем инициализацию
        StartCoroutine(Init());
    }

    /// <summary>
    /// Waits for InfoLoadManager before touching progress data, because UpdateInfo and TryChapter
    /// read its chapter and star tables.
    /// </summary>
    private IEnumerator Init()
    {
        // ждем пока не загрузится полная информация об уровнях
        yield return new WaitUntil(() => InfoLoadManager.Instance != null);

        // прописываем такие вещи, как 1-й игровой фейз, время (на всякий случай) и т. п.
        Time.timeScale = 1;
        // Time.timeScale is reset first, so a level left while paused does not freeze the menu's
        // animations and the DisableInput timer.
        _currentState = MainMenuStates.FirstMenu;

        // обновляем информацию о пройденных уровнях
        Worlds = transform.GetChild(0).GetChild(1).GetChild(1);
        // Worlds must be assigned before UpdateInfo, which reads chapter buttons by child index;
        // this depends on the exact hierarchy under this object.
        UpdateInfo();

        // если была выбрана глава - открываем окно с главами
        if (InfoLoadManager.Instance.CurrentChapter > -1)
        {
            FirstMenu.SetActive(false);
            PizzaMenu.SetActive(true);
            SettingsButton.SetActive(true);
            TryChapter(InfoLoadManager.Instance.CurrentChapter);
            // так же сразу активируем рядление геймпдом окна с выбором глав
            UIGamepadController.Instance._currentRoadmap = 2;
        }
        // The achievements button is shown only when the API manager exists and reports itself
        // initialized; otherwise it stays hidden.
        if (APIManager.Instance != null && APIManager.Instance.Initialized)
        {
            AchievementsButton.SetActive(true);
        }
        else
        {
            AchievementsButton.SetActive(false);
        }
    }

    // обработка сигнала Back
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ProcessBack();
        }
    }

    // обработка сигнала Back
    public void ProcessBack()
    {
        // зпускаем звук
        SoundEvent.Invoke("Click", false);
        // закрытие окна с информацией об игре
        if (IsOnAbout)
        {
            // Closing About is ignored while a window animation runs, so a Hide trigger is not
            // queued on top of a Show.
            if (animationInProgress) return;
            SoundEvent.Invoke("Menu_up", false);
            AboutWindow.GetComponent<Animator>().SetTrigger("Hide");        // прячем его
            IsOnAbout = false;                                              // флаг состояния 
            CloseSettingsButton.SetActive(false);                           // прячем кнопку закрытия окна
            UIGamepadController.Instance.IsOnAbout = false;                 // флаг для геймпада, чтобы переключиться в соответствующий род карт
            // геймпады
            UIGamepadController.Instance._currentRoadmap = 0;
        }
        // закрываем окно с подтверждением выхода из игры
        else if (IsOnExit)
        {
            ExitDecline();
            return;
        }
        else if (FirstMenuSettingsScreen.activeSelf)
        {
            CloseSettings();
            return;
        }
        else
        {
            switch (_currentState)
            {
                case MainMenuStates.Level:                                                  // если были в главе, то выходим на главное меню
                    BackFromLevelsList();
                    break;
                case MainMenuStates.Settings:                                               // если были в настройках - выходим в окно в котором были
                    // If the previous state was also Settings, there is no real screen to return
                    // to, so Chapter is used instead.
                    _currentState = _currentState == _previousState ? MainMenuStates.Chapter : _previousState;
                    CloseSettings();
                    break;
                case MainMenuStates.Confirming:                                             // если были в подтверждении - закрываем предупреждение
                    // Both are called because Confirming does not say which popup is open; each
                    // returns early when its own popup is inactive.
                    WrongChapterOk();
                    WrongLevelOk();
                    break;
                case MainMenuStates.Chapter:                                                // если были в выборе главы - переходим на главное меню
                    rotatingBallWheel.StopRoundProcess();
                    BackButton.SetActive(false);
                    FirstMenu.SetActive(true);
                    SettingsButton.SetActive(false);
                    PizzaMenu.SetActive(false);
                    _currentState = MainMenuStates.FirstMenu;
                    // переключаем карту геймпада на главное меню
                    UIGamepadController.Instance.ChangeRoadmap(0);
                    break;
                case MainMenuStates.SettingsButton:
                    UIGamepadController.Instance.ChangeRoadmap(3);
                    if (UIGamepadController.Instance.secondSettings)
                    {
                        UIGamepadController.Instance.ChangeRoadmap(6);
                    }
                    break;
                case MainMenuStates.FirstMenu:
                    break;             
                case MainMenuStates.About:
                    break;

            }
        }
    }

    // открытие окна с настройками
    public void OpenSettings()
    {
        // пока не закончится анимация - не открывается
        if (animationInProgress) return;

        if (UIGamepadController.Instance.secondSettings)
        {
            return; 
        }

        if (UIGamepadController.Instance.IsOnSettings) return;

        // если окно с настройками еще не открыто
        if (!UIGamepadController.Instance.secondSettings)
        {
            // пустить звук 
            SoundEvent.Invoke("Click", false);
            SoundEvent.Invoke("Menu_down", false);
        }

        // включаем переключатель страниц настроек с карты геймпада 
        UIGamepadController.Instance.secondSettings = true;
        // геймпады
        UIGamepadController.Instance._currentRoadmap = 6;                               // текуший род карт переходим в браузер сраницы настроек
        UIGamepadController.Instance.IsOnSettings = true;                               // и флаг что начали  в настройки


        // Saved before the state changes, so CloseSettings can restore the screen the player came
        // from.
        _previousState = _currentState;                                                 // прописываем предыдущее сосотяние, чтобы потом знать куда пойти
                                                                                        // прописывем что перешли в настройки
        _currentState = MainMenuStates.Settings;
        // отображаем окно с кнопками выбора настроек
        SettingsWindow.SetActive(true);
        // убираем кнопку настроек
        SettingsButton.SetActive(false);
        // запоминаем, было ли открыто окно с уровнями, чтобы знать, куда потом будем возвращаться
        wasLevelWindowOpened = LevelList.activeInHierarchy;
        // прячем кнопку Back
        BackButton.SetActive(false);
        // отображаем крестик для закрытия окна
        CloseSettingsButton.SetActive(true);
    }

    // закрытие окна с настройками
    public void CloseSettings()
    {
        if (animationInProgress) return;

        if(UIGamepadController.Instance._currentRoadmap == 4)
        {
            UIGamepadController.Instance.Roadmaps[4].Exit();
            UIGamepadController.Instance._currentRoadmap = 3;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 5)
        {
            UIGamepadController.Instance.Roadmaps[5].Exit();
            UIGamepadController.Instance._currentRoadmap = 3;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 7)
        {
            UIGamepadController.Instance.Roadmaps[7].Exit();
            UIGamepadController.Instance._currentRoadmap = 6;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 8)
        {
            UIGamepadController.Instance.Roadmaps[8].Exit();
            UIGamepadController.Instance._currentRoadmap = 6;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 16)
        {
            UIGamepadController.Instance.Roadmaps[16].Exit();
            UIGamepadController.Instance._currentRoadmap = 3;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 17)
        {
            UIGamepadController.Instance.Roadmaps[17].Exit();
            UIGamepadController.Instance._currentRoadmap = 3;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 18)
        {
            UIGamepadController.Instance.Roadmaps[18].Exit();
            UIGamepadController.Instance._currentRoadmap = 3;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 20)
        {
            UIGamepadController.Instance.Roadmaps[20].Exit();
            UIGamepadController.Instance._currentRoadmap = 6;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 21)
        {
            UIGamepadController.Instance.Roadmaps[21].Exit();
            UIGamepadController.Instance._currentRoadmap = 6;
            return;
        }
        if (UIGamepadController.Instance._currentRoadmap == 22)
        {
            UIGamepadController.Instance.Roadmaps[22].Exit();
            UIGamepadController.Instance._currentRoadmap = 6;
            return;
        }
        // Leaving a setting without confirming restores the previous language and difficulty
        // choices, then returns to the settings page roadmap.
        if (_currentState == MainMenuStates.SettingsButton)
        {
            ExitFromSettingsButton();
            UIGamepadController.Instance.ChangeRoadmap(3);
            if (UIGamepadController.Instance.secondSettings)
            {
                UIGamepadController.Instance.ChangeRoadmap(6);
            }
            // если переключались в какой-либо настройке, а потом передумали - возвращаем его в прежнее состояние
            FindObjectOfType<GALRORENLanguageController>().GetPreviousLanguage();
            difficultyDropDown.SetPrevOption();
            difficultyDropDown_2.SetPrevOption();
            return;
        }
        UIGamepadController.Instance.IsOnSettings = false;
        firstMenuSettings = false;
        // Reached only when animationInProgress is false, because the method already returns at
        // its top otherwise.
        if (animationInProgress && !SettingsWindow.activeSelf) return;
        // если было открыто окно About - прячем его и выходим 
        if (IsOnAbout)
        {
            AboutWindow.GetComponent<Animator>().SetTrigger("Hide");
            IsOnAbout = false;
            UIGamepadController.Instance.IsOnAbout = false;
            SoundEvent.Invoke("Click", false);
            CloseSettingsButton.SetActive(false) ;
            SoundEvent.Invoke("Menu_up", false);
            return;
        }
        

        // если нет - прячем окно настроек
        SoundEvent.Invoke("Click", false);
        SoundEvent.Invoke("Menu_up", false);

        // Settings opened from the title screen are hidden and control goes back to roadmap 0,
        // without touching the chapter/level windows.
        if (FirstMenu.activeSelf)
        {
            FirstMenuSettingsScreen.GetComponent<Animator>().SetTrigger("Hide");
            UIGamepadController.Instance._currentRoadmap = 0;
            CloseSettingsButton.SetActive(false);
            return;
        }

        // возвращеам кнопку настроек 
        SettingsButton.SetActive(true);
        SettingsWindow.GetComponent<Animator>().SetTrigger("Hide");

        if (wasLevelWindowOpened) // если было открыто окно с главами/уровнями - открываем его
        {
            BackButton.SetActive(true);
            LevelList.SetActive(true);
            UIGamepadController.Instance._currentRoadmap = 2;
        }
        else // если не открыто - открываем главное окно с выбором глав
        {
            UIGamepadController.Instance._currentRoadmap = 1;
            MainMenuWindow.SetActive(true);
            SoulsCounter.SetActive(true);
        }
        // прописываем, в каком состоянии будем находиться и прячем кнопку закрытия
        _currentState = _previousState;                 // возвращаемся в прежнее состояние
        BackButton.SetActive(true);
        CloseSettingsButton.SetActive(false);
        ExitFromSettingsButton();

        // Settings opened through OpenSettings set secondSettings, so the state is forced to Level
        // or Chapter here and _previousState is cleared, overriding the restore just above.
        if (UIGamepadController.Instance.secondSettings)
        {
            UIGamepadController.Instance.secondSettings = false;
            if (_previousState == MainMenuStates.Level)
            {
                _currentState = MainMenuStates.Level;
            }
            else
            {
                _currentState = MainMenuStates.Chapter;
            }
            _previousState = MainMenuStates.FirstMenu;
        }
    }

    // открытие окошка, предупреждающего о том, что еще не пройдена предыдущая глава
    public void LockClick()
    {
        _previousState = _currentState;
        _currentState = MainMenuStates.Confirming;
        WrongChapterPopup.SetActive(true);

        // выключаем кнопку настроек
        SettingsButton.SetActive(false);
    }

    // закрытие окошка, предупреждающего о том, что еще не пройдена предыдущая глава
    public void WrongChapterOk()
    {
        if (!WrongChapterPopup.activeSelf) return;

        _currentState = _previousState;                 // возвращаемся в прежнее состояние
        _previousState = MainMenuStates.FirstMenu;      // на всякий случай что в предыдущем ничего не лежит - делаем там главное меню

        SoundEvent.Invoke("Click", false);

        WrongChapterPopup.GetComponent<Animator>().SetTrigger("Hide");      // плаьно прячем окно

        SettingsButton.SetActive(true);                                     // возвращаем настройки
        BackButton.SetActive(true);                                         // и кнопку назад
    }

    public void WrongLevelOk()
    {
        if (!WrongLevelPopup.activeSelf) return;

        _currentState = _previousState;                 // возвращаемся в прежнее состояние
        SoundEvent.Invoke("Click", false);

        WrongLevelPopup.GetComponent<Animator>().SetTrigger("Hide");     // прячем окно

        SettingsButton.SetActive(true);
        BackButton.SetActive(true);
    }

    // обновление информации, что главы были пройдены и их состояние
    private void UpdateInfo()
    {
        _starsSum = 0;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                _starsSum += InfoLoadManager.Instance.OurInfo.Chapters[i].Stars[j];
            }
        }
        SoulsCounter.transform.GetChild(1).GetComponent<Text>().text = _starsSum.ToString();

        for (int i = 0; i < 5; i++)
        {
            // первую в любом случае открываем
            if (i == 0)
            {
                Worlds.GetChild(0).GetChild(0).gameObject.SetActive(true);

                int starsPerChapter = 0;
                int levelsPerChapter = 0;
                for (int j = 0; j < 10; j++)
                {
                    if (InfoLoadManager.Instance.OurInfo.Chapters[i].Stars[j] > 0)
                    {
                        levelsPerChapter += 1;          // если больше 0 звезд - значит уровень пройден
                    }
                    starsPerChapter += InfoLoadManager.Instance.OurInfo.Chapters[i].Stars[j];
                }
                Worlds.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = starsPerChapter + "/" + 30;
            }
            else // все остальные открываем в зависимости от количества звезд
            {
                // A chapter opens once the total of all stars reaches its threshold. For example,
                // with 25 stars and a threshold of 24 it is unlocked; with 23 it shows its
                // required count and is dimmed to half alpha.
                if (_starsSum >= ChapterStarsToUnlock[i])
                {
                    Worlds.GetChild(i).GetChild(0).gameObject.SetActive(true);
                    Worlds.GetChild(i).GetChild(1).gameObject.SetActive(false);

                    int starsPerChapter = 0;
                    int levelsPerChapter = 0;
                    for (int j = 0; j < 10; j++)
                    {
                        if (InfoLoadManager.Instance.OurInfo.Chapters[i].Stars[j] > 0)
                        {
                            levelsPerChapter += 1;
                        }
                        starsPerChapter += InfoLoadManager.Instance.OurInfo.Chapters[i].Stars[j];
                    }
                    Worlds.GetChild(i).GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = starsPerChapter + "/" + 30;
                    ChapterImages[i].color = new Color(1, 1, 1, 1);
                }
                else // если не открыто - не открываем
                {
                    Worlds.GetChild(i).GetChild(0).gameObject.SetActive(false);
                    Worlds.GetChild(i).GetChild(1).gameObject.SetActive(true);
                    Worlds.GetChild(i).GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = ChapterStarsToUnlock[i].ToString();
                    ChapterImages[i].color = new Color(1, 1, 1, 0.5f);
                }
            }
        }
    }

    // показ достижений
    public void ShowAchievements()
    {
        Social.ShowAchievementsUI();
    }

    // возвращение из окна с выбором уровней на окно выбора глав
    public void BackFromLevelsList()
    {
        // если окна нет, или мы в процессе анимации - выходим
        if (animationInProgress || !LevelList.activeSelf) return;

        // Leaving the list records the chapter as the last one visited and resets LastLevel to 1.
        InfoLoadManager.Instance.galrorenLastCurrentChapter = InfoLoadManager.Instance.galrorenCurrentChapter;
        InfoLoadManager.Instance.LastLevel = 1;
        // Gamepad input is blocked for one second while the list's Hide animation plays.
        StartCoroutine(DisableInput(1f));
        SoundEvent.Invoke("Menu_up", false);
        SoundEvent.Invoke("Click", false);
        // возвращаем признак, что пребываем не в главе, а в окне выбиры главы
        _currentState = MainMenuStates.Chapter;
        // прячем окно с выбором уровня
        LevelList.GetComponent<Animator>().SetTrigger("Hide");
        // возвращаем главное меню и счетчик звезд
        MainMenuWindow.SetActive(true);
        SoulsCounter.SetActive(true);
        // прописываем, что приехали на страницу с выбором глав с геймпада
        UIGamepadController.Instance.ChangeRoadmap(1);
    }

    // нажатие кнопки Back 
    public void BackButtonClick()
    {
        SoundEvent.Invoke("Click", false);
        if (IsOnAbout)
        {
            AboutWindow.GetComponent<Animator>().SetTrigger("Hide");
            IsOnAbout = false;
            return;
        }

        // если находимся в окне с выбором уровней, то выходим из него
        if (_currentState == MainMenuStates.Level || LevelList.activeSelf)
        {
            BackFromLevelsList();
            return;
        }

        BackButton.SetActive(false);
        FirstMenu.SetActive(true);
        SettingsButton.SetActive(false);
        PizzaMenu.SetActive(false);
        _currentState = MainMenuStates.FirstMenu;
        // переключаем карту геймпада на главное меню
        UIGamepadController.Instance.ChangeRoadmap(0);
    }

    // старт загрузки уровня
    public void PlayLevel(int lvl)
    {
        // запустить звук нажатия кнопки
        SoundEvent.Invoke("Click", false);
        InfoLoadManager.Instance.galrorenLastCurrentChapter = InfoLoadManager.Instance.galrorenCurrentChapter;
        // если это первый уровень - загружаем без проблем
        if (lvl == 1)
        {
            InfoLoadManager.Instance.CurrentChapter = currentChapter;
            InfoLoadManager.Instance.CurrentLevel = lvl;
            InfoLoadManager.Instance.LoadLevel(currentChapter, lvl);
            
            // запрятываем объекты меню 
            SettingsWindow.SetActive(false);
            MainMenuWindow.SetActive(false);
            SettingsButton.SetActive(false);
            LevelList.SetActive(false);
            BackButton.SetActive(false);
            CloseSettingsButton.SetActive(false);
        }
        // если любой другой - смотрим, пройден ли предыдущий уровень
        else
        {
            // lvl - 2 is the previous level's index in the 0-based star array; for example, level
            // 3 checks Stars[1].
            if (InfoLoadManager.Instance.OurInfo.Chapters[currentChapter - 1].Stars[lvl - 2] > 0)    // уже пройден (stars > 0)
            {
                InfoLoadManager.Instance.CurrentChapter = currentChapter;
                InfoLoadManager.Instance.CurrentLevel = lvl;
                InfoLoadManager.Instance.LoadLevel(currentChapter, lvl);
                // за-пря-тываем объекты меню 
                SettingsWindow.SetActive(false);
                MainMenuWindow.SetActive(false);
                SettingsButton.SetActive(false);
                LevelList.SetActive(false);
                BackButton.SetActive(false);
                CloseSettingsButton.SetActive(false);
            }
            else // если нет - выводим сообщение
            {
                _previousState = _currentState;
                _currentState = MainMenuStates.Confirming;
                WrongLevelPopup.SetActive(true);

                BackButton.SetActive(false);

                SettingsButton.SetActive(false);
            }
        }
    }

    // обновление информации об уровнях в окне выбора
    private void UpdateLevels(int chapter)
    {
        currentChapter = chapter;

        MapImage.sprite = MapSprites[chapter - 1];

        for (int i = 0; i < 10; i++)
        {
            if (i == 0 || InfoLoadManager.Instance.OurInfo.Chapters[chapter - 1].Stars[i - 1] > 0)  // предыдущий выполнен(0+)/следующий доступен
            {
                LevelChoiceObjects[i].GetChild(0).gameObject.SetActive(true);
                LevelChoiceObjects[i].GetChild(0).GetChild(0).GetChild(0).gameObject.SetActive((InfoLoadManager.Instance.OurInfo.Chapters[chapter - 1].Stars[i] > 0));
                LevelChoiceObjects[i].GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive((InfoLoadManager.Instance.OurInfo.Chapters[chapter - 1].Stars[i] > 1));
                LevelChoiceObjects[i].GetChild(0).GetChild(0).GetChild(2).gameObject.SetActive((InfoLoadManager.Instance.OurInfo.Chapters[chapter - 1].Stars[i] > 2));
                LevelChoiceObjects[i].GetChild(1).gameObject.SetActive(false);

                Image parent_image = LevelChoiceObjects[i].GetChild(0).GetChild(0).GetComponent<Image>();

                // has passed (and maintains levels)
                if (InfoLoadManager.Instance.OurInfo.Chapters[chapter - 1].Stars[i] > 0)
                {
                    parent_image.sprite = LevelCompleteImage;
                    parent_image.SetNativeSize();
                    // There are nine path segments between ten levels, so index 9 has no WayParts
                    // entry.
                    if (i < 9)
                    {
                        WayParts[i].enabled = true;
                    }
                }
                else // if available/ unchecked
                {
                    parent_image.sprite = LevelNotCompleteImage;
                    parent_image.SetNativeSize();
                    if (i < 9)
                    {
                        WayParts[i].enabled = false;
                    }

                    // Each open but unfinished level moves the gamepad cursor to itself, so the
                    // cursor ends on the last such level.
                    UIGamepadController.Instance.Roadmaps[2].CurrentSelect = i;
                    lastCurrentLevel = i;

                    Levels[i].GetComponent<UIGamepadObject>().OnActive();
                }
            }
            else // закрыто! Заблокировано до выполнения (Locked out until completion)
            {
                if (i < 9)
                {
                    WayParts[i].enabled = false;
                }
                // если нет, выводим "нет доступа"
                LevelChoiceObjects[i].GetChild(0).gameObject.SetActive(false);
                LevelChoiceObjects[i].GetChild(1).gameObject.SetActive(true);
            }
        }

        RibbonText.text = LocalizationManager.GetLocalizedText(ChapterNames[chapter - 1]);


        // Language 0 uses one font and all other languages use the other.
        if (LocalizationManager.currentLanguage == 0)
            RibbonText.font = Resources.Load("Fonts/JOINTBYPIZZADUDE") as Font;
        else
            RibbonText.font = Resources.Load("Fonts/Atma-Bold") as Font;
    }

    /// <summary>
    /// chapter is 1-based and must be 1 to 5 to match ChapterStarsToUnlock and the saved chapter
    /// data. SoundEvent is null-checked because Init can call this before the event is used
    /// elsewhere.
    /// </summary>
    public void TryChapter(int chapter)
    {
        rotatingBallWheel.StopRoundProcess();
        InfoLoadManager.Instance.galrorenCurrentChapter = chapter;
        if (SoundEvent != null) SoundEvent.Invoke("Click", false);
        // для первой разблокирована в любом случае
        if (chapter == 1)
        {
            if (SoundEvent != null) SoundEvent.Invoke("Menu_down", false);
            UpdateLevels(chapter);
            LevelList.SetActive(true);
            BackButton.SetActive(true);
            _currentState = MainMenuStates.Level;
            // геймпад - идем в окно с выбором уровней
            UIGamepadController.Instance.ChangeRoadmap(2);
            StartCoroutine(DisableInput(1f));
        }
        else if (_starsSum >= ChapterStarsToUnlock[chapter - 1])
        {
            if (SoundEvent != null) SoundEvent.Invoke("Menu_down", false);
            UpdateLevels(chapter);
            LevelList.SetActive(true);
            BackButton.SetActive(true);
            _currentState = MainMenuStates.Level;
            UIGamepadController.Instance.ChangeRoadmap(2);
            StartCoroutine(DisableInput(1f));
        }
        else
        {
            // если глава закрыта - показываем предупреждение
            UIGamepadController.Instance.ChangeRoadmap(10);
            _currentState = MainMenuStates.Confirming;
            // _previousState is set here so WrongChapterOk returns to chapter selection.
            _previousState = MainMenuStates.Chapter;
            WrongChapterPopup.SetActive(true);
            SettingsButton.SetActive(false);
            BackButton.SetActive(false);
        }
    }

    public void FirstMenuSettings()
    {
        if (animationInProgress) return;
        firstMenuSettings = true;
        UIGamepadController.Instance.IsOnSettings = true;
        UIGamepadController.Instance.ChangeRoadmap(3);
        SoundEvent.Invoke("Click", false);
        SoundEvent.Invoke("Menu_down", false);                                      
        CloseSettingsButton.SetActive(true);
        FirstMenuSettingsScreen.SetActive(true);
    }

    /// <summary>
    /// The chapter menu opens only after the trailer flag has been saved as true; the first Play
    /// mutes the music and loads the trailer instead.
    /// </summary>
    public void Play()
    {
        SoundEvent.Invoke("Click", false);
        if (GALRORENSaveSystem.HasKey("Trailer") && GALRORENSaveSystem.GetBool("Trailer"))
        {
            PizzaMenu.SetActive(true);
            SettingsButton.SetActive(true);
            FirstMenu.SetActive(false);
            _currentState = MainMenuStates.Chapter;
            BackButton.SetActive(true);
            SoulsCounter.SetActive(true);
            UIGamepadController.Instance.ChangeRoadmap(1);
        }
        else
        {
            AudioManager.Instance.GetComponent<MusicObject>().MuteMusicInTime(0.1f);
            InfoLoadManager.Instance.LoadTrailer();
        }
    }

    // открытие окна для подтверждения выхода из игры
    public void Exit()
    {
        IsOnExit = true;    
        SoundEvent.Invoke("Click", false);
        ExitConfirmWindow.SetActive(true);
    }

    public void OpenAbout()
    {
        SoundEvent.Invoke("Click", false);
        SoundEvent.Invoke("Menu_down", false);
        IsOnAbout = true;
        UIGamepadController.Instance.IsOnAbout = true;
        AboutWindow.SetActive(true);
        CloseSettingsButton.SetActive(true);
    }

    // окончательное подтверждение выхода из игры
    public void ExitConfirm()
    {
        // закрыть приложение 
        SoundEvent.Invoke("Click", false);
        Application.Quit();
    }

    // подтверждение того, что выходить из игры не будем
    public void ExitDecline()
    {
        IsOnExit = false;    // выходить не будем
        SoundEvent.Invoke("Click", false);
        ExitConfirmWindow.GetComponent<Animator>().SetTrigger("Hide");   // прячем окно
    }

    /// <summary>
    /// The difficulty change is saved to disk at once.
    /// </summary>
    public void OnDifficultyChanged(int diff)
    {
        // Apply the change difficulty setting
        InfoLoadManager.Instance.OurInfo.Difficulty = diff;
        InfoLoadManager.Instance.SaveLevelsInfo();
    }

    // отключение ввода на время, пока проигрывается анимация
    private IEnumerator DisableInput(float delay)
    {
        UIGamepadController.Instance.enabled = false;
        yield return new WaitForSeconds(delay);
        UIGamepadController.Instance.enabled = true;
    }

    public void ExitFromSettingsButton()
    {
        LanguageSettingButton.GetComponent<GALRORENButtonHelper>().DisableButtons();
        DifficultySettingsButton.GetComponent<GALRORENButtonHelper>().DisableButtons();
        LanguageSettingButton_2.GetComponent<GALRORENButtonHelper>().DisableButtons();
        DifficultySettingsButton_2.GetComponent<GALRORENButtonHelper>().DisableButtons();
    }
}


[Serializable]
public class ChapterScreens
{
    public List<Sprite> LevelsScreens;
}
