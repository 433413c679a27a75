/*
 * Plays one of two clips on a shared AudioSource; assigning the clip first replaces whatever that
 * source was playing.
 */
using UnityEngine;


public class GALRORENSoundHandler : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip companySound;
    public AudioClip gameSound;


    public void PlayCompanySound()
    {
        audioSource.clip = companySound;
        audioSource.Play();
    }

    public void PlayGameSound()
    {
        audioSource.clip = gameSound;
        audioSource.Play();
    }
}
