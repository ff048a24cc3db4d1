// Engine stand-in: coroutines, their yield instructions, and Invoke; written from their callers in src.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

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

    /// <summary>A yield that waits while keepWaiting is true; the engine steps it as a nested enumerator.</summary>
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
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return predicate(); }
        }
    }

    /// <summary>An operation the engine finishes over frames (scene loads, resource loads, web requests).</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool done;

        public bool isDone
        {
            get { return done; }
        }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Marks the operation done.</summary>
        protected internal void Complete()
        {
            done = true;
            progress = 1f;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }
}

namespace UnityEngine.Host
{
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (Object.IsNull(owner) ? "null" : owner.name) + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner)
            {
                Finish(routine);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.Where(c => c.owner == owner).ToList())
            {
                Finish(c);
            }
        }

        private static void Finish(Coroutine c)
        {
            c.finished = true;
            running.Remove(c);
        }

        internal enum Phase
        {
            Update,
            FixedUpdate,
            EndOfFrame
        }

        /// <summary>Resumes every coroutine whose wait is over in this phase of the frame.</summary>
        internal static void Run(Phase phase)
        {
            foreach (Coroutine c in running.ToList())
            {
                if (c.finished)
                {
                    continue;
                }
                if (Object.IsNull(c.owner))
                {
                    Finish(c);
                    continue;
                }
                if (IsReady(c, phase))
                {
                    Advance(c);
                }
            }
        }

        private static bool IsReady(Coroutine c, Phase phase)
        {
            object w = c.waitingOn;
            if (w is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (w is WaitForFixedUpdate)
            {
                return phase == Phase.FixedUpdate && Engine.FrameCount > c.yieldFrame;
            }
            if (phase != Phase.Update)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= c.resumeTime && Engine.FrameCount > c.yieldFrame;
            }
            if (w is Coroutine other)
            {
                return other.finished;
            }
            if (w is AsyncOperation op)
            {
                return op.isDone;
            }
            return Engine.FrameCount > c.yieldFrame;
        }

        /// <summary>Steps the coroutine until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine c)
        {
            c.waitingOn = null;
            while (c.stack.Count > 0 && !c.finished)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c);
                    return;
                }
                if (c.finished)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction) && !(top is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (current is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting)
                    {
                        continue;
                    }
                    c.stack.Push(custom);
                    current = null;
                }
                else if (current is Coroutine other && other.finished)
                {
                    continue;
                }
                else if (current is AsyncOperation op && op.isDone)
                {
                    continue;
                }
                c.waitingOn = current;
                c.yieldFrame = Engine.FrameCount;
                if (current is WaitForSeconds wait)
                {
                    c.resumeTime = Time.time + wait.seconds;
                }
                return;
            }
            Finish(c);
        }
    }

    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Clear()
        {
            entries.Clear();
        }

        internal static void Add(MonoBehaviour target, string method, float time)
        {
            if (Messages.Find(target.GetType(), method) == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            entries.Add(new Entry { target = target, method = method, due = Time.time + time });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            entries.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (Entry e in entries.ToList())
            {
                if (!entries.Contains(e))
                {
                    continue;
                }
                if (Object.IsNull(e.target))
                {
                    entries.Remove(e);
                    continue;
                }
                if (Time.time < e.due)
                {
                    continue;
                }
                entries.Remove(e);
                Messages.Call(e.target, e.method);
            }
        }
    }
}
