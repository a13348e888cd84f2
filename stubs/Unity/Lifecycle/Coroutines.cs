// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame and
// AsyncOperation. Host.RunFrame resumes them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A started coroutine; yielding it waits until it ends.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double resumeTime;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>
        /// Whether the wait other than WaitForEndOfFrame is over. Every wait lasts at least until the next
        /// frame, except one on a coroutine that has ended.
        /// </summary>
        internal bool IsReady()
        {
            switch (wait)
            {
                case WaitForEndOfFrame _:
                    return false;
                case Coroutine other:
                    return other.finished;
                case WaitForSeconds _:
                    // A small tolerance, so that sums of float time steps reach the time they add up to.
                    return Time.frameCount > waitFrame && Host.Clock >= resumeTime - 1e-6;
                case AsyncOperation operation:
                    return Time.frameCount > waitFrame && operation.isDone;
                default:
                    return Time.frameCount > waitFrame;
            }
        }
    }

    /// <summary>
    /// Waits for the given seconds of the frame clock (Time.time).
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Waits for the end of the current frame (of the next one when yielded between frames).
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// An operation a coroutine can wait on until it is done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation()
        {
        }

        public bool isDone => Poll();

        internal virtual bool Poll() => true;
    }
}
