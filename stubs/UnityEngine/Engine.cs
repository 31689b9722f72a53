// Stand-in for the engine's player loop (headless host API): frames, lifecycle messages, coroutines, deferred destroys, scene queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every Step lasts exactly this long, so time and deltaTime advance by 1/60 s a frame,
        /// while Unity's deltaTime is the measured length of the last frame and varies.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        public const float FixedStep = 0.02f;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static double time;
        internal static float deltaTime = FrameTime;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static double fixedTime;
        static readonly List<MonoBehaviour> awake = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, double due)> doomed = new List<(Object, double)>();
        static readonly object postLock = new object();
        static List<Action> posted = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static int Frame { get; private set; }

        public static event Action<float> OnFixedStep;

        public static event Action OnRx;

        public static event Action OnTweens;

        // One frame: posted actions; Start of new behaviours; fixed steps; Update; coroutines; OnRx; OnTweens;
        // LateUpdate; WaitForEndOfFrame coroutines; destroys that are due.
        public static void Step()
        {
            Frame++;
            deltaTime = FrameTime;
            time += deltaTime;
            Input.BeginFrame();
            List<Action> actions;
            lock (postLock)
            {
                actions = posted;
                posted = new List<Action>();
            }
            actions.ForEach(Guard);
            for (var fresh = true; fresh;)
            {
                fresh = false;
                foreach (var mb in Running())
                {
                    if (!mb.started)
                    {
                        mb.started = fresh = true;
                        Send(mb, "Start");
                    }
                }
            }
            while (fixedTime < time)
            {
                fixedTime += FixedStep;
                deltaTime = FixedStep;
                Guard(() => OnFixedStep?.Invoke(FixedStep));
                Broadcast("FixedUpdate");
            }
            deltaTime = FrameTime;
            Broadcast("Update");
            RunCoroutines(false);
            Guard(() => OnRx?.Invoke());
            Guard(() => OnTweens?.Invoke());
            Broadcast("LateUpdate");
            RunCoroutines(true);
            DestroyDue();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds / FrameTime - 1e-4); i > 0; i--)
            {
                Step();
            }
        }

        public static void Post(Action action)
        {
            lock (postLock)
            {
                posted.Add(action);
            }
        }

        // A prefab asset: it and its children never run until instantiated, and it is not a scene root.
        public static GameObject Prefab(string name) => new GameObject(name, true, typeof(Transform));

        // Sets a field (private or inherited too) or else a property by name, as scene data would. Lists and arrays are
        // converted element by element; a GameObject given for a component field yields that component.
        public static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Members);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType));
                    return;
                }
                var p = t.GetProperty(field, Members);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Convert(value, p.PropertyType));
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.components.Find(type.IsInstanceOfType) ?? throw new ArgumentException(go.name + " has no " + type.Name);
            }
            if (value is Component c && type == typeof(GameObject))
            {
                return c.gameObject;
            }
            if (value is IList list && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = Array.CreateInstance(element, list.Count);
                for (int i = 0; i < items.Length; i++)
                {
                    items.SetValue(Convert(list[i], element), i);
                }
                return type.IsArray ? items : Activator.CreateInstance(type, items);
            }
            return type.IsEnum ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // Scene components (not prefab assets) in hierarchy order; inactive objects only when asked.
        public static IEnumerable<T> FindAll<T>(bool includeInactive = false) where T : Object
        {
            var found = new List<T>();
            foreach (var root in roots.ToArray())
            {
                Collect(root, includeInactive, found);
            }
            return found;
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.active)
            {
                return;
            }
            foreach (var c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        // Calls the method (found by name and argument count, private too) on each behaviour of go.
        public static void SendMessage(GameObject go, string method, params object[] args)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Send(mb, method, args);
                }
            }
        }

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void Quit() => Broadcast("OnApplicationQuit");

        // Runs the [RuntimeInitializeOnLoadMethod(BeforeSceneLoad)] static methods of asm.
        public static void RunBeforeSceneLoad(Assembly asm)
        {
            foreach (var m in asm.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
            {
                if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad)
                {
                    m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
            }
        }

        // Lifecycle: Awake once, then OnEnable, when the object is (or becomes) active in the scene.
        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.go.Live)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                awake.Add(mb);
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnabled && mb.go.Live)
            {
                mb.onEnabled = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Wake(c);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (go.Live)
                {
                    Activate(child.gameObject);
                }
            }
        }

        // Leaving the scene's active part: OnDisable, and the object's coroutines stop.
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.onEnabled)
            {
                mb.onEnabled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasLive)
        {
            if (!wasLive && go.Live)
            {
                Activate(go);
            }
            else if (wasLive && !go.Live)
            {
                Deactivate(go);
            }
        }

        // enabled = false stops Update only (coroutines go on).
        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.awoken)
            {
                if (mb.enabled)
                {
                    Wake(mb);
                }
                else
                {
                    Disable(mb);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
            {
                if (c.owner == (object)owner)
                {
                    c.done = true;
                }
            }
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogError(e);
                return;
            }
            c.wait = c.routine.Current;
            c.frame = Frame;
            if (c.wait is WaitForSeconds w)
            {
                c.until = time + w.seconds;
            }
        }

        // A yield resumes in a later frame: null next frame, WaitForSeconds once its time has passed, WaitUntil when
        // its condition holds (polled once a frame), WaitForEndOfFrame after LateUpdate of the same frame.
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.wait is WaitForEndOfFrame != endOfFrame || !endOfFrame && c.frame >= Frame)
                {
                    continue;
                }
                bool ready;
                try
                {
                    // Any other yielded value resumes next frame, a bare IEnumerator included,
                    // which is never run; Unity instead runs a yielded IEnumerator as a nested
                    // coroutine and waits for it to finish.
                    ready = c.wait is WaitForSeconds ? time >= c.until - 1e-6 : c.wait is WaitUntil u ? u.predicate() : !(c.wait is Coroutine o) || o.done;
                }
                catch (Exception e)
                {
                    c.done = true;
                    Debug.LogError(e);
                    continue;
                }
                if (ready)
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void ScheduleDestroy(Object target, float delay) => doomed.Add((target, time + delay));

        static void DestroyDue()
        {
            while (doomed.Any(d => d.due <= time + 1e-6))
            {
                var due = doomed.Where(d => d.due <= time + 1e-6).ToList();
                doomed.RemoveAll(due.Contains);
                due.ForEach(d => DestroyNow(d.target));
            }
            awake.RemoveAll(mb => mb.destroyed);
        }

        // Destroys the object and its children: OnDisable (if enabled), OnDestroy on every behaviour; fake null after.
        static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                foreach (var c in go.components.ToArray())
                {
                    Kill(c);
                }
                foreach (var child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                go.destroyed = true;
                go.transform.Attach(null);
            }
            else if (target is Component component)
            {
                Kill(component);
                component.go.components.Remove(component);
            }
            target.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                // Sent even to a behaviour that never got Awake, such as one on a prefab asset or
                // on an object never active, whereas Unity calls OnDestroy only on objects that
                // have been active.
                Send(mb, "OnDestroy");
                StopCoroutines(mb);
            }
            c.destroyed = true;
        }

        static IEnumerable<MonoBehaviour> Running() => awake.ToArray().Where(mb => !mb.destroyed && mb.enabled && mb.go.Live);

        static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in Running())
            {
                if (mb.started && !mb.destroyed && mb.enabled && mb.go.Live)
                {
                    Send(mb, message, args);
                }
            }
        }

        // Messages are found by name and argument count on the class or its bases, private too; an exception is
        // printed and the loop goes on, as in Unity.
        static void Send(MonoBehaviour target, string message, params object[] args)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, message, args.Length), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(Members).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                methods[(type, message, args.Length)] = method;
            }
            try
            {
                method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
