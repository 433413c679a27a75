// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): no picture is decoded; a video "plays"
// for its length (a placeholder 1 s unless the host sets it), then stops and raises loopPointReached.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [NonSerialized]
        private bool _playing;
        [NonSerialized]
        private double _time;

        /// <summary>Raised when playback reaches the end of the video.</summary>
        public event EventHandler loopPointReached;

        public RenderTexture targetTexture { get; set; }

        /// <summary>The video's length in seconds; the setter is the host side (the video is art).</summary>
        public double length { get; set; } = 1.0;

        /// <summary>Seconds played.</summary>
        public double time { get { return _time; } }

        /// <summary>As in Unity, a disabled or inactive player is not playing.</summary>
        public bool isPlaying { get { return _playing && isActiveAndEnabled; } }

        /// <summary>Starts playback, or goes on if it is already playing.</summary>
        public void Play()
        {
            _playing = true;
        }

        /// <summary>Stops playback and goes back to the start.</summary>
        public void Stop()
        {
            _playing = false;
            _time = 0;
        }

        internal override void EngineDisable()
        {
            Stop();
        }

        /// <summary>Video runs on real time, as in Unity: Time.timeScale does not slow it.</summary>
        internal override void EngineUpdate()
        {
            if (!_playing)
            {
                return;
            }
            _time += Time.unscaledDeltaTime;
            if (_time < length)
            {
                return;
            }
            Stop();
            try
            {
                loopPointReached?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
