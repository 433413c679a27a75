// Stand-in for UnityEngine.AudioSource (Unity engine): no sound is made; a clip "plays" for its
// length divided by the pitch, then stops, or starts over when looping.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [NonSerialized]
        private bool _playing;
        [NonSerialized]
        private float _time;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;

        /// <summary>As in Unity, a disabled or inactive source is not playing.</summary>
        public bool isPlaying { get { return _playing && isActiveAndEnabled; } }

        /// <summary>Starts the clip from the beginning; nothing plays without a clip.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            _time = 0f;
            _playing = clip != null;
        }

        public void Stop()
        {
            _playing = false;
            _time = 0f;
        }

        /// <summary>As in Unity, a source that is switched off stops.</summary>
        internal override void EngineDisable()
        {
            Stop();
        }

        /// <summary>Sound runs on real time, as in Unity: Time.timeScale does not slow it.</summary>
        internal override void EngineUpdate()
        {
            if (!_playing)
            {
                return;
            }
            if (clip == null)
            {
                Stop();
                return;
            }
            _time += Time.unscaledDeltaTime * pitch;
            if (_time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    _time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
