using UnityEngine;

public static partial class Scenes
{
    /// <summary>A level: the player, the camera, the map, the HUD and the level's objects.</summary>
    public static void LevelScene()
    {
    }
}
