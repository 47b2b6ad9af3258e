// Stand-in for the engine's (Unity's) player loop: the frame step that the host calls, coroutines
// and their yield instructions, and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: one call runs one frame.</summary>
    public static class Engine
    {
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        /// <summary>Every live object, in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects { get { return GameObject.live.Where(go => go); } }

        public static void Step(float deltaTime)
        {
            // The frame's length is whatever the host passes in, while Unity measures real elapsed
            // time.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            var behaviours = GameObject.live.ToArray().Where(go => go && go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<Behaviour>()).ToArray();
            foreach (var b in behaviours)
                if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Send(b, "Start"); }
            // This loop sends Update only, not the LateUpdate and FixedUpdate messages that
            // Unity's player loop also calls.
            foreach (var b in behaviours)
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    var a = b as Animator;
                    if (a != null) a.Tick(); else Send(b, "Update");
                }
            foreach (var mb in behaviours.OfType<MonoBehaviour>())
                foreach (var co in mb.coroutines.ToArray()) co.Step();
            foreach (var mb in behaviours.OfType<MonoBehaviour>()) mb.coroutines.RemoveAll(co => co.done);
            GameObject.live.RemoveAll(go => go.destroyed);
        }

        /// <summary>Destroys every object, so that a new scene can be built in the same process.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.live.ToArray())
                if (go && go.transform.parent == null) Object.Destroy(go);
            GameObject.live.Clear();
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            var b = c as Behaviour;
            if (b != null && b.enabled && !b.enabledCalled && c.gameObject.activeInHierarchy && !c.destroyed)
            {
                b.enabledCalled = true;
                Send(b, "OnEnable");
            }
        }

        /// <summary>Sends OnDisable to a behaviour that had OnEnable.</summary>
        internal static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Send(b, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (go.activeInHierarchy && !c.destroyed) Wake(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (var b in go.components.OfType<Behaviour>().ToArray())
            {
                Disable(b);
                var mb = b as MonoBehaviour;
                if (mb != null) mb.StopAllCoroutines();
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + "." + name + "/" + args;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[key] = m;
        }

        /// <summary>Calls a message method by name, as the engine does; an exception is logged, not thrown.</summary>
        internal static bool Send(Component c, string name, params object[] args)
        {
            var m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return false;
            var ps = m.GetParameters();
            for (int i = 0; i < args.Length; i++)
                if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i]))
                    args[i] = Convert.ChangeType(args[i], ps[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done;
        public bool isDone { get { return done(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        bool waiting;
        int waitFrame;
        float resumeAt;

        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        bool Ready()
        {
            if (wait is WaitForSeconds) return Time.time >= resumeAt;
            if (wait is WWW) return ((WWW)wait).isDone;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            return Time.frameCount > waitFrame;
        }

        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                if (waiting && !Ready()) return;
                waiting = false;
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                if (top.Current is IEnumerator) { stack.Push((IEnumerator)top.Current); continue; }
                wait = top.Current;
                waitFrame = Time.frameCount;
                waiting = true;
                if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
                return;
            }
            done = true;
        }
    }
}
