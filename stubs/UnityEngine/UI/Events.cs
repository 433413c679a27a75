// Stand-in for UnityEngine.Events (Unity engine): UnityEvent and UnityEvent<T0>, whose listeners are
// kept as delegates; a listener the host adds stands for one set in the inspector.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>Plain delegates, so Instantiate copies them and points those whose target lies in
        /// the copied hierarchy at the copies.</summary>
        private List<Delegate> _calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            _calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            _calls.RemoveAll(c => c.Equals(call));
        }

        /// <summary>The listeners as they are when the event is raised; as in Unity, one whose target
        /// object has been destroyed is skipped.</summary>
        protected IEnumerable<T> Calls<T>() where T : Delegate
        {
            foreach (Delegate call in _calls.ToArray())
            {
                var target = call.Target as Object;
                if (ReferenceEquals(target, null) || target != null)
                {
                    yield return (T)call;
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Calls<UnityAction>())
            {
                call();
            }
        }
    }

    /// <summary>Abstract as in Unity 2018: a serialized event with an argument is a [Serializable]
    /// subclass, e.g. <c>class IntEvent : UnityEvent&lt;int&gt; {}</c>.</summary>
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls<UnityAction<T0>>())
            {
                call(arg0);
            }
        }
    }
}
