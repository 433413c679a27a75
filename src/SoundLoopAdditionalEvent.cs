using System;
using UnityEngine;

/// <summary>
/// Starts or stops a looping sound by name. Each sound loops on its own AudioSource of the owner
/// (see SoundAdditionalEvent), so several loops can play at once.
/// </summary>
[Serializable]
public class SoundLoopAdditionalEvent
{
    private GameObject _owner;

    public void Initialize(GameObject owner)
    {
        _owner = owner;
    }

    public void Invoke(string soundName, bool play)
    {
        GameObject owner = SoundAdditionalEvent.SoundOwner(_owner);
        if (owner == null)
        {
            return;
        }
        AudioSource source = LoopSource(owner, soundName);
        if (play)
        {
            if (source == null)
            {
                source = owner.AddComponent<AudioSource>();
                source.clip = Resources.Load<AudioClip>("Sounds/" + soundName);
                source.loop = true;
            }
            if (!source.isPlaying)
            {
                source.Play();
            }
        }
        else if (source != null)
        {
            source.Stop();
        }
    }

    /// <summary>
    /// The looping source that plays that sound on the owner, if there is one.
    /// </summary>
    public static AudioSource LoopSource(GameObject owner, string soundName)
    {
        foreach (AudioSource source in owner.GetComponents<AudioSource>())
        {
            if (source.loop && source.clip != null && source.clip.name == soundName)
            {
                return source;
            }
        }
        return null;
    }
}
