// Stand-in for Unity's coroutine types (Unity engine): Coroutine, the yield instructions and
// AsyncOperation, with the scheduling rules of Unity's player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// A plain event: Unity calls a handler added after the operation has finished at once, but
        /// here such a handler never runs.
        /// </summary>
        public event Action<AsyncOperation> completed;

        public bool isDone { get; private set; }
        /// <summary>
        /// Only 0 or 1; Unity reports intermediate progress while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }

        internal void Finish()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Frame, Seconds, EndOfFrame, FixedUpdate, Other }

        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitFor;
        private int _waitFrame;
        private float _waitUntil;
        private bool _waitedFixed;
        internal readonly MonoBehaviour owner;
        internal readonly string methodName;
        internal readonly IEnumerator Root;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            Root = routine;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>Whether the coroutine may go on in this phase of the frame.</summary>
        internal bool Ready(Phase phase)
        {
            if (done)
            {
                return false;
            }
            object w = _waitFor;
            if (w is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (w is WaitForFixedUpdate)
            {
                return phase == Phase.FixedUpdate && _waitedFixed;
            }
            if (phase != Phase.Frame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.frameCount > _waitFrame && Time.time >= _waitUntil;
            }
            if (w is Coroutine c)
            {
                return c.done;
            }
            if (w is AsyncOperation op)
            {
                return op.isDone;
            }
            return Time.frameCount > _waitFrame;
        }

        internal void MarkFixedStep()
        {
            if (_waitFor is WaitForFixedUpdate)
            {
                _waitedFixed = true;
            }
        }

        /// <summary>Runs the routine up to its next yield; a yielded enumerator runs nested.</summary>
        internal void Advance()
        {
            while (!done)
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy)
                {
                    Stop();
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitFor = current;
                _waitFrame = Time.frameCount;
                _waitedFixed = false;
                if (current is WaitForSeconds seconds)
                {
                    _waitUntil = Time.time + seconds.seconds;
                }
                return;
            }
        }
    }
}
