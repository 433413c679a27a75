/*
 * Covers startup and saving: the first run writes a PlayerPrefs.txt in the test's save folder, and
 * a restart reads it back. It also covers InfoLoadManager's scene loading and its handling of
 * level results, and localized lookup. The prefs file is checked line by line as tab-separated
 * type, key and value. The same chapter and level are stored under zero-based keys, one less than
 * the numbers passed in.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    /// <summary>
    /// The prefs file lives in the per-test SaveFolder, so each test starts without one.
    /// </summary>
    private string PrefsFile { get { return Path.Combine(SaveFolder, "PlayerPrefs.txt"); } }

    [Fact]
    public void FirstRunWritesEverySlotAndTheDefaults()
    {
        Assert.False(File.Exists(PrefsFile));
        StartProgram();

        string[] lines = File.ReadAllLines(PrefsFile);
        // Five chapters of ten levels, each with a Level and a Points key, make 100 lines, plus
        // Difficulty 1 and Language 0.
        for (int c = 0; c < 5; c++)
        {
            for (int l = 0; l < 10; l++)
            {
                Assert.Contains("int\tChapter" + c + "Level" + l + "\t0", lines);
                Assert.Contains("int\tChapter" + c + "Points" + l + "\t0", lines);
            }
        }
        Assert.Contains("int\tDifficulty\t1", lines);
        Assert.Contains("int\tLanguage\t0", lines);
        NoExceptions();
    }

    [Fact]
    public void LaterRunReadsTheSavedStarsAndLanguage()
    {
        StartProgram();
        PlayerPrefs.SetInt("Chapter0Level0", 3);
        PlayerPrefs.SetInt("Language", 1);
        PlayerPrefs.Save();

        RestartProgram();

        Assert.Equal(3, InfoLoadManager.Instance.OurInfo.Chapters[0].Stars[0]);
        Assert.Equal(1, (int)LocalizationManager.currentLanguage);
    }
}

public class SceneLoadingTests : GameTest
{
    /// <summary>
    /// The sceneLoaded hook records each scene and, once the Loader scene arrives, takes the first
    /// child of the LoadingScreen object. Chapter 2 level 2 must load Level_1_2 after the loader.
    /// The keeper marked DontDestroyOnLoad must survive, while a plain object must be destroyed.
    /// </summary>
    [Fact]
    public void LevelLoadsThroughTheLoaderAndMenuLoadsAtOnce()
    {
        StartProgram();
        var loaded = new List<string>();
        GameObject loaderPicture = null;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            loaded.Add(scene.path);
            if (scene.name == "Loader")
            {
                loaderPicture = GameObject.FindGameObjectWithTag("LoadingScreen").transform.GetChild(0).gameObject;
            }
        };
        var switched = new List<string>();
        InfoLoadManager.OnLevelSwitchedDelegate = (c, l) => switched.Add(c + "/" + l);
        var keeper = new GameObject("Keeper");
        Object.DontDestroyOnLoad(keeper);
        var sceneObject = new GameObject("Gone");

        InfoLoadManager.Instance.LoadLevel(2, 2);
        Frames(30);

        Assert.Equal(new[] { "Loader", "Assets/Scenes/Chapter2/Level_1_2.unity" }, loaded);
        Assert.True(loaderPicture.activeSelf);
        Assert.Equal(new[] { "2/2" }, switched);
        Assert.True(keeper != null);
        Assert.True(sceneObject == null);
        Assert.True(InfoLoadManager.Instance != null);

        InfoLoadManager.Instance.LoadLevel(5, 10);
        Frames(30);
        Assert.Equal("Assets/Scenes/Chapter5/Level_boss.unity", ActiveScene);

        // Chapter and level -1 load the menu in a single frame. CurrentChapter keeps 5, and only
        // one InfoLoadManager exists.
        InfoLoadManager.Instance.LoadLevel(-1, -1);
        Frames(1);
        Assert.Equal(Scenes.MainMenu, ActiveScene);
        Assert.Equal(5, InfoLoadManager.Instance.CurrentChapter);
        Assert.Single(Object.FindObjectsOfType<InfoLoadManager>());
        NoExceptions();
    }

    [Fact]
    public void ReloadAndTrailerLoadTheirScenes()
    {
        StartProgram();
        InfoLoadManager.Instance.LoadLevel(1, 3);
        Frames(30);
        var marker = new GameObject("Marker");

        // A reload takes one frame and destroys objects of the old scene.
        InfoLoadManager.Instance.ReloadCurrentLevel();
        Frames(1);
        Assert.Equal("Assets/Scenes/Chapter1/Level_3.unity", ActiveScene);
        Assert.True(marker == null);

        InfoLoadManager.Instance.LoadTrailer();
        Frames(30);
        Assert.Equal(Scenes.Trailer, ActiveScene);
    }
}

public class ProgressTests : GameTest
{
    /// <summary>
    /// Chapter 1 level 2 is saved under Chapter0Level1. The later 1 must not overwrite the earlier
    /// 2.
    /// </summary>
    [Fact]
    public void LevelCompletedKeepsTheBestResult()
    {
        StartProgram();
        InfoLoadManager.Instance.CurrentChapter = 1;
        InfoLoadManager.Instance.CurrentLevel = 2;

        InfoLoadManager.Instance.LevelCompleted(2, 1);
        InfoLoadManager.Instance.LevelCompleted(1, 1);

        Assert.Contains("int\tChapter0Level1\t2", File.ReadAllLines(Path.Combine(SaveFolder, "PlayerPrefs.txt")));
    }

    /// <summary>
    /// galrorenCurrentChapter 2 reads Chapters[1]. Nine of its ten levels with a star are not
    /// enough, and the tenth makes it true.
    /// </summary>
    [Fact]
    public void AllLevelsCompleteNeedsAStarOnEveryLevel()
    {
        StartProgram();
        var info = InfoLoadManager.Instance;
        info.galrorenCurrentChapter = 2;
        for (int l = 0; l < 9; l++)
        {
            info.OurInfo.Chapters[1].Stars[l] = 1;
        }
        Assert.False(info.AllLevelsComplete());
        info.OurInfo.Chapters[1].Stars[9] = 3;
        Assert.True(info.AllLevelsComplete());
    }
}

public class LocalizationTests : GameTest
{
    [Fact]
    public void TextFollowsTheCurrentLanguage()
    {
        Assert.Equal("Village", LocalizationManager.GetLocalizedText("Village"));
        LocalizationManager.currentLanguage = LocalizationManager.Languages.Українська;
        Assert.Equal("Село", LocalizationManager.GetLocalizedText("Village"));
    }
}
