using Assets.Scripts.CharacterControlling;
using UnityEngine;

/// <summary>
/// What the player tests add to the level scene, as a level's scene file would hold it.
/// </summary>
public static class PlayerScenery
{
    /// <summary>A box collider at (x, y): a trigger, or solid ground on the layer "Map".</summary>
    public static GameObject Box(string name, float x, float y, float w, float h, bool trigger = true, string tag = null)
    {
        var box = Build.With<BoxCollider2D>(name);
        box.isTrigger = trigger;
        box.size = new Vector2(w, h);
        box.transform.position = new Vector3(x, y);
        if (!trigger)
        {
            box.gameObject.layer = LayerMask.NameToLayer("Map");
        }
        if (tag != null)
        {
            box.tag = tag;
        }
        return box.gameObject;
    }

    /// <summary>A block 2 high from x -8 to -4, the player standing on it at x -6.</summary>
    public static void Platform()
    {
        Scenes.Ground(-8, 0, 4, 2);
        FSMCharacterControl.Instance.Transform.position = new Vector3(-6, 2 + Scenes.StandHeight);
    }
}
