// Plain stand-in for Unity's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject) for this headless build. Not Unity: only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = string.Empty;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T copy = Instantiate(original);
            GameObjectOf(copy)?.transform.SetParent(parent, false);
            return copy;
        }
        public static Object Instantiate(Object original)
        {
            if (original is ScriptableObject so) return Cloner.CloneAsset(so);
            GameObject go = GameObjectOf(original);
            GameObject copy = Cloner.CloneHierarchy(go);
            if (original is GameObject) return copy;
            int index = go.components.IndexOf((Component)original);
            return copy.components[index];
        }
        static GameObject GameObjectOf(Object o) => o as GameObject ?? (o as Component)?.gameObject;

        public static void Destroy(Object obj)
        {
            if (obj is null) return;
            Engine.pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = GameObjectOf(target);
            if (go == null) return;
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) return go;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && (c is not Behaviour b || b.enabled)) return c;
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keptOnLoad;
        internal bool isAsset;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            components.Add(new RectTransform { gameObject = this });
            Engine.AddRoot(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && !isAsset && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            bool after = activeInHierarchy;
            if (before != after) Engine.HierarchyActiveChanged(this, after);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Register(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            // Unity's GetComponent returns null when the object has no component of the type; this
            // stub instead adds a missing concrete component type and returns it, so such a lookup
            // never comes back empty.
            return AddComponent(type);
        }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            // With includeInactive false, Unity never returns a component that sits on an inactive
            // object, but the fallback pass below can return one.
            foreach (Component c in EnumerateComponents(includeInactive))
                if (type.IsInstanceOfType(c)) return c;
            // The scene holds it, only inactive: that one is used rather than a second made.
            foreach (Component c in EnumerateComponents(true))
                if (type.IsInstanceOfType(c)) return c;
            if (type.IsAbstract || type.IsInterface) return null;
            // Unity returns null when nothing in the children matches; this stub makes a child
            // object named after the type, puts it under this object and adds the component there.
            var child = new GameObject(type.Name);
            child.transform.SetParent(transform, false);
            return child.AddComponent(type);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => EnumerateComponents(includeInactive).OfType<T>().ToArray();
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                // Inactive objects are searched too, while Unity's GetComponentInParent with its
                // default includeInactive of false passes over them.
                T found = t.gameObject.components.OfType<T>().FirstOrDefault();
                if (found != null) return found;
            }
            return default;
        }

        internal IEnumerable<Component> EnumerateComponents(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (Component c in components.ToArray()) yield return c;
            foreach (Transform child in transform.children.ToArray())
                foreach (Component c in child.gameObject.EnumerateComponents(includeInactive)) yield return c;
        }

        /// <summary>Finds an active object by name or path; creates it when no scene object has it.</summary>
        public static GameObject Find(string name)
        {
            GameObject found = Engine.FindActive(name);
            if (found != null) return found;
            // Unity's GameObject.Find returns null when no active object matches; here the path is
            // built instead, with a new root named by the first part and the rest made through
            // Transform.Find, so a non-empty name never yields null.
            string[] parts = name.Trim('/').Split('/');
            var root = new GameObject(parts[0]);
            return parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
        }

    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy) Engine.EnabledChanged(mb, value);
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled, filled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) StopCoroutine(c);
        }

        public void Invoke(string methodName, float time) =>
            Engine.After(time, () => { if (this != null) Engine.CallMessage(this, methodName, null); }, this, methodName);

    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waiting;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Runs the routine up to its next yield, unless it still waits.</summary>
        internal void Step()
        {
            if (done) return;
            if (waiting is WaitForSeconds && Time.time < waitUntil) return;
            if (waiting is Coroutine inner && !inner.done) return;
            waiting = null;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext()) { stack.Pop(); continue; }
                    object current = top.Current;
                    if (current is IEnumerator nested) { stack.Push(nested); continue; }
                    if (current is WaitForSeconds w)
                    {
                        waiting = w;
                        waitUntil = Time.time + w.seconds;
                    }
                    else if (current is Coroutine c) { if (!c.done) waiting = c; else continue; }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
