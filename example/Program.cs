using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Scripts.CharacterControlling;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The host: registers the scenes, loads the main menu and runs frames from standard input, one
/// step a line: "30 Horizontal=1" holds an axis for 30 frames, "1 Jump" presses a button for one
/// frame, "1 key=Escape" presses a key, "click Name" invokes that object's Button, "60" waits
/// 60 frames. Prints the game's log and, at the end, the state of the game.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Engine.LogWriter = Console.WriteLine;
        Scenes.Register();
        SceneManager.LoadScene(Scenes.MainMenu);
        Engine.RunFrame();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            RunStep(line.Trim());
        }
        Engine.Shutdown();
        Console.WriteLine(Status());
    }

    public static void RunStep(string line)
    {
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        if (line.StartsWith("click "))
        {
            Click(line.Substring(6).Trim());
            Engine.RunFrame();
            return;
        }
        string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int frames = int.Parse(parts[0], CultureInfo.InvariantCulture);
        foreach (string input in parts.Skip(1))
        {
            Press(input, true);
        }
        for (int i = 0; i < frames && !Engine.QuitRequested; i++)
        {
            Engine.RunFrame();
        }
        foreach (string input in parts.Skip(1))
        {
            Press(input, false);
        }
    }

    private static void Press(string input, bool down)
    {
        int eq = input.IndexOf('=');
        if (input.StartsWith("key="))
        {
            Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), input.Substring(4)), down);
        }
        else if (eq > 0)
        {
            Input.SetAxis(input.Substring(0, eq), down ? float.Parse(input.Substring(eq + 1), CultureInfo.InvariantCulture) : 0f);
        }
        else
        {
            Input.SetButton(input, down);
        }
    }

    /// <summary>Invokes what the event system would on a click of that object's Button.</summary>
    public static void Click(string objectName)
    {
        GameObject target = GameObject.Find(objectName);
        if (target == null || !Pointer.Click(target))
        {
            Console.WriteLine("click: nothing to click named " + objectName);
        }
    }

    /// <summary>The scene, and the player's state, position, lives and souls when there is a player.</summary>
    public static string Status()
    {
        string status = "scene: " + SceneManager.GetActiveScene().path;
        FSMCharacterControl player = FSMCharacterControl.Instance;
        if (player != null && player.Fsm != null)
        {
            Vector3 p = player.Transform.position;
            status += string.Format(CultureInfo.InvariantCulture, "; player: {0} at ({1:F2}, {2:F2}); lives: {3}; souls: {4}",
                player.Fsm.CurrentStateID, p.x, p.y, player.Lives, UIController.Instance == null ? "-" : UIController.Instance.SoulsText.text);
        }
        return status;
    }
}
