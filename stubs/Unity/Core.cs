// Stand-in for the Unity engine (which can't be had here): objects, components, the object tree and
// MonoBehaviour. Plain, for running the game's scripts headless; the life cycle itself is in UnityHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c && (object)c.gameObject != null ? c.gameObject.name : objectName; }
            set { if (this is Component c && (object)c.gameObject != null) c.gameObject.name = value; else objectName = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original)
        {
            if (original is GameObject || original is Component) return UnityHost.Clone(original);
            // A null original gives null here, where Unity throws an ArgumentException; objects
            // that are neither GameObject nor Component are copied shallowly with MemberwiseClone.
            return original == null ? null : (Object)original.MemberwiseClone();
        }
        public static void Destroy(Object obj) { UnityHost.Destroy(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // This marks the whole tree from its root, so calling it on a child keeps the root and
            // all its children; Unity only applies DontDestroyOnLoad to root GameObjects and logs
            // a warning for a child.
            if (go != null) go.transform.Root.gameObject.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, asset, keep;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            UnityHost.objects.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool IsAsset { get { return transform.Root.gameObject.asset; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = UnityHost.Live(this);
            active = value;
            if (was != UnityHost.Live(this)) UnityHost.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && UnityHost.Live(this)) UnityHost.Wake(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        // Calls the method of that name (public or private, 0 or 1 parameter) on every MonoBehaviour here.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy && !destroyed)
                foreach (Component c in components.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed) received |= UnityHost.Send(b, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            // A tag that is not defined gives an empty array here, where Unity throws a
            // UnityException.
            foreach (GameObject go in UnityHost.SceneObjects()) if (go.tag == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set { if (isEnabled != value) { isEnabled = value; if (this is MonoBehaviour b) UnityHost.EnabledChanged(b); } }
        }
    }

    /// <summary>
    /// Only enabled is there; in Unity BoxCollider derives from Collider, which is a Component
    /// rather than a Behaviour, and it carries size, center and physics.
    /// </summary>
    public sealed class BoxCollider : Behaviour { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started, startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) { return UnityHost.StartRoutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            return UnityHost.StartRoutine(this, UnityHost.Call(this, methodName, value) as IEnumerator, methodName);
        }
        // Stops only the coroutines started by this name, as Unity does.
        public void StopCoroutine(string methodName) { UnityHost.StopRoutines(this, methodName); }
        public void StopAllCoroutines() { UnityHost.StopRoutines(this, null); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public void SetParent(Transform p)
        {
            if (ReferenceEquals(p, parentTransform)) return;
            bool was = UnityHost.Live(gameObject);
            parentTransform?.children.Remove(this);
            // localPosition stays as it was, so the world position follows the new parent; Unity's
            // SetParent(p) and its parent setter keep the world position instead.
            parentTransform = p;
            p?.children.Add(this);
            if (was != UnityHost.Live(gameObject)) UnityHost.ActivationChanged(gameObject, !was);
        }
        internal void Detach()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }
        internal Transform Root { get { return parentTransform == null ? this : parentTransform.Root; } }

        // Path of child names separated by '/'; inactive children are found too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform GetChild(int index) { return children[index]; }
        public int childCount { get { return children.Count; } }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles { get; set; }
        // World position: the parents' positions added up (no rotation or scale in this stand-in).
        public Vector3 position
        {
            get
            {
                Vector3 p = parentTransform == null ? Vector3.zero : parentTransform.position, l = localPosition;
                return new Vector3(p.x + l.x, p.y + l.y, p.z + l.z);
            }
            set
            {
                Vector3 p = parentTransform == null ? Vector3.zero : parentTransform.position;
                localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    // A running coroutine: a stack of iterators (nested IEnumerators) and what it waits for.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }
}
