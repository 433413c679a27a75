/*
 * Keeps one persistent manager that holds the player's saved progress and moves between the menu
 * and the numbered level scenes. The first instance to start survives scene loads, reads stars,
 * points, difficulty and language from PlayerPrefs into OurInfo, and applies the language.
 * LoadLevel turns a 1-based chapter and level into a scene path through GetLink. It loads the menu
 * directly and levels through the "Loader" scene, and raises the static switch delegates around
 * each change. LevelCompleted raises the stored best for CurrentChapter and CurrentLevel and
 * writes everything back, so those two fields must name a real level when it is called.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InfoLoadManager : MonoBehaviour
{
    public static InfoLoadManager Instance;

    /// <summary>
    /// -1 means no level is loaded. Start runs first-launch setup only while CurrentLevel is
    /// negative, and LoadLevel treats -1 in either argument as a request for the main menu.
    /// </summary>
    public int CurrentLevel = -1;
    public int CurrentChapter = -1;
    /// <summary>
    /// While false, LoadLevelAsync waits before leaving the current scene, so other code can hold
    /// back a level load until it sets this back to true.
    /// </summary>
    [HideInInspector]
    public bool CAN_LOAD = true;

    /// <summary>
    /// Scene paths for one chapter, indexed by level minus one; each table has ten entries,
    /// matching the ten star and point slots in Chapter.
    /// </summary>
    private static readonly string[] _villageLinks =
    {
        "Assets/Scenes/Chapter1/Level_1.unity",     "Assets/Scenes/Chapter1/Level_2.unity",     "Assets/Scenes/Chapter1/Level_3.unity",
        "Assets/Scenes/Chapter1/Level_4.unity",     "Assets/Scenes/Chapter1/Level_5.unity",     "Assets/Scenes/Chapter1/Level_6.unity",
        "Assets/Scenes/Chapter1/Level_7.unity",     "Assets/Scenes/Chapter1/Level_8.unity",     "Assets/Scenes/Chapter1/Level_9.unity",
        "Assets/Scenes/Chapter1/Level_boss.unity",
    };

    private static readonly string[] _swampLinks =
    {
        "Assets/Scenes/Chapter2/Level_1_1.unity",   "Assets/Scenes/Chapter2/Level_1_2.unity",   "Assets/Scenes/Chapter2/Level_2_1.unity",
        "Assets/Scenes/Chapter2/Level_2_2.unity",   "Assets/Scenes/Chapter2/Level_3_p1.unity",  "Assets/Scenes/Chapter2/Level_3_p2.unity",
        "Assets/Scenes/Chapter2/Level_4_p1.unity",  "Assets/Scenes/Chapter2/Level_4_p2.unity",  "Assets/Scenes/Chapter2/Level_5p1.unity",
        "Assets/Scenes/Chapter2/Level_5p2.unity",   
    };

    private static readonly string[] _desertLinks =
    {
        "Assets/Scenes/Chapter3/Level_1_1.unity",   "Assets/Scenes/Chapter3/Level_1_2.unity",   "Assets/Scenes/Chapter3/Level_2_1.unity",
        "Assets/Scenes/Chapter3/Level_2_2.unity",   "Assets/Scenes/Chapter3/Level_3_1.unity",   "Assets/Scenes/Chapter3/Level_3_2.unity",
        "Assets/Scenes/Chapter3/Level_4_1.unity",   "Assets/Scenes/Chapter3/Level_4_2.unity",   "Assets/Scenes/Chapter3/Level_5_1.unity",
        "Assets/Scenes/Chapter3/Level_5_2.unity",
    };
    private static readonly string[] _woodLinks =
    {
        "Assets/Scenes/Chapter4/Level_1.unity",   "Assets/Scenes/Chapter4/Level_2.unity",   "Assets/Scenes/Chapter4/Level_3.unity",
        "Assets/Scenes/Chapter4/Level_4.unity",   "Assets/Scenes/Chapter4/Level_5.unity",   "Assets/Scenes/Chapter4/Level_6.unity",
        "Assets/Scenes/Chapter4/Level_7.unity",   "Assets/Scenes/Chapter4/Level_8.unity",   "Assets/Scenes/Chapter4/Level_9.unity",
        "Assets/Scenes/Chapter4/Level_10.unity",
    };
    private static readonly string[] _winterLinks =
    {
        "Assets/Scenes/Chapter5/Level_1.unity",   "Assets/Scenes/Chapter5/Level_2.unity",   "Assets/Scenes/Chapter5/Level_3.unity",
        "Assets/Scenes/Chapter5/Level_4.unity",   "Assets/Scenes/Chapter5/Level_5.unity",   "Assets/Scenes/Chapter5/Level_6.unity",
        "Assets/Scenes/Chapter5/Level_7.unity",   "Assets/Scenes/Chapter5/Level_8.unity",   "Assets/Scenes/Chapter5/Level_9.unity",
        "Assets/Scenes/Chapter5/Level_boss.unity",
    };

    /// <summary>
    /// Progress in memory, filled by LoadLevelsInfo and written out by SaveLevelsInfo.
    /// </summary>
    public SavedGame OurInfo;
    public string PreloadScene;
    /// <summary>
    /// Scene name loaded for the menu; LoadLevel also compares the chosen scene against it to set
    /// InMenu.
    /// </summary>
    public string MainMenu;

    /// <summary>
    /// 1-based chapter that AllLevelsComplete checks.
    /// </summary>
    public int galrorenCurrentChapter;
    public int galrorenLastCurrentChapter;
    public int LastLevel = 0;
    public bool InMenu;

    /// <summary>
    /// The target level's load operation, kept while LoadLevelAsync waits on it so its progress can
    /// be read from here.
    /// </summary>
    public AsyncOperation AsyncOperation;

    /// <summary>
    /// Raised at the start of every LoadLevel call, before any scene change.
    /// </summary>
    public delegate void OnLevelSwitch ();
    public static OnLevelSwitch OnLevelSwitchDelegate;
    /// <summary>
    /// Raised with the 1-based chapter and level after a menu, level or reload switch, and once at
    /// first launch.
    /// </summary>
    public delegate void OnLevelSwitched (int chapter, int lvl);
    public static OnLevelSwitched OnLevelSwitchedDelegate;

    private GameObject LoadingScreen;

    /// <summary>
    /// Set once first-launch setup has run so it is not repeated.
    /// </summary>
    private bool wasLaunched;

    private void Start()
    {
        // A second manager arriving with a later scene destroys itself before doing anything, so
        // only the first one keeps state across loads.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        if (!wasLaunched)
        {
            if (CurrentLevel < 0)
            {
                wasLaunched = true;
                // Keeps the device screen from dimming while the game runs.
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                LoadLevelsInfo();
                // The stored integer is cast straight to LocalizationManager.Languages, so saved
                // values must follow that enum's numbering.
                LocalizationManager.currentLanguage=(LocalizationManager.Languages)Instance.OurInfo.Language;
                if (OnLevelSwitchedDelegate != null)
                {
                    OnLevelSwitchedDelegate(CurrentChapter, CurrentLevel);
                }
            }
        }
    }

    /// <summary>
    /// Maps a 1-based chapter and level to a scene path by indexing level minus one; for example
    /// GetLink(2, 5) reads _swampLinks[4], the Level_3_p1 scene. Any chapter outside 2 to 5 uses
    /// the chapter 1 table, and a level outside 1 to 10 throws IndexOutOfRangeException.
    /// </summary>
    public string GetLink(int chapter, int lvl)
    {
        switch (chapter)
        {
            case 1:
                return _villageLinks[lvl-1];
            case 2:
                return _swampLinks[lvl-1];
            case 3:
                return _desertLinks[lvl-1];
            case 4:
                return _woodLinks[lvl-1];
            case 5:
                return _winterLinks[lvl-1];
            default:
                return _villageLinks[lvl-1];
        }

    }

    public void LoadLevelsInfo()
    {
        OurInfo = LoadPrefsLevelInfo();
    }

    /// <summary>
    /// Returns saved progress, creating zeroed entries on first run. Keys use 0-based indices, so
    /// chapter 1 level 1 is stored as "Chapter0Level0" and "Chapter0Points0".
    /// </summary>
    public SavedGame LoadPrefsLevelInfo()
    {
        SavedGame tmp = new SavedGame();
        // "Chapter4Level9" is the last star key the write loop below produces, so its presence is
        // taken to mean the full set exists.
        if (PlayerPrefs.HasKey("Chapter" + 4 + "Level" + 9))
        {
            for (int i = 0; i < 5; i ++)
            {
                for (int j = 0; j < 10; j ++)
                {
                    tmp.Chapters[i].Stars[j] = PlayerPrefs.GetInt("Chapter" + i + "Level" + j);
                    tmp.Chapters[i].Points[j] = PlayerPrefs.GetInt("Chapter"+ i+"Points" +j);
                }
            }

            // Music, sound and trailer values are not stored here, so they keep the SavedGame
            // constructor defaults.
            tmp.Difficulty = PlayerPrefs.GetInt("Difficulty");
            tmp.Language = PlayerPrefs.GetInt("Language");
        }
        else
        {
            // First run: writes 0 for all 100 star and point keys, difficulty 1 and language 0,
            // then saves so the check above succeeds next time.
            for (int i = 0; i < 5; i ++)
            {
                for (int j = 0; j < 10; j ++)
                {
                    PlayerPrefs.SetInt("Chapter" + i +"Level" + j, 0);
                    PlayerPrefs.SetInt("Chapter" + i +"Points" + j, 0);
                    tmp.Chapters[i].Stars[j] = 0;
                    tmp.Chapters[i].Points[j] = 0;
                }
            }

            PlayerPrefs.SetInt("Difficulty", 1);
            PlayerPrefs.SetInt("Language",0);
            PlayerPrefs.Save();
        }
        return tmp;
    }
    /// <summary>
    /// Same layout and detection as LoadPrefsLevelInfo but through GALRORENSaveSystem; on first run
    /// it writes only the zeroed levels and difficulty, with no language key and no explicit save
    /// call.
    /// </summary>
    public SavedGame LoadSwitchLevelInfo()
    {
        SavedGame tmp = new SavedGame();
        if (GALRORENSaveSystem.HasKey("Chapter" + 4 + "Level" + 9))
        {
            for (int i = 0; i < 5; i ++)
            {
                for (int j = 0; j < 10; j ++)
                {
                    tmp.Chapters[i].Stars[j] = GALRORENSaveSystem.GetInt("Chapter" + i + "Level" + j);
                    tmp.Chapters[i].Points[j] = GALRORENSaveSystem.GetInt("Chapter"+ i+"Points" +j);
                }
            }

            tmp.Difficulty = GALRORENSaveSystem.GetInt("Difficulty");
            tmp.Language = GALRORENSaveSystem.GetInt("Language");
        }
        else
        {
            for (int i = 0; i < 5; i ++)
            {
                for (int j = 0; j < 10; j ++)
                {
                    GALRORENSaveSystem.SetInt("Chapter" + i +"Level" + j, 0);
                    GALRORENSaveSystem.SetInt("Chapter" + i +"Points" + j, 0);
                    tmp.Chapters[i].Stars[j] = 0;
                    tmp.Chapters[i].Points[j] = 0;
                }
            }

            GALRORENSaveSystem.SetInt("Difficulty", 1);
        }
        return tmp;
    }
    
    public void SaveLevelsInfo()
    {
        SavePrefsLevelsInfo();
    }

    private void SaveCallback(bool ok)
    {
        Debug.Log("api game saved as " + ok);
    }

    /// <summary>
    /// Writes every chapter and level of OurInfo back under the keys LoadPrefsLevelInfo reads, then
    /// PlayerPrefs.Save flushes them to storage.
    /// </summary>
    private void SavePrefsLevelsInfo()
    {
        for (int i = 0; i < 5; i ++)
        {
            for (int j = 0; j < 10; j ++)
            {
                PlayerPrefs.SetInt("Chapter" + i +"Level" + j, OurInfo.Chapters[i].Stars[j]);
                PlayerPrefs.SetInt("Chapter" + i +"Points" + j, OurInfo.Chapters[i].Points[j]);
            }
        }
        
        PlayerPrefs.SetInt("Difficulty", OurInfo.Difficulty);
        PlayerPrefs.SetInt("Language", OurInfo.Language);
        PlayerPrefs.Save();
    }

    public delegate void OnLevelFinished (int chapter, int lvl);
    public static OnLevelFinished OnLevelFinishedDelegate;
    
    /// <summary>
    /// Keeps the best result per level, raising stars and points separately: stored 2 stars and 500
    /// points followed by a run of 3 stars and 400 points gives 3 stars and 500 points.
    /// CurrentChapter must be 1 to 5 and CurrentLevel 1 to 10; the menu value -1 would index -2 and
    /// throw.
    /// </summary>
    public void LevelCompleted (int stars, int points)
    {
        if (OurInfo.Chapters[CurrentChapter - 1].Stars[CurrentLevel - 1] < stars)
        {
            OurInfo.Chapters[CurrentChapter - 1].Stars[CurrentLevel - 1] = stars;
        }
        
        if (OurInfo.Chapters[CurrentChapter - 1].Points[CurrentLevel - 1] < points)
        {
            OurInfo.Chapters[CurrentChapter - 1].Points[CurrentLevel - 1] = points;
        }
        
        // Listeners run after OurInfo is updated but before it is saved. The save happens on every
        // call, even when nothing improved.
        if (OnLevelFinishedDelegate != null)
        {
            OnLevelFinishedDelegate(CurrentChapter, CurrentLevel);
        }
        
       
        
        SaveLevelsInfo();
    }

    /// <summary>
    /// Loads a level by 1-based chapter and level, or the menu when either argument is -1.
    /// </summary>
    public void LoadLevel(int chapter, int level)
    {
        if (OnLevelSwitchDelegate != null)
        {
            OnLevelSwitchDelegate();
        }
        string scene;
        // For the menu only CurrentLevel changes, and CurrentChapter keeps the last chapter
        // played. For example, LoadLevel(-1, -1) sets CurrentLevel to -1 and loads MainMenu.
        if (level == -1 || chapter == -1)
        {
            CurrentLevel = level;
            scene = MainMenu;

        }
        else
        {
            CurrentChapter = chapter;
            CurrentLevel = level;
            scene = GetLink(chapter, level);
        }

        // InMenu follows the chosen scene name, not the arguments.
        if (scene.Equals(MainMenu))
        {
            InMenu = true;
        }
        else
        {
            InMenu = false;
        }

        if (InMenu)
        {
            // The menu loads synchronously without the Loader scene. LoadScene finishes on the
            // next frame, so the cleanup and the switched delegate run before the menu is in
            // place.
            SceneManager.LoadScene(scene);
            Resources.UnloadUnusedAssets();
            GC.Collect();
            if (OnLevelSwitchedDelegate != null)
            {
                OnLevelSwitchedDelegate(CurrentChapter, CurrentLevel);
            }
        }
        else
        {
            // Started on this persistent object, so the coroutine keeps running after the current
            // scene is unloaded.
            StartCoroutine(LoadLevelAsync(scene));
        }
    }

    public void LoadTrailer()
    {
        // Uses the same Loader sequence but leaves CurrentChapter and CurrentLevel as they are;
        // LoadLevelAsync skips the switched delegate for this path.
        StartCoroutine(LoadLevelAsync("Assets/Scenes/Trailer.unity"));
    }

    /// <summary>
    /// Waits briefly and then until CAN_LOAD is true. Loads the "Loader" scene and waits for it,
    /// shows the first child of the object tagged LoadingScreen if one exists, frees unused assets,
    /// then loads the target asynchronously.
    /// </summary>
    private IEnumerator LoadLevelAsync(string lvl)
    {
        yield return new WaitForSeconds(0.1f);

        yield return new WaitUntil(() => CAN_LOAD);
        yield return SceneManager.LoadSceneAsync("Loader"); 
        LoadingScreen = GameObject.FindGameObjectWithTag("LoadingScreen");
        if (LoadingScreen != null)
        {
            LoadingScreen.transform.GetChild(0).gameObject.SetActive(true);
        }
       
        // Runs while only the Loader scene is loaded, so assets from the previous level are no
        // longer referenced and can be released.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        AsyncOperation =SceneManager.LoadSceneAsync(lvl);
        yield return AsyncOperation;
        // The trailer is not a chapter level, so listeners are not told about it.
        if (OnLevelSwitchedDelegate != null && !lvl.Equals("Assets/Scenes/Trailer.unity"))
        {
            OnLevelSwitchedDelegate(CurrentChapter, CurrentLevel);
        }
    }

    /// <summary>
    /// Reloads synchronously, skipping the Loader scene and OnLevelSwitchDelegate; CurrentChapter
    /// and CurrentLevel must name a real level.
    /// </summary>
    public void ReloadCurrentLevel()
    {
        SceneManager.LoadScene(GetLink(CurrentChapter, CurrentLevel));
        if (OnLevelSwitchedDelegate != null)
        {
            OnLevelSwitchedDelegate(CurrentChapter, CurrentLevel);
        }
    }

    /// <summary>
    /// Uses galrorenCurrentChapter, not CurrentChapter; a level counts as complete with at least one
    /// star, and all 10 must be.
    /// </summary>
    public bool AllLevelsComplete ()
    {
        int compl = 0;
        // galrorenCurrentChapter must be 1 to 5, because 0 would index -1.
        for (int i = 0; i < OurInfo.Chapters[galrorenCurrentChapter-1].Stars.Length; i ++)
        {
            if (OurInfo.Chapters[galrorenCurrentChapter-1].Stars[i] > 0)
            {
                compl ++;
            }
        }
        if (compl == 10)
        {
            return true;
        }

        return false;
    }

}

[System.Serializable]
public class ChapterLink
{
    public string[] Scenes;
}

[System.Serializable]
public class SavedGame
{
    /// <summary>
    /// Five chapters, one for each scene table in InfoLoadManager.
    /// </summary>
    public Chapter[] Chapters;
    public bool WasTrailer;
    public float MusicValue;
    public float SoundValue;
    public int Difficulty;
    public int Language;
    
    /// <summary>
    /// Defaults used on first run; Language stays 0 and WasTrailer false.
    /// </summary>
    public SavedGame()
    {
        Chapters = new Chapter[5];
        for (int i = 0; i < Chapters.Length; i ++)
        {
            Chapters[i] = new Chapter();
        }
        MusicValue = 0.5f;
        SoundValue = 1f;
        Difficulty = 1;
    }
    
}

[System.Serializable]
public class Chapter
{
    /// <summary>
    /// Ten slots per chapter, indexed by level minus one as in LevelCompleted.
    /// </summary>
    public int[] Stars = new int[10];
    public int[] Points = new int[10];

    public Chapter ()
    {
        Stars = new int[10];
        Points = new int[10];
    }
}
