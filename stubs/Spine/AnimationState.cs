// Stand-in for Spine.AnimationState (Spine runtime 3.7): tracks of animations whose time advances, with Start, Interrupt, End, Complete and keyed events fired as it passes them.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        private readonly SkeletonData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private readonly List<Action> queue = new List<Action>();
        private readonly List<Event> fired = new List<Event>();
        private bool draining;

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Interrupt;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>Plays the animation on the track from its start. The entry it replaces is
        /// interrupted now and ends once the new entry's mixDuration has passed (two updates when it
        /// is 0); an entry replaced before it was ever applied ends at once.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation animation = data.GetAnimation(animationName);
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            TrackEntry from = tracks[trackIndex];
            bool interrupt = true;
            if (from != null && from.nextTrackLast == -1f)
            {
                QueueInterrupt(from);
                QueueEnd(from);
                from = from.mixingFrom;
                interrupt = false;
            }
            var entry = new TrackEntry(trackIndex, animation, loop);
            tracks[trackIndex] = entry;
            if (from != null)
            {
                if (interrupt)
                {
                    QueueInterrupt(from);
                }
                entry.mixingFrom = from;
            }
            queue.Add(() =>
            {
                entry.OnStart();
                Start?.Invoke(entry);
            });
            Drain();
            return entry;
        }

        /// <summary>Empties the track; its entry, and any it was still mixing from, end now.</summary>
        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
            {
                return;
            }
            tracks[trackIndex] = null;
            for (TrackEntry entry = current, from; entry != null; entry = from)
            {
                from = entry.mixingFrom;
                entry.mixingFrom = null;
                QueueEnd(entry);
            }
            Drain();
        }

        /// <summary>Advances each track's time by delta times its entry's timeScale, and ends the
        /// entries whose mix out is over.</summary>
        public void Update(float delta)
        {
            foreach (TrackEntry current in tracks)
            {
                if (current == null)
                {
                    continue;
                }
                current.animationLast = current.nextAnimationLast;
                current.trackLast = current.nextTrackLast;
                if (current.mixingFrom != null)
                {
                    UpdateMixingFrom(current, delta);
                }
                current.trackTime += delta * current.timeScale;
            }
            Drain();
        }

        private void UpdateMixingFrom(TrackEntry to, float delta)
        {
            TrackEntry from = to.mixingFrom;
            if (from.mixingFrom != null)
            {
                UpdateMixingFrom(from, delta);
            }
            from.animationLast = from.nextAnimationLast;
            from.trackLast = from.nextTrackLast;
            // The mix must have been applied once before the entry mixed from is let go.
            if (to.mixTime > 0 && to.mixTime >= to.mixDuration)
            {
                to.mixingFrom = from.mixingFrom;
                QueueEnd(from);
                return;
            }
            from.trackTime += delta * from.timeScale;
            to.mixTime += delta;
        }

        /// <summary>Spine's Apply poses the skeleton and fires what the time since the last apply
        /// passed; with no pose here, it fires the Complete and keyed events.</summary>
        internal void Apply()
        {
            foreach (TrackEntry current in tracks)
            {
                if (current == null)
                {
                    continue;
                }
                if (current.mixingFrom != null)
                {
                    ApplyMixingFrom(current);
                }
                ApplyEntry(current, true, true);
            }
            Drain();
        }

        /// <summary>An entry being mixed out fires no keyed events; it may still complete while a mix
        /// with a duration lasts.</summary>
        private void ApplyMixingFrom(TrackEntry to)
        {
            TrackEntry from = to.mixingFrom;
            if (from.mixingFrom != null)
            {
                ApplyMixingFrom(from);
            }
            ApplyEntry(from, false, to.mixDuration > 0);
        }

        private void ApplyEntry(TrackEntry entry, bool keyedEvents, bool completes)
        {
            float animationTime = entry.AnimationTime;
            float duration = entry.animation.Duration;
            float trackLastWrapped = entry.trackLast % duration;
            fired.Clear();
            if (keyedEvents)
            {
                entry.animation.CollectEvents(entry.animationLast, animationTime, fired);
            }
            // Events up to the end of the loop the last apply was in, then Complete, then the rest.
            int i = 0;
            for (; i < fired.Count && fired[i].Time >= trackLastWrapped; i++)
            {
                if (fired[i].Time <= duration)
                {
                    QueueEvent(entry, fired[i]);
                }
            }
            bool complete = entry.loop
                ? duration == 0 || trackLastWrapped > entry.trackTime % duration
                : animationTime >= duration && entry.animationLast < duration;
            if (completes && complete)
            {
                queue.Add(() =>
                {
                    entry.OnComplete();
                    Complete?.Invoke(entry);
                });
            }
            for (; i < fired.Count; i++)
            {
                QueueEvent(entry, fired[i]);
            }
            entry.nextAnimationLast = animationTime;
            entry.nextTrackLast = entry.trackTime;
        }

        private void QueueEvent(TrackEntry entry, Event e)
        {
            queue.Add(() => Event?.Invoke(entry, e));
        }

        private void QueueInterrupt(TrackEntry entry)
        {
            queue.Add(() => Interrupt?.Invoke(entry));
        }

        private void QueueEnd(TrackEntry entry)
        {
            queue.Add(() =>
            {
                entry.OnEnd();
                End?.Invoke(entry);
            });
        }

        /// <summary>Calls the queued callbacks in order, the entry's own before the state's. Callbacks
        /// queued by a handler (a SetAnimation inside Complete) run in the same pass, after the ones
        /// queued before them.</summary>
        private void Drain()
        {
            if (draining)
            {
                return;
            }
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    queue[i]();
                }
            }
            finally
            {
                queue.Clear();
                draining = false;
            }
        }
    }
}
