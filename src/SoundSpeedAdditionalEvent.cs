using System;
using UnityEngine;

/// <summary>
/// Sets the speed (pitch) of a looping sound that a SoundLoopAdditionalEvent started on the same
/// owner.
/// </summary>
[Serializable]
public class SoundSpeedAdditionalEvent
{
    private GameObject _owner;

    public void Initialize(GameObject owner)
    {
        _owner = owner;
    }

    public void Invoke(string soundName, float speed)
    {
        GameObject owner = SoundAdditionalEvent.SoundOwner(_owner);
        AudioSource source = owner == null ? null : SoundLoopAdditionalEvent.LoopSource(owner, soundName);
        if (source != null)
        {
            source.pitch = speed;
        }
    }
}
