using UnityEngine;

namespace Assets.Scripts.Audio
{
    /// <summary>
    /// The one audio object of the game, kept across scene loads; the music (MusicObject) and the
    /// sounds of events without an owner play on it.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager Instance;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }
    }
}
