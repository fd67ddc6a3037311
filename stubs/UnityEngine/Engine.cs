// Stand-in for Unity's player loop: the frame runner that the start and the tests share. It runs
// Start, Update, invokes, coroutines, LateUpdate, physics and end-of-frame work in Unity's order,
// either in real time at Application.targetFrameRate or stepped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static int s_Loading;
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<float, Action>> s_Timers = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<KeyCode, float> s_KeysHeld = new Dictionary<KeyCode, float>();
        static readonly HashSet<KeyCode> s_KeysNext = new HashSet<KeyCode>();
        static readonly Queue<Touch[]> s_TouchFrames = new Queue<Touch[]>();
        static bool s_QuitDone;

        class Invocation { public MonoBehaviour owner; public string method; public float time, rate; }

        // Objects made between BeginLoad and EndLoad wake together, as a loaded scene does.
        public static void BeginLoad() { s_Loading++; }
        public static void EndLoad()
        {
            if (--s_Loading > 0) return;
            foreach (var go in GameObject.All)
                if (go.transform.parent == null && go.activeSelf && !go.m_Destroyed) go.Activated();
        }

        // The key is down on the next frame and held for that many seconds of real time (at least one frame).
        public static void PressKey(KeyCode key, float seconds = 0f) { s_KeysNext.Add(key); s_KeysHeld[key] = seconds; }
        public static void Drag(Vector2 start, float dx, int frames = 5)
        {
            var pos = start;
            s_TouchFrames.Enqueue(new[] { new Touch { position = pos, phase = TouchPhase.Began } });
            for (int i = 0; i < frames; i++)
            {
                var delta = new Vector2(dx / frames, 0f);
                pos += delta;
                s_TouchFrames.Enqueue(new[] { new Touch { position = pos, deltaPosition = delta, phase = TouchPhase.Moved } });
            }
            s_TouchFrames.Enqueue(new[] { new Touch { position = pos, phase = TouchPhase.Ended } });
        }

        // Runs frames in real time until the game quits or beforeFrame returns false.
        public static void Run(Func<bool> beforeFrame)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!s_QuitDone)
            {
                if (beforeFrame != null && !beforeFrame()) break;
                // A targetFrameRate of zero or below paces frames at 60 a second here; Unity's
                // default of -1 uses the platform's default rate instead.
                double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                double wait = last + frame - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                double now = clock.Elapsed.TotalSeconds;
                Step((float)Math.Min(now - last, 0.1));
                last = now;
            }
        }

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.SetFrame(s_KeysHeld.Keys.ToArray(), s_KeysNext.ToArray(), s_TouchFrames.Count > 0 ? s_TouchFrames.Dequeue() : new Touch[0]);
            s_KeysNext.Clear();
            foreach (var key in s_KeysHeld.Keys.ToArray())
                if ((s_KeysHeld[key] -= dt) <= 0f) s_KeysHeld.Remove(key);

            foreach (var mb in Live()) if (!mb.m_Started && mb.m_Live) mb.RunStart();
            foreach (var mb in Live()) if (mb.m_Started && mb.m_Live) mb.CallMessage("Update", null);
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in Live()) if (mb.m_Started && mb.m_Live) mb.CallMessage("LateUpdate", null);
            // Physics steps once per frame here, after LateUpdate and by the frame's deltaTime;
            // Unity runs it at a fixed timestep before Update.
            PhysicsWorld.Step(Time.deltaTime);
            RunCoroutines(true);
            foreach (var o in s_PendingDestroy.ToArray()) Object.DestroyImmediate(o);
            s_PendingDestroy.Clear();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);

            if (Application.isQuitting && !s_QuitDone)
            {
                foreach (var mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed) mb.CallMessage("OnApplicationQuit", null);
                s_QuitDone = true;
            }
        }

        static MonoBehaviour[] Live() { return s_Behaviours.Where(b => b.m_Live && !b.m_Destroyed).ToArray(); }

        // Clears the whole world, for tests that build the scene anew.
        public static void Reset()
        {
            foreach (var go in GameObject.All) go.OnDestroyObjectSilently();
            s_Behaviours.Clear(); s_PendingDestroy.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Timers.Clear();
            s_KeysNext.Clear(); s_KeysHeld.Clear(); s_TouchFrames.Clear();
            s_Loading = 0; s_QuitDone = false;
            Application.isQuitting = false;
            Time.timeScale = 1f; Time.time = 0f; Time.unscaledTime = 0f; Time.frameCount = 0;
        }

        internal static void Schedule(float delay, Action action) { s_Timers.Add(new KeyValuePair<float, Action>(Time.time + delay, action)); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, rate = rate });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var t in s_Timers.Where(t => t.Key <= Time.time).ToArray())
            {
                s_Timers.Remove(t);
                t.Value();
            }
            foreach (var i in s_Invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToArray())
            {
                if (!s_Invokes.Contains(i)) continue;
                if (i.owner.m_Destroyed) { s_Invokes.Remove(i); continue; }
                if (i.rate > 0f) i.time += i.rate; else s_Invokes.Remove(i);
                i.owner.CallMessage(i.method, null);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && match(c)) c.m_Done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done && Ready(c, endOfFrame)) Advance(c);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.m_Wait is WaitForSeconds w) return Time.time - c.m_WaitStart >= w.m_Seconds - 1e-5f;
            if (c.m_Wait is CustomYieldInstruction y) return !y.keepWaiting;
            if (c.m_Wait is Coroutine other) return other.m_Done;
            // Any other yielded value, AsyncOperation included, waits one frame here; Unity holds
            // a coroutine on an AsyncOperation until the operation completes.
            return Time.frameCount > c.m_WaitFrame;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.m_Done = true; return; }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = current;
                c.m_WaitStart = Time.time;
                c.m_WaitFrame = Time.frameCount;
                return;
            }
        }
    }
}
