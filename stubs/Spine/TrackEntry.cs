// Stand-in for Spine.TrackEntry (Spine runtime 3.7): one animation playing on a track of an AnimationState, with its times and callbacks.
namespace Spine
{
    public class TrackEntry
    {
        public readonly Animation animation;
        public readonly int trackIndex;
        public float timeScale = 1f;
        public float alpha = 1f;

        /// <summary>Seconds over which this entry mixes in from the one it replaced; the replaced
        /// entry ends when they have passed.</summary>
        public float mixDuration;

        internal bool loop;
        internal float trackTime;
        internal float mixTime;
        internal float attachmentThreshold;
        internal TrackEntry mixingFrom;

        // The track and animation times at the last apply (-1 before the first), and at this one.
        internal float trackLast = -1f;
        internal float nextTrackLast = -1f;
        internal float animationLast = -1f;
        internal float nextAnimationLast = -1f;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            this.trackIndex = trackIndex;
            this.animation = animation;
            this.loop = loop;
        }

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;

        public Animation Animation { get { return animation; } }
        public int TrackIndex { get { return trackIndex; } }
        public float TimeScale { get { return timeScale; } set { timeScale = value; } }
        public float Alpha { get { return alpha; } set { alpha = value; } }
        public float MixDuration { get { return mixDuration; } set { mixDuration = value; } }
        public float AttachmentThreshold { get { return attachmentThreshold; } set { attachmentThreshold = value; } }

        /// <summary>Whether the entry has played its animation through at least once.</summary>
        public bool IsComplete { get { return trackTime >= animation.Duration; } }

        /// <summary>The time into the animation: wrapped round for a loop, held at the end otherwise.</summary>
        public float AnimationTime
        {
            get
            {
                float duration = animation.Duration;
                if (loop)
                {
                    return duration == 0 ? 0 : trackTime % duration;
                }
                return System.Math.Min(trackTime, duration);
            }
        }

        internal void OnStart()
        {
            Start?.Invoke(this);
        }

        internal void OnEnd()
        {
            End?.Invoke(this);
        }

        internal void OnComplete()
        {
            Complete?.Invoke(this);
        }

        public override string ToString()
        {
            return animation.name;
        }
    }
}
