using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Audio
{
    /// <summary>
    /// Plays the music on its own AudioSource: the music starts again at full volume with each level
    /// switch (the menu included), the boss music plays on request, and the music fades out.
    /// </summary>
    public class MusicObject : MonoBehaviour
    {
        public AudioSource MusicSource;
        public AudioClip Music;
        public AudioClip BossFightMusic;
        public float Volume = 1f;

        private void Awake()
        {
            if (MusicSource == null)
            {
                MusicSource = gameObject.AddComponent<AudioSource>();
            }
            MusicSource.loop = true;
            InfoLoadManager.OnLevelSwitchedDelegate += PlayMusic;
        }

        private void OnDestroy()
        {
            InfoLoadManager.OnLevelSwitchedDelegate -= PlayMusic;
        }

        private void PlayMusic(int chapter, int level)
        {
            StopCoroutine("Mute");
            MusicSource.clip = Music;
            MusicSource.volume = Volume;
            if (Music != null)
            {
                MusicSource.Play();
            }
        }

        public void SetBossFightMusic()
        {
            StopCoroutine("Mute");
            MusicSource.clip = BossFightMusic;
            MusicSource.volume = Volume;
            MusicSource.Play();
        }

        /// <summary>
        /// Lowers the volume to silence over time seconds (real time, so a paused game fades too).
        /// </summary>
        public void MuteMusicInTime(float time)
        {
            StopCoroutine("Mute");
            StartCoroutine("Mute", time);
        }

        private IEnumerator Mute(float time)
        {
            float start = MusicSource.volume;
            float passed = 0f;
            while (passed < time)
            {
                passed += Time.unscaledDeltaTime;
                MusicSource.volume = Mathf.Lerp(start, 0f, passed / time);
                yield return null;
            }
            MusicSource.volume = 0f;
        }
    }
}
