// Stand-in for Unity's yield instructions, Coroutine and AsyncOperation.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>
    /// Has no allowSceneActivation or priority, unlike Unity's AsyncOperation.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;
        bool fired;
        Action<AsyncOperation> handlers;

        public bool isDone { get { return done; } }
        /// <summary>
        /// A writable field here, where Unity's progress is a read-only property.
        /// </summary>
        public float progress;

        public event Action<AsyncOperation> completed
        {
            add
            {
                lock (this) { if (!fired) { handlers += value; return; } }
                value(this);
            }
            remove { lock (this) handlers -= value; }
        }

        // Marks the operation done (any thread); the completed handlers run on the main thread.
        internal void Complete()
        {
            if (done) return;
            progress = 1f;
            done = true;
            Host.Enqueue(() =>
            {
                Action<AsyncOperation> h;
                lock (this) { fired = true; h = handlers; handlers = null; }
                h?.Invoke(this);
            });
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Stop() { done = true; }

        // Resumes no sooner than the frame after its yield.
        internal bool Ready
        {
            get
            {
                if (frame >= Time.frameCount) return false;
                switch (wait)
                {
                    case WaitForSeconds _: return Time.time >= resumeAt;
                    case WaitForEndOfFrame _: return false;
                    case Coroutine c: return c.done;
                    case AsyncOperation op: return op.isDone;
                    case CustomYieldInstruction y: return !y.keepWaiting;
                    default: return true;
                }
            }
        }

        // Runs the routine up to its next yield.
        internal void Advance()
        {
            while (!done)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more || done) { done = true; return; }
                wait = routine.Current;
                frame = Time.frameCount;
                if (wait is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
                {
                    var child = Host.Start(owner, nested);
                    wait = child;
                    if (child.done) continue;
                }
                return;
            }
        }
    }
}
