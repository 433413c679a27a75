using System;
using Assets.Scripts.Audio;
using UnityEngine;

/// <summary>
/// Plays a sound by name on a non-looping AudioSource of its owner: the object given to Initialize, else the
/// AudioManager's object (an event set up in the inspector is never initialized). The clip is
/// Resources/Sounds/ followed by the name; with randomSuffix a number from randomFrom to randomTo,
/// both included, is appended to the name.
/// </summary>
[Serializable]
public class SoundAdditionalEvent
{
    private GameObject _owner;

    public void Initialize(GameObject owner)
    {
        _owner = owner;
    }

    public void Invoke(string soundName, bool randomSuffix = false, int randomFrom = 0, int randomTo = 0)
    {
        GameObject owner = SoundOwner(_owner);
        if (owner == null)
        {
            return;
        }
        if (randomSuffix)
        {
            soundName += UnityEngine.Random.Range(randomFrom, randomTo + 1);
        }
        AudioSource source = null;
        foreach (AudioSource candidate in owner.GetComponents<AudioSource>())
        {
            if (!candidate.loop)
            {
                source = candidate;
                break;
            }
        }
        if (source == null)
        {
            source = owner.AddComponent<AudioSource>();
        }
        source.clip = Resources.Load<AudioClip>("Sounds/" + soundName);
        source.Play();
    }

    /// <summary>
    /// The object the sounds of an event play on.
    /// </summary>
    public static GameObject SoundOwner(GameObject owner)
    {
        if (owner != null)
        {
            return owner;
        }
        return AudioManager.Instance != null ? AudioManager.Instance.gameObject : null;
    }
}
