using UnityEngine;

public static partial class Scenes
{
    /// <summary>The main menu: InfoLoadManager and the menu canvas.</summary>
    public static void MenuScene()
    {
        var manager = new GameObject("InfoLoadManager").AddComponent<InfoLoadManager>();
        manager.MainMenu = MainMenu;
    }

    /// <summary>The trailer: TrailerVideo with its video player and subtitles.</summary>
    public static void TrailerScene()
    {
    }
}
