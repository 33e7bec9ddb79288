// Stand-in for UnityEngine's object model and player loop: Object, GameObject, Component,
// MonoBehaviour with its message methods, coroutines, Instantiate, Destroy and scene loading.
// Written from the game's callers; Stubs.Host drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() { return id; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

        public override int GetHashCode() { return id; }

        public static void Destroy(Object o) { Engine.destroyQueue.Add(o); }

        public static void DestroyImmediate(Object o) { Engine.Destroy(o); }

        public static void DontDestroyOnLoad(Object o) { (o as GameObject ?? ((Component)o).gameObject).keep = true; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original); }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.Active<Component>().FirstOrDefault(c => type.IsInstanceOfType(c));
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep;
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (!Engine.building && activeInHierarchy) Engine.Enable(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy && !Engine.building) Engine.Activate(this, value);
        }

        /// <summary>The first active object at a "Parent/Child" path.</summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            foreach (var go in Engine.objects.Where(g => g.name == names[0] && g.activeInHierarchy))
            {
                var t = go.transform;
                for (int i = 1; i < names.Length && t != null; i++)
                    t = t.children.FirstOrDefault(c => c.name == names[i] && c.gameObject.activeInHierarchy);
                if (t != null) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (var child in t.children) Collect(child, includeInactive, found);
        }

        /// <summary>Instantiate's copy: public and [SerializeField] fields, pointing into the copied hierarchy.</summary>
        internal virtual void CopyTo(Component copy, Dictionary<Object, Object> map)
        {
            // Each public or [SerializeField] field is copied whatever its type. A List, or any
            // other reference that is neither an array nor a mapped Object, is shared with the
            // original. Unity copies only fields of serializable types and gives the copy its own
            // lists.
            for (var type = GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(copy, Map(f.GetValue(this), map));
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var copy)) return copy;
            if (value is Array array)
            {
                var mapped = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) mapped.SetValue(Map(array.GetValue(i), map), i);
                return mapped;
            }
            return value;
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// The coroutine starts even when the object is inactive. Unity instead logs an error and
        /// does not start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Resume(co);
            return co;
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double since;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Action> later = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        internal static int frame, pendingScene = -1;

        /// <summary>A message method: the most-derived class's first, whatever its visibility.</summary>
        static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static void Send(MonoBehaviour target, string message)
        {
            var m = Method(target.GetType(), message);
            if (m != null) Guard(() => m.Invoke(target, null));
        }

        /// <summary>As in Unity, an exception in a script is logged and the loop goes on.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e is TargetInvocationException ? e.InnerException : e); }
        }

        internal static void Enable(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
            }
            else if (c is Animation animation) animation.PlayAutomatically();
        }

        internal static void Activate(GameObject go, bool on)
        {
            foreach (var c in go.components.ToArray())
            {
                if (go.activeInHierarchy != on) return;
                if (on) Enable(c);
                else if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDisable");
                else if (c is Animation animation) animation.Stop();
            }
            if (!on) coroutines.RemoveAll(co => co.owner.gameObject == go);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.active) Activate(child.gameObject, on);
        }

        internal static void Destroy(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (var c in go.components.ToArray()) Destroy(c);
                go.transform.parent = null;
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                // Only OnDestroy is sent here. Unity first sends OnDisable to an enabled behaviour
                // on an active object.
                if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                coroutines.RemoveAll(co => co.owner == c);
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        internal static Object Instantiate(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) c.CopyTo((Component)pair.Value, map);
            if (!building && copy.activeInHierarchy) Activate(copy, true);
            return map.TryGetValue(original, out var result) ? result : copy;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform);
            copy.transform.parent = parent;
            foreach (var c in source.components.Where(c => !(c is Transform)))
            {
                var made = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(made);
                map[c] = made;
            }
            foreach (var child in source.transform.children) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static void Resume(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                co.since = Time.now;
                co.frame = frame;
                return;
            }
            coroutines.Remove(co);
        }

        /// <summary>The components of type T on active objects, in a list that the caller's calls may not change.</summary>
        internal static List<T> Active<T>()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();
        }

        /// <summary>Whether a component taken from Active is still there after the calls made since.</summary>
        static bool StillActive(Component c)
        {
            return c && c.gameObject.activeInHierarchy;
        }

        /// <summary>One frame: later callbacks, Starts, Updates, coroutines, animations, destroys, a scene load.</summary>
        internal static void Frame()
        {
            // Each frame adds exactly 1/60 s of game time however much real time passes.
            // FixedUpdate and LateUpdate are never sent, unlike in Unity's player loop.
            frame++;
            Time.now += 1 / 60.0;
            var calls = later.ToArray();
            later.Clear();
            foreach (var call in calls) Guard(call);
            foreach (var mb in Active<MonoBehaviour>())
                if (!mb.started && StillActive(mb))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            foreach (var mb in Active<MonoBehaviour>())
                if (mb.started && StillActive(mb)) Send(mb, "Update");
            foreach (var co in coroutines.ToArray())
            {
                if (!coroutines.Contains(co) || co.frame == frame) continue;
                if (co.wait is WaitForSeconds w ? Time.now - co.since >= w.seconds - 1e-5 : !(co.wait is AsyncOperation op) || op.isDone)
                    Resume(co);
            }
            foreach (var animation in Active<Animation>())
                if (StillActive(animation)) animation.Step(Time.deltaTime);
            Input.down = Input.up = false;
            var doomed = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in doomed) Destroy(o);
            if (pendingScene >= 0) LoadNow(pendingScene);
        }

        /// <summary>Every object not kept with DontDestroyOnLoad goes, then the build list's entry builds the scene.</summary>
        internal static void LoadNow(int index)
        {
            pendingScene = -1;
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) Destroy(go);
            int first = objects.Count;
            building = true;
            try { Stubs.Host.Scenes[index](); }
            finally { building = false; }
            foreach (var go in objects.Skip(first).ToList())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) Enable(c);
        }
    }
}
