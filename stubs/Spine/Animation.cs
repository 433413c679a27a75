// Stand-in for Spine.Animation, Spine.Event and Spine.EventData (Spine runtime 3.7): an animation's name, length and keyed events.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public readonly string name;

        /// <summary>The keyed events, in time order.</summary>
        internal readonly List<Event> events = new List<Event>();

        public Animation(string name, float duration)
        {
            this.name = name;
            Duration = duration;
        }

        public string Name { get { return name; } }

        /// <summary>The length in seconds.</summary>
        public float Duration { get; set; }

        /// <summary>Host side: keys an event at a time in seconds from the animation's start; returns
        /// the animation, so that calls chain.</summary>
        public Animation AddEvent(float time, string eventName, int intValue = 0, float floatValue = 0f, string stringValue = null)
        {
            var e = new Event(time, new EventData(eventName)) { Int = intValue, Float = floatValue, String = stringValue };
            events.Insert(events.FindLastIndex(k => k.Time <= time) + 1, e);
            return this;
        }

        /// <summary>Adds the events keyed after lastTime up to and including time; when time has wrapped
        /// round a loop (lastTime > time), those to the end and then those from the start.</summary>
        internal void CollectEvents(float lastTime, float time, List<Event> fired)
        {
            if (lastTime > time)
            {
                CollectEvents(lastTime, float.MaxValue, fired);
                lastTime = -1f;
            }
            foreach (Event e in events)
            {
                if (e.Time > lastTime && e.Time <= time)
                {
                    fired.Add(e);
                }
            }
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class Event
    {
        public readonly EventData data;

        public Event(float time, EventData data)
        {
            Time = time;
            this.data = data;
        }

        public EventData Data { get { return data; } }
        public float Time { get; private set; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public override string ToString()
        {
            return data.name;
        }
    }

    public class EventData
    {
        public readonly string name;

        public EventData(string name)
        {
            this.name = name;
        }

        public string Name { get { return name; } }

        public override string ToString()
        {
            return name;
        }
    }
}
