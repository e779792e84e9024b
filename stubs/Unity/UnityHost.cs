// Stand-in for the Unity engine (which can't be had here): the part Unity itself plays - the frame loop on
// simulated time, the life-cycle messages by name, coroutines, Instantiate and Destroy. Plain, for running
// the game's scripts headless; the host (example, tests) drives it through UnityHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class UnityHost
    {
        public static float FrameTime = 1f / 30f;
        public static Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        public static Action<int> SceneLoader;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>(), started = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool inStep;
        static int frame, pendingScene = -1;
        internal static double time, realtime;

        // One frame: pending Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame destroys, scene load.
        public static void Step()
        {
            frame++;
            Time.deltaTime = FrameTime * Time.timeScale;
            time += Time.deltaTime;
            realtime += FrameTime;
            inStep = true;
            try
            {
                RunStarts();
                // FixedUpdate runs exactly once per Step here, unlike Unity, which calls it on its
                // fixed timestep, so zero or several times in one frame.
                Each("FixedUpdate");
                Each("Update");
                foreach (Coroutine c in routines.ToArray()) if (!c.done && Ready(c)) Advance(c);
                routines.RemoveAll(c => c.done);
                Each("LateUpdate");
            }
            finally { inStep = false; }
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                pendingScene = -1;
                foreach (GameObject go in SceneObjects().ToArray())
                    if ((object)go.transform.parent == null && !go.keep) DestroyNow(go);
                SceneLoader?.Invoke(scene);
            }
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

        public static bool RunUntil(Func<bool> done, int maxFrames = 5000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        // A GameObject that is an asset: not in the scene, no life cycle; children parented under it are part of it.
        public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

        public static IEnumerable<GameObject> SceneObjects() { return objects.Where(go => !go.destroyed && !go.IsAsset).ToList(); }

        // Tears every scene object down as the engine does on quit (OnDisable, OnDestroy), then clears the state.
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects().ToArray())
                if ((object)go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            pendingStart.Clear();
            started.Clear();
            routines.Clear();
            destroyQueue.Clear();
            inStep = false;
            frame = 0;
            pendingScene = -1;
            time = realtime = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            PlayerPrefs.values.Clear();
            Assets.Clear();
            SceneLoader = null;
        }

        public static void Quit()
        {
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour b && b.awoken && !b.destroyed) Send(b, "OnApplicationQuit", null, false);
        }

        internal static void LoadScene(int index) { pendingScene = index; }

        // ---- life cycle ----

        internal static bool Live(GameObject go) { return !go.destroyed && go.activeInHierarchy && !go.IsAsset; }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake", null, false);
                if (b.destroyed || !Live(b.gameObject)) return;
            }
            if (b.enabled && !b.onEnabled)
            {
                b.onEnabled = true;
                Send(b, "OnEnable", null, false);
            }
            if (!b.started && !b.startQueued)
            {
                b.startQueued = true;
                pendingStart.Add(b);
            }
        }

        // The object's activeInHierarchy (or its being in the scene) changed: wake or put to sleep its subtree.
        internal static void ActivationChanged(GameObject go, bool on)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (on)
                {
                    if (Live(go)) Wake(b);
                    continue;
                }
                StopRoutines(b, null);
                if (b.onEnabled)
                {
                    b.onEnabled = false;
                    Send(b, "OnDisable", null, false);
                }
            }
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.active) ActivationChanged(t.gameObject, on);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.awoken || b.destroyed || !Live(b.gameObject)) return;
            if (b.enabled) Wake(b);
            else if (b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable", null, false);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in pendingStart.ToArray())
            {
                if (b.destroyed) pendingStart.Remove(b);
                if (!b.onEnabled || b.started) continue;
                pendingStart.Remove(b);
                b.started = true;
                started.Add(b);
                Send(b, "Start", null, false);
            }
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in started.ToArray())
                if (b.onEnabled && !b.destroyed) Send(b, message, null, false);
        }

        // Finds a method by name (public or private, declared on the type or a base type) with 0 or 1 parameter.
        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        // Calls the method and returns its result; exceptions thrown by it are logged, as Unity does.
        internal static object Call(MonoBehaviour b, string name, object value)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // A message: calls the method if there is one (a method returning IEnumerator is started as a coroutine).
        internal static bool Send(MonoBehaviour b, string name, object value, bool withValue)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null || (!withValue && m.GetParameters().Length > 0)) return false;
            if (Call(b, name, value) is IEnumerator routine) StartRoutine(b, routine, null);
            return true;
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (owner.destroyed || !Live(owner.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, method = method };
            c.stack.Push(routine);
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in routines)
                if (c.owner == (object)owner && (method == null || c.method == method)) c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (frame <= c.frame) return false;
            if (c.wait is WaitForSeconds) return time >= c.until;
            if (c.wait is WaitForSecondsRealtime) return realtime >= c.until;
            if (c.wait is Coroutine inner) return inner.done;
            return true;
        }

        // Runs the coroutine up to its next yield (nested IEnumerators run in place).
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.frame = frame;
                if (y is WaitForSeconds w) c.until = time + w.seconds;
                if (y is WaitForSecondsRealtime r) c.until = realtime + r.seconds;
                return;
            }
        }

        // ---- Destroy ----

        // Deferred to the end of the frame during Step, at once otherwise.
        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (inStep) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }
            else DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Subtree(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToArray()) Bury(c);
                go.transform.Detach();
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is ignored without a word here; Unity also refuses it,
                // but logs an error.
                if (c is Transform) return;
                Bury(c);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.transform.children) Subtree(t.gameObject, into);
        }

        // OnDisable then OnDestroy; coroutines stop.
        static void Bury(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            StopRoutines(b, null);
            pendingStart.Remove(b);
            started.Remove(b);
            if (b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable", null, false);
            }
            if (b.awoken) Send(b, "OnDestroy", null, false);
        }

        // ---- Instantiate ----

        // Deep clone of the tree with its components: public and [SerializeField] fields are copied, references
        // into the original tree re-pointed to the clone; then Awake/OnEnable of the clone's components.
        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            if (Live(root)) ActivationChanged(root, true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject s, Transform parent, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(s.name) { tag = s.tag, layer = s.layer, active = s.active };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.localPosition = s.transform.localPosition;
            g.transform.localScale = s.transform.localScale;
            g.transform.localEulerAngles = s.transform.localEulerAngles;
            if (parent != null) g.transform.parent = parent;
            foreach (Component c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g;
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform t in s.transform.children) CloneTree(t.gameObject, g.transform, map);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Copyable(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
        }

        // The field types Unity would copy: plain values, engine objects, arrays and lists of them, [Serializable] classes.
        static bool Copyable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Copyable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsClass && t != typeof(object) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                    && t.IsDefined(typeof(SerializableAttribute), false));
        }

        static object CopyValue(object v, Type type, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object n) ? n : o;
            if (type.IsArray)
            {
                Array a = (Array)v, r = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map), i);
                return r;
            }
            if (v is IList list)
            {
                IList r = (IList)Activator.CreateInstance(type);
                foreach (object e in list) r.Add(CopyValue(e, type.GetGenericArguments()[0], map));
                return r;
            }
            if (type.IsClass && type != typeof(string))
            {
                object r = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, r, map);
                return r;
            }
            return v;
        }
    }
}
