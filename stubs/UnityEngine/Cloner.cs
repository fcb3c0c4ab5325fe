// Plain stand-in for Unity's serialization rules in this headless build: which fields are
// serialized, Instantiate's copy of a hierarchy, and the filling of a component's empty object
// references (the scene's wiring, since no scene files exist here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Picks serialized fields by reflection, base class first, stopping at the engine's own base
    /// classes, and uses that list to copy hierarchies and assets, to give empty scene references
    /// of game components new child objects, and to replace null lists, arrays, strings and data
    /// classes with empty ones. CloneHierarchy first builds every copied object and component with
    /// a map from originals to copies, and only then copies field values, so references into the
    /// tree point at the copy; copied MonoBehaviours are registered with Engine last, which can
    /// wake them.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Unity's rule: public fields and [SerializeField] private ones, not static, readonly or [NonSerialized], no delegates.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var stack = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                stack.Insert(0, t);
            foreach (Type t in stack)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static bool IsSceneReference(Type t) => typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject);

        /// <summary>
        /// Gives each empty serialized Component or GameObject field of the game's classes a new child
        /// object named after the field, and each empty Sprite field a blank sprite, as the component
        /// wakes (before its Awake), so the host can set them first on an inactive object.
        /// </summary>
        internal static void FillSceneFields(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                if (f.FieldType == typeof(Sprite))
                {
                    if ((Object)f.GetValue(c) == null) f.SetValue(c, Sprite.Blank(f.Name));
                    continue;
                }
                if (!IsSceneReference(f.FieldType) || f.FieldType.IsAbstract || (Object)f.GetValue(c) != null) continue;
                if (f.FieldType == c.GetType()) continue;
                var child = new GameObject(f.Name);
                child.transform.SetParent(c.transform, false);
                f.SetValue(c, f.FieldType == typeof(GameObject) ? child : (object)child.GetComponent(f.FieldType));
            }
        }

        internal static GameObject CloneHierarchy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CopyObjects(original, null, map, pairs);
            foreach (var (from, to) in pairs)
            {
                foreach (FieldInfo f in SerializedFields(from.GetType()))
                    f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
                if (to is Behaviour b && from is Behaviour fb) b.enabled = fb.enabled;
            }
            foreach (var (_, to) in pairs)
                if (to is MonoBehaviour mb) Engine.Register(mb);
            return copy;
        }

        static GameObject CopyObjects(GameObject from, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // Unity appends "(Clone)" to the root's name even when it already ends with it, giving
            // "(Clone)(Clone)"; here such a name is kept as it is.
            var go = new GameObject(from.name.EndsWith("(Clone)") || parent != null ? from.name : from.name + "(Clone)");
            go.activeSelfFlag = from.activeSelfFlag;
            map[from] = go;
            RectTransform ft = (RectTransform)from.transform, tt = (RectTransform)go.transform;
            tt.localPosition = ft.localPosition; tt.localRotation = ft.localRotation; tt.localScale = ft.localScale;
            tt.sizeDelta = ft.sizeDelta; tt.anchorMin = ft.anchorMin; tt.anchorMax = ft.anchorMax;
            map[ft] = tt;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Component c in from.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                nc.name = go.name;
                go.components.Add(nc);
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (Transform child in from.transform.children.ToArray())
                CopyObjects(child.gameObject, go.transform, map, pairs);
            return go;
        }

        internal static ScriptableObject CloneAsset(ScriptableObject original)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
            copy.name = original.name + "(Clone)";
            var map = new Dictionary<Object, Object>();
            foreach (FieldInfo f in SerializedFields(original.GetType()))
                f.SetValue(copy, CloneValue(f.GetValue(original), map, 0));
            return copy;
        }

        /// <summary>Copies serialized data; object references inside the copied hierarchy point into the copy.</summary>
        static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            // Unity copies an event's persistent listeners into the clone; here the clone gets a
            // new, empty event of the same type.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || depth > 10) return value;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(vt.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) result.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return result;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !vt.IsGenericType)
            {
                object copy = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
                foreach (FieldInfo f in SerializedFields(vt))
                    f.SetValue(copy, CloneValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }

        /// <summary>Unity leaves no serialized list, array or serializable class empty: null ones become new and empty.</summary>
        internal static void FillNulls(object target, int depth = 0)
        {
            if (target == null || depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                    else if (t == typeof(string)) value = string.Empty;
                    else if (IsDataClass(t) && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                    else continue;
                    f.SetValue(target, value);
                }
                if (IsDataClass(t)) FillNulls(value, depth + 1);
                else if (value is IList list)
                    foreach (object item in list)
                        if (item != null && IsDataClass(item.GetType())) FillNulls(item, depth + 1);
            }
        }
        static bool IsDataClass(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
                                          && !t.IsArray && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
    }
}
