// Stand-in for the Unity engine (UnityEngine): the player loop on one thread with a simulated
// clock, and Application, Debug and Random.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Each frame advances the clock by a fixed step, runs pending Starts, then Updates, then due
    /// timers (delays, Invoke) and the continuations they post, then destroys what was destroyed.
    /// </summary>
    public static class PlayerLoop
    {
        public const int FrameMilliseconds = 20;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<(long due, long order, Action action)> timers = new List<(long, long, Action)>();
        private static long order;
        internal static long nowMs;

        public static readonly LoopContext Context = new LoopContext();

        /// <summary>Empties the scene and restarts the clock, as loading a new scene would.</summary>
        public static void Reset()
        {
            roots.Clear();
            toDestroy.Clear();
            timers.Clear();
            Context.Clear();
            nowMs = 0;
            Application.isQuitting = false;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static IEnumerable<GameObject> SceneObjects()
        {
            var stack = new Stack<Transform>(roots.ToList().Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        /// <summary>The components in scene order; hidden objects' components too when includeInactive.</summary>
        public static IEnumerable<Component> SceneComponents(bool includeInactive) =>
            SceneObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.ToList());

        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            nowMs += FrameMilliseconds;
            var behaviours = SceneComponents(false).OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours)
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
            foreach (var b in behaviours)
                if (b.started && Runs(b)) SendMessage(b, "Update");
            while (true)
            {
                var due = timers.Where(t => t.due <= nowMs).OrderBy(t => t.due).ThenBy(t => t.order).ToList();
                if (due.Count == 0) break;
                foreach (var t in due)
                {
                    timers.Remove(t);
                    Run(t.action);
                }
                Context.Drain();
            }
            Context.Drain();
            foreach (var obj in toDestroy.ToList()) DestroyNow(obj);
            toDestroy.Clear();
        }

        private static bool Runs(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        private static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                // OnDestroy goes to every component below, even ones never awoken on inactive
                // objects, unlike Unity, which sends it only to objects that were once active.
                foreach (var c in go.GetComponentsInChildren<Component>(true)) SendMessage(c, "OnDestroy");
                foreach (var g in go.GetComponentsInChildren<Transform>(true)) g.gameObject.destroyed = true;
                go.transform.Attach(null);
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                SendMessage(c, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        public static void Schedule(double seconds, Action action) =>
            timers.Add((nowMs + (long)Math.Round(seconds * 1000), order++, action));

        public static Task Delay(double seconds)
        {
            var source = new TaskCompletionSource<bool>();
            Schedule(seconds, () => source.TrySetResult(true));
            return source.Task;
        }

        public static Task NextFrame()
        {
            var source = new TaskCompletionSource<bool>();
            timers.Add((nowMs + 1, order++, () => source.TrySetResult(true)));
            return source.Task;
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a parameterless method by name, public or not; an exception is logged, as Unity does.</summary>
        public static void SendMessage(object target, string methodName)
        {
            var key = (target.GetType(), methodName);
            if (!methods.TryGetValue(key, out var method))
            {
                for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            // A method returning IEnumerator is called but its result dropped, so a coroutine
            // Start never runs its body, unlike Unity, which starts such a Start as a coroutine.
            if (method != null) Run(() => method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        private static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Posts continuations to the player loop, which runs them in the frame.</summary>
        public sealed class LoopContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            internal void Clear() => queue.Clear();

            public void Drain()
            {
                while (queue.Count > 0)
                {
                    var (d, state) = queue.Dequeue();
                    Run(() => d(state));
                }
            }
        }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed relative path, unlike Unity, which gives each application a folder of its own on
        /// each platform and makes the property read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } = ".";
        public static bool isQuitting { get; internal set; }

        /// <summary>Sends OnApplicationQuit to the scene's scripts and marks the player as ending.</summary>
        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            foreach (var b in PlayerLoop.SceneComponents(false).OfType<MonoBehaviour>()) PlayerLoop.SendMessage(b, "OnApplicationQuit");
        }
    }

    public static class Debug
    {
        /// <summary>Where log lines go; the console unless the host sets it.</summary>
        public static Action<string> Sink = Console.WriteLine;

        public static void Log(object message) => Sink(message?.ToString());
        public static void LogWarning(object message) => Sink("warning: " + message);
        public static void LogError(object message) => Sink("error: " + message);
        public static void LogException(Exception exception) => Sink("exception: " + exception);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>An integer from min up to, not including, max.</summary>
        public static int Range(int min, int max) => min >= max ? min : random.Next(min, max);

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects() => PlayerLoop.roots.ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}
