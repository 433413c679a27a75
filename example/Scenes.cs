using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scenes of the game as the host lays them out: what the engine would load from the scene
/// files. Each method creates a scene's objects and sets their inspector fields.
/// </summary>
public static partial class Scenes
{
    public const string MainMenu = "MainMenu";
    public const string Loader = "Loader";
    public const string Trailer = "Assets/Scenes/Trailer.unity";

    /// <summary>Every scene InfoLoadManager can load.</summary>
    public static void Register()
    {
        Engine.RegisterScene(MainMenu, MenuScene);
        Engine.RegisterScene(Loader, LoaderScene);
        Engine.RegisterScene(Trailer, TrailerScene);
        var links = new InfoLoadManager();
        for (int chapter = 1; chapter <= 5; chapter++)
        {
            for (int level = 1; level <= 10; level++)
            {
                Engine.RegisterScene(links.GetLink(chapter, level), LevelScene);
            }
        }
    }

    public static void LoaderScene()
    {
        var screen = new GameObject("LoadingScreen") { tag = "LoadingScreen" };
        var picture = new GameObject("Picture");
        picture.transform.SetParent(screen.transform);
        picture.SetActive(false);
    }
}
