// Stand-in for the engine's coroutine scheduler, yield instructions and Invoke timers, driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a static list of coroutines that EngineLoop ticks twice a frame: once after Update,
    /// and once after LateUpdate for end-of-frame waits. Each routine steps once when started and
    /// then resumes when the wait it yielded is met. A yielded plain enumerator runs as a child
    /// coroutine that the parent waits on. Invoke timers sit in a separate list and fire in order
    /// of due time.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// WaitForFixedUpdate gets no handling of its own in this stub, so it resumes like a null yield
    /// on the next frame's first coroutine pass, unlike Unity, which resumes it after the
    /// fixed-update step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
        public override void Reset() => until = Time.realtimeSinceStartup + waitTime;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal bool done;
        internal object waitingOn;
        internal float waitUntilTime;
        internal int resumeFrame;
        internal bool atEndOfFrame;
        internal Coroutine parent;

        internal void Stop()
        {
            if (done) return;
            done = true;
            if (waitingOn is Coroutine child && child.parent == this) child.Stop();
        }

        // Runs the routine until its next yield; false once it has ended.
        internal void Step()
        {
            if (done) return;
            bool more;
            try { more = root.MoveNext(); }
            catch (Exception e) { done = true; EngineLoop.Report(e, owner); return; }
            if (done) return;
            if (!more) { done = true; return; }
            Wait(root.Current);
        }

        void Wait(object y)
        {
            waitingOn = y;
            atEndOfFrame = false;
            resumeFrame = Time.frameCount + 1;
            switch (y)
            {
                case WaitForSeconds w: waitUntilTime = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: atEndOfFrame = true; resumeFrame = EngineLoop.InFrame ? Time.frameCount : Time.frameCount + 1; break;
                case IEnumerator e when !(y is CustomYieldInstruction):
                    waitingOn = Coroutines.Start(owner, e, this);
                    break;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done || atEndOfFrame != endOfFrame || Time.frameCount < resumeFrame) return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= waitUntilTime;
                case Coroutine c: return c.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine parent)
        {
            var c = new Coroutine { owner = owner, root = routine, parent = parent };
            running.Add(c);
            c.Step();
            return c;
        }

        internal static void StopWhere(Func<Coroutine, bool> match)
        {
            foreach (var c in running.ToArray()) if (match(c)) c.Stop();
        }

        internal static void Tick(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner != null && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) { c.Stop(); continue; }
                if (c.Ready(endOfFrame)) c.Step();
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Clear() { foreach (var c in running) c.done = true; running.Clear(); }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string method; public float at; public float repeat; public bool cancelled; }
        static readonly List<Entry> pending = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (MonoBehaviour.FindMethod(owner.GetType(), method) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            pending.Add(new Entry { owner = owner, method = method, at = Time.time + Math.Max(0f, time), repeat = repeat });
        }
        internal static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (var e in pending) if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
            pending.RemoveAll(e => e.cancelled);
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            pending.Any(e => !e.cancelled && e.owner == (object)owner && (method == null || e.method == method));

        internal static void Tick()
        {
            foreach (var e in pending.OrderBy(e => e.at).ToArray())
            {
                if (e.cancelled || e.at > Time.time) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (e.repeat > 0f) e.at += e.repeat; else e.cancelled = true;
                var m = MonoBehaviour.FindMethod(e.owner.GetType(), e.method);
                try { m.Invoke(e.owner, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new object[] { null }, null); }
                catch (Exception ex) { EngineLoop.Report(ex, e.owner); }
            }
            pending.RemoveAll(e => e.cancelled);
        }

        internal static void Clear() => pending.Clear();
    }
}
