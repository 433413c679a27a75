using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh world with its own save folder and the example's scenes registered,
/// as the program does at its start.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SaveFolder;

    protected GameTest()
    {
        SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = SaveFolder;
        Engine.Reset();
        ForgetGameStatics();
        Scenes.Register();
    }

    /// <summary>The game's static state as a new run of the program has it.</summary>
    private static void ForgetGameStatics()
    {
        GALRORENCheater.immortality = false;
        LocalizationManager.currentLanguage = LocalizationManager.Languages.English;
        InfoLoadManager.OnLevelSwitchDelegate = null;
        InfoLoadManager.OnLevelSwitchedDelegate = null;
        InfoLoadManager.OnLevelFinishedDelegate = null;
        GALROREN.Controllers.GALRORENControllerPC.player = null;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(SaveFolder))
        {
            Directory.Delete(SaveFolder, true);
        }
    }

    /// <summary>Loads the main menu as the program's start does and runs its first frame.</summary>
    protected void StartProgram()
    {
        SceneManager.LoadScene(Scenes.MainMenu);
        Engine.RunFrame();
    }

    /// <summary>A later run of the program: the world is cleared and the saves read again.</summary>
    protected void RestartProgram()
    {
        Engine.Shutdown();
        Engine.Reset();
        ForgetGameStatics();
        Scenes.Register();
        StartProgram();
    }

    protected static void Frames(int count)
    {
        Engine.Step(count);
    }

    /// <summary>Runs frames until done holds, for at most that many seconds; whether it holds.</summary>
    protected static bool RunUntil(Func<bool> done, float seconds = 20)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
        {
            Engine.RunFrame();
        }
        return done();
    }

    protected static string ActiveScene
    {
        get { return SceneManager.GetActiveScene().path; }
    }

    protected static void NoExceptions()
    {
        Assert.Empty(Engine.Exceptions);
    }
}
