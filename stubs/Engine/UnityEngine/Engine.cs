// Stand-in for the Unity player loop: frames, time, coroutines, Invoke, deferred Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(float at, Action action)> timers = new List<(float, Action)>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static double lastFrame;
        internal static bool quit;
        public static int Frame { get; private set; }
        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get { return quit; } }

        internal sealed class Invocation
        {
            public readonly MonoBehaviour target; public readonly string method; public float at; public readonly float repeat;
            public Invocation(MonoBehaviour t, string m, float a, float r) { target = t; method = m; at = a; repeat = r; }
        }

        internal static void Later(float seconds, Action action) { timers.Add((Time.time + seconds, action)); }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destroys, scene load.</summary>
        public static void Step()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.unscaledDeltaTime = (float)Math.Min(now - lastFrame, 0.333);
            lastFrame = now;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount = ++Frame;

            foreach (Behaviour b in Live()) if (!b.started && b.isActiveAndEnabled) { b.started = true; (b as MonoBehaviour)?.Call("Start"); }
            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) (b as MonoBehaviour)?.Call("Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.target == null) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (i.target.isActiveAndEnabled || i.repeat <= 0) i.target.Call(i.method);
            }
            foreach (var t in timers.ToArray()) if (t.at <= Time.time) { timers.Remove(t); t.action(); }
            RunCoroutines(false);
            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) (b as MonoBehaviour)?.Call("LateUpdate");
            RunCoroutines(true);
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            SceneManagement.SceneManager.FinishLoad();
        }

        static Behaviour[] Live() { return behaviours.Where(b => !b.destroyed).ToArray(); }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Behaviour b in Live())
                if (b is MonoBehaviour m && m.coroutines.Count > 0)
                    foreach (Coroutine c in m.coroutines.ToArray()) if (c.WaitsForEndOfFrame == endOfFrame) c.Step();
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (g.activeInHierarchy) foreach (Component c in g.components.ToArray()) if (c is Behaviour b) b.CallDisable();
                foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                g.transform.parentField?.children.Remove(g.transform);
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Component c && !(c is Transform)) { if (c is Behaviour b && c.gameObject.activeInHierarchy) b.CallDisable(); DestroyComponent(c); c.gameObject.components.Remove(c); }
            else if (!(o is Component)) o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour m) { m.StopAllCoroutines(); invokes.RemoveAll(i => i.target == m); if (m.awoken) m.Call("OnDestroy"); }
            c.destroyed = true;
            if (c is Behaviour b) behaviours.Remove(b);
        }

        /// <summary>Destroys every object, as when the player stops (tests start from an empty world).</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); destroyQueue.Clear(); invokes.Clear(); timers.Clear();
            quit = false;
            SceneManagement.SceneManager.ResetScenes();
        }

        /// <summary>Steps frames until the condition holds or the time (real seconds) runs out; tells which.</summary>
        public static bool RunUntil(Func<bool> done, float seconds = 10f)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds || quit) return done();
                Step();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>All live GameObjects, roots first, in hierarchy order.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            return objects.Where(o => o.transform.parent == null).ToArray().SelectMany(Walk);
        }
        static IEnumerable<GameObject> Walk(GameObject g) { return new[] { g }.Concat(g.transform.children.ToArray().SelectMany(c => Walk(c.gameObject))); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Nothing here waits for a physics step. The coroutine step treats this object like any
    /// unrecognised yield value and resumes it on the next frame. Unity resumes after the next
    /// FixedUpdate instead.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    /// <summary>
    /// Progress here is only ever 0 or 1, with nothing in between. Unity reports fractional
    /// progress while the operation runs.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } = true; public float progress { get { return isDone ? 1 : 0; } } }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly IEnumerator routine;
        internal readonly string method;
        object waiting;
        float until;
        int steppedFrame = -1;
        internal bool done;
        internal bool WaitsForEndOfFrame { get { return waiting is WaitForEndOfFrame; } }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; this.routine = routine;
            method = routine.GetType().Name.Split('>')[0].TrimStart('<');
            stack.Push(routine);
        }
        internal bool Runs(IEnumerator r) { return routine == r || stack.Contains(r); }
        internal void Stop() { done = true; stack.Clear(); owner.coroutines.Remove(this); }

        bool Waiting()
        {
            switch (waiting)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < until;
                case Coroutine c: return !c.done;
                case AsyncOperation a: return !a.isDone;
                default: return false;
            }
        }

        internal void Step()
        {
            if (done || Waiting() || steppedFrame == Engine.Frame && !WaitsForEndOfFrame) return;
            steppedFrame = Engine.Frame;
            waiting = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waiting = y;
                if (y is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
            Stop();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This reads the live stopwatch on every call, so its value changes within a frame.
        /// Unity's unscaledTime holds the time at the start of the current frame.
        /// </summary>
        public static float unscaledTime { get { return realtimeSinceStartup; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)Engine.clock.Elapsed.TotalSeconds; } }
        /// <summary>
        /// This always equals Time.time here and never restarts when a scene loads. Unity measures
        /// it from the most recent level load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
    }
}
