// Stand-in for Unity's player loop: Unity is the host engine and is not rebuilt. A host program
// (the example under host/) creates GameObjects, adds the project's components and calls
// PlayerLoop.Step once a frame: posted async continuations, Start (not on objects already being
// destroyed), physics (rigidbody velocity and trigger enter/stay/exit by bounds), Update,
// coroutines, LateUpdate, end-of-frame destruction and scene switches. Messages are found by name
// through reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Queue.Enqueue(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }

        private class Routine
        {
            public MonoBehaviour Owner;
            public Coroutine Handle;
            public Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public Func<bool> Wait;
        }

        private static readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();
        private static readonly Context MainContext = new Context();
        private static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> Awoken = new HashSet<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> Started = new HashSet<MonoBehaviour>();
        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly List<Object> ToDestroy = new List<Object>();
        private static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string PendingScene;

        public static int FrameCount { get; private set; }

        /// <summary>Makes async continuations of the calling thread run inside Step, as on Unity's main thread.</summary>
        public static void Install() => SynchronizationContext.SetSynchronizationContext(MainContext);

        public static void Post(Action a) => Queue.Enqueue(a);

        internal static void CallMessage(Component c, string name, params object[] args)
        {
            var t = c.GetType();
            if (!Methods.TryGetValue((t, name), out var m))
            {
                for (var bt = t; bt != null && m == null; bt = bt.BaseType)
                    m = bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                Methods[(t, name)] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Added(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            Behaviours.Add(mb);
            if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!Awoken.Add(mb)) return;
            CallMessage(mb, "Awake");
            if (mb.enabled) CallMessage(mb, "OnEnable");
        }

        internal static void Activated(GameObject g)
        {
            foreach (var mb in g.GetComponentsInChildren<MonoBehaviour>())
                if (!Awoken.Contains(mb)) Wake(mb);
                else if (mb.enabled) CallMessage(mb, "OnEnable");
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool value)
        {
            if (Awoken.Contains(mb) && mb.gameObject.activeInHierarchy) CallMessage(mb, value ? "OnEnable" : "OnDisable");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { Owner = owner, Handle = new Coroutine { Routine = routine } };
            r.Stack.Push(routine);
            Advance(r);
            if (!r.Handle.Done) Routines.Add(r);
            return r.Handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var r in Routines.Where(r => r.Owner == owner)) r.Handle.Done = true;
        }

        private static void Advance(Routine r)
        {
            while (!r.Handle.Done)
            {
                if (r.Wait != null && !r.Wait()) return;
                r.Wait = null;
                if (r.Stack.Count == 0) { r.Handle.Done = true; return; }
                var top = r.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); r.Handle.Done = true; return; }
                if (!moved) { r.Stack.Pop(); continue; }
                switch (top.Current)
                {
                    case null: r.Wait = NextFrame(); return;
                    case WaitForSeconds w: { var until = Time.time + w.Seconds; r.Wait = () => Time.time >= until; return; }
                    // This is handled like null, so it resumes in a coroutine pass that comes
                    // before LateUpdate, whereas Unity resumes it after LateUpdate and rendering.
                    case WaitForEndOfFrame: r.Wait = NextFrame(); return;
                    case Coroutine c: r.Wait = () => c.Done; return;
                    case AsyncOperation op: r.Wait = () => op.isDone; return;
                    case IEnumerator nested: r.Stack.Push(nested); continue;
                    default: r.Wait = NextFrame(); return;
                }
            }
        }

        /// <summary>
        /// The wait clears once FrameCount passes its value at the yield. Step raises FrameCount
        /// just before the coroutine pass, so a coroutine started in Start or Update that yields
        /// null resumes in that same frame, not the next one as in Unity.
        /// </summary>
        private static Func<bool> NextFrame() { var f = FrameCount; return () => FrameCount > f; }

        internal static void DestroyAtEndOfFrame(Object o) { if (o != null && !ToDestroy.Contains(o)) ToDestroy.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.Destroyed) return;
            if (o is GameObject g)
            {
                foreach (var d in g.Descendants().Reverse().ToList())
                {
                    foreach (var c in d.Components.ToList()) DestroyNow(c);
                    d.Destroyed = true;
                    GameObject.All.Remove(d);
                }
                g.transform.parent?.Children.Remove(g.transform);
                return;
            }
            if (o is MonoBehaviour mb)
            {
                // No OnDisable is sent before OnDestroy, unlike Unity, which sends OnDisable first
                // to an enabled behaviour on an active object.
                if (Awoken.Contains(mb)) CallMessage(mb, "OnDestroy");
                Behaviours.Remove(mb);
                foreach (var r in Routines.Where(r => r.Owner == mb)) r.Handle.Done = true;
            }
            if (o is Component comp && !(o is Transform)) comp.gameObject.Components.Remove(comp);
            o.Destroyed = true;
        }

        private static void RunPosted()
        {
            var n = Queue.Count;
            while (n-- > 0 && Queue.TryDequeue(out var a))
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static IEnumerable<MonoBehaviour> Live() => Behaviours.ToList().Where(b => b != null && b.enabled && b.gameObject.activeInHierarchy);

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Install();
            Time.Advance();
            RunPosted();
            foreach (var mb in Live())
                if (Awoken.Contains(mb) && !ToDestroy.Contains(mb.gameObject) && Started.Add(mb)) CallMessage(mb, "Start");
            // Physics steps once a frame by deltaTime and FixedUpdate is never sent, while Unity
            // steps physics at a fixed timestep, possibly several times a frame, sending
            // FixedUpdate before each step.
            Physics.Step(Time.deltaTime, Touching);
            foreach (var mb in Live()) if (Started.Contains(mb)) CallMessage(mb, "Update");
            FrameCount++;
            foreach (var r in Routines.ToList())
                if (r.Owner != null && r.Owner.isActiveAndEnabled) Advance(r);
            Routines.RemoveAll(r => r.Handle.Done || r.Owner == null);
            foreach (var mb in Live()) if (Started.Contains(mb)) CallMessage(mb, "LateUpdate");
            foreach (var o in ToDestroy.ToList()) DestroyNow(o);
            ToDestroy.Clear();
            if (PendingScene != null) SceneManagement.SceneManager.Switch();
            Input.EndFrame();
            RunPosted();
        }

        /// <summary>Runs frames until the condition holds or the frame budget is spent; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
                if (Queue.IsEmpty) Thread.Sleep(1);
            }
            return condition();
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }
    }
}
