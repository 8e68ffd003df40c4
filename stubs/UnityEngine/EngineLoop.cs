// Stand-in for the Unity engine (Unity cannot be had here): the player loop, coroutines, yield
// instructions and the clock. The host calls EngineLoop.Frame() once per frame; time is a stand-in
// clock that advances by Time.deltaTime each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        class Scheduled { public float at; public Action action; public object owner; public string name; }
        static readonly List<Scheduled> scheduled = new List<Scheduled>();
        static readonly Queue<Action> mainThread = new Queue<Action>();
        static float fixedTime;
        public static int FrameCount { get; private set; }
        internal static bool EndOfFrame { get; private set; }
        /// <summary>While true (a scene or prefab being built), added behaviours wait to wake.</summary>
        public static bool Suspended { get; set; }

        internal static void Register(MonoBehaviour mb) { if (!behaviours.Contains(mb)) behaviours.Add(mb); }
        internal static void Schedule(float delay, Action action, object owner = null, string name = null)
            => scheduled.Add(new Scheduled { at = Time.time + delay, action = action, owner = owner, name = name });

        // Work finished on another thread (an HTTP reply) is handed back to the loop here.
        public static void Post(Action action) { lock (mainThread) mainThread.Enqueue(action); }

        /// <summary>True while a coroutine waits on something other than the clock or a frame (a request, a load).</summary>
        public static bool Busy => Networking.UnityWebRequest.InFlight > 0 || behaviours.Any(b => b.coroutines.Any(c => !c.finished && c.WaitsOnWork));

        public static void Frame()
        {
            lock (mainThread) while (mainThread.Count > 0) mainThread.Dequeue()();
            SceneManagement.SceneManager.ProcessPending();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.started && mb.isActiveAndEnabled) { mb.started = true; mb.Invoke("Start"); }
            // FixedUpdate runs as many times as fixed steps fit in the time passed (at most a third of a second).
            fixedTime = Math.Max(fixedTime, Time.time - 1f / 3f);
            for (; fixedTime <= Time.time; fixedTime += Time.fixedDeltaTime)
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) mb.Invoke("FixedUpdate");
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) mb.Invoke("Update");
            foreach (Scheduled s in scheduled.Where(s => s.at <= Time.time).ToArray()) { scheduled.Remove(s); s.action(); }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (!co.finished && !mb.destroyed) co.Step();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) mb.Invoke("LateUpdate");
            GUI.BeginPass();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) mb.Invoke("OnGUI");
            GUI.EndPass();
            foreach (Object o in pendingDestroy.ToArray()) Object.DestroyNow(o);
            pendingDestroy.Clear();
            // The end of the frame (after destroys and drawing): WaitForEndOfFrame resumes here.
            EndOfFrame = true;
            foreach (MonoBehaviour mb in behaviours.ToArray())
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (!co.finished && !mb.destroyed && co.WaitsForEndOfFrame) co.Step();
            EndOfFrame = false;
            behaviours.RemoveAll(b => b.destroyed);
            foreach (MonoBehaviour mb in behaviours) mb.coroutines.RemoveAll(c => c.finished);
            FrameCount++;
            Time.Advance();
        }

        /// <summary>Runs frames until nothing waits on a request or load, or the frame limit is reached.</summary>
        public static void RunUntilIdle(int maxFrames = 2000)
        {
            for (int i = 0, quiet = 0; i < maxFrames && quiet < 10; i++)
            {
                Frame();
                if (Busy || SceneManagement.SceneManager.HasPending) { quiet = 0; System.Threading.Thread.Sleep(1); }
                else quiet++;
            }
        }

        /// <summary>Drops every object and behaviour: a fresh engine for the next run.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray()) go.DestroyTree();
            behaviours.Clear(); scheduled.Clear(); pendingDestroy.Clear(); fixedTime = 0f;
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Screen.SetResolution(750, 1334, false);
        }
    }

    // Unity's runtime reads the legacy code pages (shift_jis and the like); .NET has them once registered.
    static class CodePages
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register() => System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }

    public static class Time
    {
        public static float deltaTime { get; set; } = 1f / 30f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime => time;
        public static int frameCount => EngineLoop.FrameCount;
        internal static void Advance() { time += deltaTime; }
        internal static void Reset() { time = 0f; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float seconds) { until = Time.time + seconds; }
        public override bool keepWaiting => Time.time < until;
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal bool done, ready;
        public bool isDone => done;
        // A scene load held by allowSceneActivation = false stops at 0.9, as Unity's does.
        public virtual float progress => done ? 1f : ready ? 0.9f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { done = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        object waitingOn;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; this.routine = routine; stack.Push(routine);
        }
        internal bool WaitsForEndOfFrame => waitingOn is WaitForEndOfFrame;
        internal bool WaitsOnWork => waitingOn is AsyncOperation || waitingOn is CustomYieldInstruction c && !(c is WaitForSecondsRealtime) || waitingOn is Coroutine co && co.WaitsOnWork;

        bool Waiting()
        {
            switch (waitingOn)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < waitUntil;
                case WaitForEndOfFrame _: return !EngineLoop.EndOfFrame;
                case AsyncOperation op: return !op.isDone;
                case CustomYieldInstruction c: return c.keepWaiting;
                case Coroutine co: return !co.finished;
                default: return false;
            }
        }

        internal void Step()
        {
            if (finished || Waiting()) return;
            waitingOn = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); finished = true; return; }
                if (finished) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitingOn = y;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                return;
            }
            finished = true;
        }
    }
}
