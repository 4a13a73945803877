// Stand-in for Unity's coroutines and their yield instructions: null, WaitForSeconds (scaled time),
// WaitForSecondsRealtime, WaitForFixedUpdate, a nested IEnumerator, another Coroutine, an
// AsyncOperation and a CustomYieldInstruction (WWW).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Derives from YieldInstruction here, with the wait in an internal field; in Unity it is a
    /// CustomYieldInstruction with a settable waitTime.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    /// <summary>
    /// Ready has no case for it, so the routine resumes on the next frame as after a yielded null;
    /// this stub runs no fixed steps, unlike Unity, which waits for the next FixedUpdate.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (steppedFrame == Time.frameCount) return false;
            switch (waitingFor)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation operation: return operation.isDone;
                case ResourceRequest request: return request.isDone;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return true;
            }
        }

        /// <summary>Runs the routine up to its next yield; returns false once it has finished.</summary>
        internal bool Step()
        {
            steppedFrame = Time.frameCount;
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                if (current is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
                if (current is WaitForSecondsRealtime realtime) resumeAt = Time.realtimeSinceStartup + realtime.seconds;
                return true;
            }
            done = true;
            Engine.coroutines.Remove(this);
            return false;
        }
    }
}
