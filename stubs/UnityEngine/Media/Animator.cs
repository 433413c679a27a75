// Stand-in for UnityEngine.Animator (Unity engine): no controller is evaluated; it records the
// states played, and runs the current state's time at its speed. A trigger plays the state of its
// name. Clips are art: the host may give a state a length and animation
// events, which call the named method on the object's scripts as the state's time passes them,
// and a default state that plays whenever the animator is enabled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2,
    }

    public class Animator : Behaviour
    {
        /// <summary>Host side: a state's length in seconds and its events (time, method name).</summary>
        [Serializable]
        public class Clip
        {
            public string State;
            public float Length;
            public List<KeyValuePair<float, string>> Events = new List<KeyValuePair<float, string>>();
        }

        [NonSerialized]
        private readonly List<string> _playedStates = new List<string>();
        [NonSerialized]
        private float _speed = 1f;
        [NonSerialized]
        private float _time;
        [NonSerialized]
        private float _eventsFiredUpTo;
        private List<Clip> _clips = new List<Clip>();

        /// <summary>Host side: the state played each time the animator is enabled.</summary>
        public string DefaultState { get; set; }

        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>Playback speed; Unity does not save it with the object.</summary>
        public float speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        /// <summary>Host side: every state entered, in order (a Play that continues the state
        /// already playing adds nothing).</summary>
        public IReadOnlyList<string> PlayedStates { get { return _playedStates; } }

        /// <summary>Host side: the state playing now, or null before the first Play.</summary>
        [field: NonSerialized]
        public string CurrentState { get; private set; }

        /// <summary>Host side: the layer of the last Play (-1: the first layer that has the state).</summary>
        [field: NonSerialized]
        public int CurrentLayer { get; private set; }

        /// <summary>Host side: how far the current state has run, in state lengths (a state without
        /// a clip is a placeholder 1 s long).</summary>
        public float CurrentNormalizedTime
        {
            get { return _time / StateLength(CurrentState); }
        }

        /// <summary>Host side: gives a state its length and events (time in seconds, method name).</summary>
        public void SetClip(string state, float length, params KeyValuePair<float, string>[] events)
        {
            _clips.RemoveAll(c => c.State == state);
            _clips.Add(new Clip { State = state, Length = length, Events = events.ToList() });
        }

        private Clip ClipOf(string state)
        {
            return _clips.FirstOrDefault(c => c.State == state);
        }

        private float StateLength(string state)
        {
            Clip clip = ClipOf(state);
            return clip != null && clip.Length > 0 ? clip.Length : 1f;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        /// <summary>As in Unity, without a normalized time a state that is already playing goes on
        /// from where it is; any other state starts from the beginning.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateName == CurrentState)
                {
                    return;
                }
                normalizedTime = 0f;
            }
            CurrentState = stateName;
            CurrentLayer = layer;
            _time = normalizedTime * StateLength(stateName);
            _eventsFiredUpTo = _time - 1e-6f;
            _playedStates.Add(stateName);
        }

        public void SetTrigger(string name)
        {
            if (ClipOf(name) != null)
            {
                Play(name, -1, 0f);
            }
        }

        internal override void EngineEnable()
        {
            if (DefaultState != null)
            {
                Play(DefaultState, -1, 0f);
            }
        }

        internal override void EngineUpdate()
        {
            if (CurrentState == null)
            {
                return;
            }
            _time += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * _speed;
            Clip clip = ClipOf(CurrentState);
            if (clip == null)
            {
                return;
            }
            string state = CurrentState;
            foreach (var e in clip.Events.Where(e => e.Key > _eventsFiredUpTo && e.Key <= _time).OrderBy(e => e.Key).ToList())
            {
                _eventsFiredUpTo = e.Key;
                foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
                {
                    if (!destroyed && gameObject.activeInHierarchy)
                    {
                        Messages.Send(script, e.Value);
                    }
                }
                if (CurrentState != state)
                {
                    return;
                }
            }
        }
    }
}
