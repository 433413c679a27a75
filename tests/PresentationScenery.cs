using System;
using UnityEngine;

/// <summary>
/// Level 1-1 laid out as the example lays it, with the objects a test lays out before the example's
/// (their scripts then update before the player's) and after them.
/// </summary>
public static class PresentationScenery
{
    public static void StartLevel(Action after, Action before = null)
    {
        Engine.RegisterScene(new InfoLoadManager().GetLink(1, 1), () =>
        {
            before?.Invoke();
            Scenes.LevelScene();
            after();
        });
        Scenes.StartLevel(1, 1);
    }
}
