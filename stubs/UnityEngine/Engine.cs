// Stand-in for the Unity engine: the object registry, lifecycle messages, coroutines, Invoke, cloning,
// destruction, scene loading and the frame loop that the host drives in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        internal static string pendingScene;
        internal static string activeScene = "";

        class Timer
        {
            public float due;
            public bool scaled;
            public Action action;
            public MonoBehaviour owner;
            public string method;
        }

        internal static void Register(GameObject go) => all.Add(go);

        internal static IEnumerable<GameObject> Live() => all.Where(g => !g.destroyed && !g.asset).ToArray();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message on one script, as Unity does: exceptions are logged and play goes on.</summary>
        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            try
            {
                // A message that returns IEnumerator is called and its iterator dropped, so its
                // body never runs; Unity runs an IEnumerator Start as a coroutine.
                m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) Send(mb, name, arg);
        }

        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Subtree(child.gameObject))
                    yield return g;
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject go) =>
            Subtree(go).Select(g => (g, g.activeInHierarchy)).ToList();

        internal static void ApplyActiveChanges(List<(GameObject, bool)> before)
        {
            if (building) return;
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (was == now) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (now) Wake(mb);
                    else Disable(mb);
                }
            }
        }

        /// <summary>Awake once, then OnEnable, when the script's object is active.</summary>
        internal static void Wake(Component c)
        {
            if (building || !(c is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            StopCoroutines(mb, c => true);
            SendOnDisable(mb);
        }

        /// <summary>OnDisable once for each OnEnable.</summary>
        static void SendOnDisable(MonoBehaviour mb)
        {
            if (mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb);
            else SendOnDisable(mb);
        }

        // ---------------- coroutines and timers ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && match(c)).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        /// <summary>Runs a coroutine until its next wait.</summary>
        static void Step(Coroutine co)
        {
            co.waitingFor = null;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.stack.Clear();
                }
                if (co.done) return;
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w) co.waitingFor = Time.time + w.seconds;
                else co.waitingFor = y ?? "frame";
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (w)
            {
                case float due: return Time.time >= due - 1e-4f;
                case Coroutine other: return other.done;
                case CustomYieldInstruction c: return !c.keepWaiting;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null) { coroutines.Remove(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void After(float delay, bool scaled, Action action)
        {
            timers.Add(new Timer { due = (scaled ? Time.time : Time.unscaledTime) + delay, scaled = scaled, action = action });
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            timers.Add(new Timer { due = Time.time + delay, scaled = true, owner = owner, method = method });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            timers.RemoveAll(t => t.owner == (object)owner && t.method == method);

        static void RunTimers()
        {
            foreach (Timer t in timers.OrderBy(t => t.due).ToArray())
            {
                if ((t.scaled ? Time.time : Time.unscaledTime) < t.due - 1e-4f || !timers.Contains(t)) continue;
                timers.Remove(t);
                if (t.owner is null) t.action();
                else if (!t.owner.destroyed) Send(t.owner, t.method);
            }
        }

        // ---------------- cloning ----------------

        internal static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var pair in map) CopyFields(pair.Key, pair.Value, map);
            building = wasBuilding;
            if (!building) WakeTree(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelfFlag = source.activeSelfFlag };
            map[source] = go;
            var rt = (RectTransform)go.transform;
            var st = (RectTransform)source.transform;
            rt.localPosition = st.localPosition;
            rt.localRotation = st.localRotation;
            rt.localScale = st.localScale;
            rt.sizeDelta = st.sizeDelta;
            rt.pivot = st.pivot;
            map[st] = rt;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.children)
                CopyTree(child.gameObject, map).transform.SetParent(rt, false);
            return go;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (!(from is Component c) || c is Transform) return;
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                if (f.IsInitOnly || f.IsNotSerialized) continue;
                if (!c.CopiesAllFields && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                object v = f.GetValue(from);
                if (!c.CopiesAllFields && !Serializable(f.FieldType)) continue;
                f.SetValue(to, Remap(v, map));
            }
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        /// <summary>
        /// Any struct counts as copyable here, while Unity copies only built-in structs and those
        /// marked Serializable; instances of ordinary classes are skipped, while Unity copies those
        /// marked Serializable.
        /// </summary>
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return false;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            // A UnityEvent field comes out as a new empty event, whereas Unity's Instantiate
            // copies the persistent listeners set on the original.
            if (v is Events.UnityEvent) return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) nl.Add(Remap(e, map));
                return nl;
            }
            return v;
        }

        internal static void WakeTree(GameObject root)
        {
            foreach (GameObject go in Subtree(root).ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed) Wake(c);
            }
        }

        // ---------------- destruction ----------------

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (GameObject g in Subtree(go).Reverse().ToArray())
                {
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed)
                        {
                            SendOnDisable(mb);
                            if (mb.awoken) Send(mb, "OnDestroy");
                        }
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
                    }
                    g.destroyed = true;
                    all.Remove(g);
                }
                go.transform.parentT?.children.Remove(go.transform);
            }
            else if (obj is Component comp && !(comp is Transform))
            {
                if (comp is MonoBehaviour mb)
                {
                    SendOnDisable(mb);
                    if (mb.awoken) Send(mb, "OnDestroy");
                    StopCoroutines(mb, x => true);
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        // ---------------- scenes and the frame loop ----------------

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in all.Where(g => g.transform.parent == null && !g.keep && !g.asset).ToArray())
                DestroyNow(go);
            activeScene = name;
            int first = all.Count;
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in all.Skip(first).Where(g => g.transform.parent == null && !g.asset).ToArray())
                WakeTree(go);
            SceneManager.RaiseLoaded(name);
        }

        internal static void Frame()
        {
            // Every frame advances exactly FrameTime of unscaled time, so Time follows the frame
            // count, where Unity measures the real time between frames.
            const float dt = EngineHost.FrameTime;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledDeltaTime = dt;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;
            Time.frameCount++;
            foreach (MonoBehaviour mb in Scripts())
                if (!mb.started && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            fixedTime += Time.deltaTime;
            // The number of fixed steps in one frame has no cap here, unlike Unity, which limits
            // how far one frame can advance by Time.maximumDeltaTime.
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                Call("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            Call("Update");
            RunTimers();
            RunCoroutines(false);
            Call("LateUpdate");
            RunCoroutines(true);
            Input.EndFrame();
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
            destroyQueue.Clear();
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadNow(s);
            }
        }

        static float fixedTime;

        static IEnumerable<MonoBehaviour> Scripts() =>
            Live().SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();

        static void Call(string message)
        {
            foreach (MonoBehaviour mb in Scripts())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Send(mb, message);
        }

        internal static void SendAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in Scripts())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy)
                    Send(mb, message, arg);
        }

        internal static void Reset()
        {
            foreach (GameObject go in all.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            Social.Active = null;
            Networking.NetworkServer.active = false;
            Networking.NetworkServer.connections.Clear();
            all.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            timers.Clear();
            scenes.Clear();
            pendingScene = null;
            activeScene = "";
            fixedTime = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Unload();
            SceneManager.ClearHandlers();
            EngineHost.QuitRequested = false;
        }
    }

    /// <summary>The host program's handle on the engine stand-in: scenes, the frame loop and the input.</summary>
    public static class EngineHost
    {
        /// <summary>Simulated seconds per frame.</summary>
        public const float FrameTime = 0.02f;
        public static bool QuitRequested;
        public static readonly List<string> Logged = new List<string>();

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;

        public static void MakePrefab(GameObject go)
        {
            go.asset = true;
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
        }

        public static void Boot(string firstScene) => Engine.LoadNow(firstScene);

        public static void Frame() => Engine.Frame();

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Engine.Frame();
        }

        public static void SetPointer(bool pressed, Vector2 screenPixels) => Input.SetPointer(pressed, screenPixels);

        public static void KeyUp(KeyCode key) => Input.keysUp.Add(key);

        public static void Reset()
        {
            Engine.Reset();
            Logged.Clear();
        }

        public static GameObject[] SceneObjects() =>
            Engine.Live().Where(g => g.transform.parent == null).ToArray();
    }
}
