using System.Collections.Generic;
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.FSM;
using Assets.Scripts.NPC;
using UnityEngine;

/// <summary>
/// Records what a respawn needs and brings it back. The flag picks one of two records: false is the
/// respawn point (a checkpoint, each third of a boss's health, the start of a boss fight) that a
/// death loads; true keeps the entry of a boss arena, saved beside it when the fight begins.
/// </summary>
public class SaveLoadMenu : MonoBehaviour
{
    private class SavedState
    {
        public Vector3 Position;
        public int Beans;
    }

    public static SaveLoadMenu Instance;

    private readonly Dictionary<bool, SavedState> _saves = new Dictionary<bool, SavedState>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Records the player's start position and beans.
    /// </summary>
    public void SaveGame(bool arenaEntry)
    {
        FSMCharacterControl player = FSMCharacterControl.Instance;
        _saves[arenaEntry] = new SavedState { Position = player.StartPosition, Beans = player.Beans };
    }

    /// <summary>
    /// Puts the player, idle, at the recorded place with the recorded beans (without a record: at
    /// the start position with no beans), then lets each boss and the boss bar return to their
    /// checkpoint.
    /// </summary>
    public void LoadGame(bool arenaEntry)
    {
        FSMCharacterControl player = FSMCharacterControl.Instance;
        SavedState save;
        if (!_saves.TryGetValue(arenaEntry, out save))
        {
            save = new SavedState { Position = player.StartPosition };
        }
        player.Transform.SetParent(null, true);
        player.Transform.position = save.Position;
        player.StartPosition = save.Position;
        player.Velocity = Vector3.zero;
        player.Controller.velocity = Vector3.zero;
        player.NotGroundedTime = 0;
        player.Beans = save.Beans;
        player.SetTransition(Transition.CharacterIdle);

        foreach (DarkWoodBoss boss in FindObjectsOfType<DarkWoodBoss>())
        {
            boss.CheckpointActivation();
        }
        foreach (Village_Boss_NPC boss in FindObjectsOfType<Village_Boss_NPC>())
        {
            boss.CheckpointActivation();
        }
        foreach (WinterBoss boss in FindObjectsOfType<WinterBoss>())
        {
            boss.CheckpointActivation();
        }
        if (UIController.Instance != null)
        {
            UIController.Instance.CheckpointActivation();
        }
    }
}
