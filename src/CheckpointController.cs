using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The checkpoints of the older player controller: the last checkpoint reached (the controller's
/// start position then) and the souls taken since it.
/// </summary>
public class CheckpointController : MonoBehaviour
{
    public static CheckpointController Instance;

    [HideInInspector]
    public Vector3 LastCheckpoint;

    /// <summary>
    /// Where each soul taken since the last checkpoint was.
    /// </summary>
    [HideInInspector]
    public List<Vector3> SoulsSinceCheckpoint = new List<Vector3>();

    private void Awake()
    {
        Instance = this;
    }

    public void CheckpointReached()
    {
        CharacterControl character = FindObjectOfType<CharacterControl>();
        if (character != null)
        {
            LastCheckpoint = character.StartPosition;
        }
        SoulsSinceCheckpoint.Clear();
    }

    public void RegisterCollectedSoul(GameObject soul)
    {
        SoulsSinceCheckpoint.Add(soul.transform.position);
    }
}
