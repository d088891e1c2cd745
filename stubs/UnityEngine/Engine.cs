// Stand-in for the Unity engine: the main loop (frames, messages, coroutines, deferred Destroy, the main-thread SynchronizationContext) and Time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> Doomed = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();
        private static readonly MainLoopContext Context = new MainLoopContext();
        internal static bool inFrame;
        internal static bool atEndOfFrame;

        static Engine()
        {
            Install();
        }

        // Makes the calling thread's SynchronizationContext the one that Frame drains.
        public static void Install()
        {
            if (SynchronizationContext.Current != Context)
            {
                SynchronizationContext.SetSynchronizationContext(Context);
            }
        }

        /// <summary>
        /// Runs one frame: queued continuations, then Time, Start, Update, coroutines and
        /// end-of-frame coroutines, and only then the due Destroy calls; Unity destroys objects
        /// before rendering, so before WaitForEndOfFrame coroutines resume.
        /// </summary>
        public static void Frame()
        {
            Install();
            int posted = Context.queue.Count;
            while (posted-- > 0 && Context.queue.TryDequeue(out var work))
            {
                Guard(() => work.Key(work.Value));
            }

            Time.Advance();
            inFrame = true;
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            foreach (var b in behaviours.ToArray())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    Send(b, "Update");
                }
            }
            Resume(false);
            atEndOfFrame = true;
            Resume(true);
            atEndOfFrame = false;
            inFrame = false;

            for (int i = 0; i < Doomed.Count; i++)
            {
                if (Doomed[i].Value <= Time.time)
                {
                    var obj = Doomed[i].Key;
                    Doomed.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Sends the message only when called; Unity sends it itself when the player is paused or
        /// resumed.
        /// </summary>
        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        public static void ApplicationQuit()
        {
            Broadcast("OnApplicationQuit");
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Send(b, message, args);
                }
            }
        }

        // Calls a message method (any access level, declared by the script or a base class) if there is one.
        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            var type = b.GetType();
            string key = type.FullName + "." + message;
            if (!Methods.TryGetValue(key, out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                Methods[key] = method;
            }
            object result = null;
            if (method != null)
            {
                Guard(() => result = method.Invoke(b, args));
            }
            return result;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Awaken(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
            EnabledChanged(b);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            bool on = b.awoken && !b.destroyed && b.isActiveAndEnabled;
            if (on != b.enableSent)
            {
                b.enableSent = on;
                Send(b, on ? "OnEnable" : "OnDisable");
            }
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (!wasActive && go.activeInHierarchy)
            {
                Activate(go);
            }
            else if (wasActive && !go.activeInHierarchy)
            {
                Deactivate(go);
            }
        }

        // Awake (once) and OnEnable for the behaviours of a hierarchy that is now active, in hierarchy order.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (!b.awoken)
                {
                    Awaken(b);
                }
                else
                {
                    EnabledChanged(b);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                EnabledChanged(b);
                StopAllCoroutines(b);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            if (obj != null)
            {
                Doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            // A Transform stands for its GameObject here; Unity refuses to destroy a Transform and
            // logs an error.
            if (obj is Transform transform)
            {
                obj = transform.gameObject;
            }
            if (obj is GameObject go)
            {
                DestroyTree(go);
                go.transform.Attach(null);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour b)
            {
                b.enabled = false;
                StopAllCoroutines(b);
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null && !coroutine.done)
            {
                Finish(coroutine);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.owner == (object)owner)
                {
                    StopCoroutine(coroutine);
                }
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                bool ready = endOfFrame
                    ? c.wait == Coroutine.Wait.EndOfFrame && Time.frameCount >= c.resumeFrame
                    : c.wait == Coroutine.Wait.Frame && Time.frameCount >= c.resumeFrame
                      || c.wait == Coroutine.Wait.Seconds && Time.time + 1e-4f >= c.resumeTime;
                if (ready)
                {
                    Step(c);
                }
            }
        }

        // Runs a coroutine until it waits: null and other values wait a frame, WaitForSeconds its time,
        // WaitForEndOfFrame the end of the frame, a Coroutine its end; an IEnumerator (WWW too) runs nested.
        private static void Step(Coroutine c)
        {
            c.wait = Coroutine.Wait.None;
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                var e = c.stack.Peek();
                bool moved = false;
                Guard(() => moved = e.MoveNext());
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                switch (e.Current)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case Coroutine other when !other.done:
                        c.wait = Coroutine.Wait.Other;
                        other.waiters.Add(c);
                        return;
                    case Coroutine _:
                        continue;
                    case WaitForSeconds seconds:
                        c.wait = Coroutine.Wait.Seconds;
                        c.resumeTime = Time.time + seconds.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Coroutine.Wait.EndOfFrame;
                        c.resumeFrame = inFrame && !atEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                        return;
                    default:
                        c.wait = Coroutine.Wait.Frame;
                        c.resumeFrame = Time.frameCount + 1;
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (var waiter in c.waiters.ToArray())
            {
                if (!waiter.done && waiter.wait == Coroutine.Wait.Other)
                {
                    Step(waiter);
                }
            }
        }

        /// <summary>
        /// Send is not overridden, so it runs the callback at once on the calling thread; Unity's
        /// context hands a Send from another thread to the main thread and waits for it. Posted
        /// work runs at the start of a later Frame.
        /// </summary>
        private sealed class MainLoopContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s, so 60 frames add about one second to time; Unity measures each real
        /// frame.
        /// </summary>
        public static float deltaTime
        {
            get { return 1f / 60f; }
        }

        public static float unscaledDeltaTime
        {
            get { return 1f / 60f; }
        }

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances only with Frame, in 1/60 s steps, not with the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
            realtimeSinceStartup += unscaledDeltaTime;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            None,
            Frame,
            Seconds,
            EndOfFrame,
            Other
        }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Wait wait;
        internal int resumeFrame;
        internal float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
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

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            // Always true; Unity's is true only once the operation finishes, and a coroutine
            // yielding one waits until then, whereas here it waits one frame as for any value that
            // is not an enumerator.
            get { return true; }
        }
    }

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

        public void Reset()
        {
        }
    }
}
