using System;
using Assets.Scripts.AdditionalObjects;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.NPC;
using UnityEngine;

/// <summary>
/// Levels as the host lays them out for issues 8 and 9: the example's level scene plus the scenery a
/// test adds, reached from the program's start with a chosen difficulty.
/// </summary>
public static class LevelScenery
{
    public static FSMCharacterControl Player { get { return FSMCharacterControl.Instance; } }

    public static UIController Ui { get { return UIController.Instance; } }

    /// <summary>Starts the program, sets the difficulty in the menu, then plays the level laid out
    /// as the example's plus scenery.</summary>
    public static void StartLevel(int chapter, int level, int difficulty = 1, Action scenery = null)
    {
        if (scenery != null)
        {
            Engine.RegisterScene(new InfoLoadManager().GetLink(chapter, level), () => { Scenes.LevelScene(); scenery(); });
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.MainMenu);
        Engine.RunFrame();
        InfoLoadManager.Instance.OurInfo.Difficulty = difficulty;
        Scenes.StartLevel(chapter, level);
    }

    /// <summary>A trigger box with a tag, on a layer when one is named.</summary>
    public static GameObject Zone(string tag, float x, float y, float width, float height, string layer = null)
    {
        var box = Build.With<BoxCollider2D>(tag);
        box.gameObject.tag = tag;
        box.isTrigger = true;
        box.size = new Vector2(width, height);
        box.transform.position = new Vector3(x, y, 0);
        if (layer != null)
        {
            box.gameObject.layer = LayerMask.NameToLayer(layer);
        }
        return box.gameObject;
    }

    /// <summary>EnemyScenery's golem at x, keeping to its spot, of the given kind and hit points.</summary>
    public static Wasteland_Golem_Large Golem(float x, NPCtype type, int hitPoints)
    {
        var golem = EnemyScenery.Golem(x, false, new Vector3(x, 0));
        golem.Type = type;
        golem.HitPoints = hitPoints;
        return golem;
    }

    /// <summary>A lever at x that works a door (a solid box with DoorOpenedByAction) at doorX.</summary>
    public static InteractableObj Lever(float x, float doorX)
    {
        var door = Build.Object("Door", null, typeof(BoxCollider2D), typeof(Animator), typeof(DoorOpenedByAction)).GetComponent<DoorOpenedByAction>();
        door.transform.position = new Vector3(doorX, 1.5f, 0);
        door.GetComponent<BoxCollider2D>().size = new Vector2(1, 3);
        door.DoorCollider = door.GetComponent<BoxCollider2D>();
        door.Animator = door.GetComponent<Animator>();
        var lever = Zone("Interactable Objects", x, 1, 1, 2).AddComponent<InteractableObj>();
        lever.AttachedObject = door.gameObject;
        lever.Animator = lever.gameObject.AddComponent<Animator>();
        return lever;
    }

    /// <summary>Holds the horizontal axis until the player passes x (or time stops, or seconds run
    /// out).</summary>
    public static void RunTo(float x, float seconds = 5)
    {
        float direction = Mathf.Sign(x - Player.Transform.position.x);
        Input.SetAxis("Horizontal", direction);
        for (int i = 0; i < seconds * 60 && (Player.Transform.position.x - x) * direction < 0 && Time.timeScale > 0; i++)
        {
            Engine.RunFrame();
        }
        Input.SetAxis("Horizontal", 0);
        Engine.Step(20);
    }

    /// <summary>One hit; then the death clip plays to its end.</summary>
    public static void Die()
    {
        Player.ApplyDamage(1);
        Engine.RunSeconds(1.5f);
    }

    public static string Clip(int track = 0)
    {
        var entry = Player.AnimationSystem.AnimationState.GetCurrent(track);
        return entry == null ? null : entry.animation.name;
    }
}
