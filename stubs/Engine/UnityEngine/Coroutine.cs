// Stand-in for Unity's coroutine and yield instruction types (Coroutine, WaitForSeconds, WaitUntil, AsyncOperation, ...) (engine not available here).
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

    // Unity runs a yielded CustomYieldInstruction like a nested IEnumerator: MoveNext is keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f)
                {
                    until = Time.realtimeSinceStartup + waitTime;
                }
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait)
                {
                    until = -1f;
                }
                return wait;
            }
        }
    }

    /// <summary>
    /// Only isDone exists here, and it is read from the check given at creation. Unity's
    /// AsyncOperation also has progress, priority, allowSceneActivation and the completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        readonly Func<bool> check;

        internal AsyncOperation(Func<bool> check)
        {
            this.check = check;
        }

        public bool isDone
        {
            get { return check(); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;

        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal bool atEndOfFrame;
        object waitingOn;
        int waitFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;

            stack.Push(routine);
        }

        // True when what was last yielded is over (never in the frame it was yielded).
        internal bool Ready()
        {
            if (Time.frameCount <= waitFrame)
            {
                return false;
            }
            if (waitingOn is WaitForSeconds)
            {
                return Time.time >= resumeTime;
            }
            if (waitingOn is AsyncOperation)
            {
                return ((AsyncOperation)waitingOn).isDone;
            }
            if (waitingOn is Coroutine)
            {
                return ((Coroutine)waitingOn).done;
            }
            return true;
        }

        // Runs the routine up to its next yield; a yielded IEnumerator runs nested right away.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    stack.Push((IEnumerator)yielded);
                    continue;
                }
                waitingOn = yielded;
                waitFrame = Time.frameCount;
                atEndOfFrame = yielded is WaitForEndOfFrame;
                if (yielded is WaitForSeconds)
                {
                    resumeTime = Time.time + ((WaitForSeconds)yielded).seconds;
                }
                return;
            }
        }
    }
}
