// Stand-in for Unity's UnityEngine.Object: names, Unity null semantics, Instantiate as a deep copy
// with references inside the copy remapped, Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] string m_Name = "";
        static int s_NextId;
        [NonSerialized] readonly int m_Id = ++s_NextId;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return m_Id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        /// <summary>
        /// A destroyed object thus equals any non-Object value, which the cast turns into null;
        /// Unity's Equals returns false for any non-Object argument.
        /// </summary>
        public override bool Equals(object other) { return this == (other as Object); }
        public override int GetHashCode() { return m_Id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Engine.Schedule(t, () => DestroyImmediate(obj));
            else Engine.s_PendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.OnDestroyObject();
        }
        internal virtual void OnDestroyObject() { m_Destroyed = true; }

        /// <summary>
        /// Does nothing here; in Unity it keeps the target alive through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.All)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) list.Add(g);
                foreach (var c in go.m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            }
            return list.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = Clone(original, null);
            var t = TransformOf(copy);
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

        static Transform TransformOf(Object o)
        {
            if (o is GameObject g) return g.transform;
            if (o is Component c) return c.transform;
            return null;
        }

        static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Copies every field as is, the readonly instance ID and the name too, so the copy
            // shares the source's ID and lacks the "(Clone)" suffix; Unity gives a new ID and adds
            // that suffix.
            if (source == null) return (Object)original.MemberwiseClone();
            var map = new Dictionary<Object, Object>();
            Engine.s_Loading++;
            GameObject copy;
            try
            {
                copy = CopyTree(source, parent, map);
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
            }
            finally { Engine.s_Loading--; }
            if (Engine.s_Loading == 0) copy.Activated();
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag; go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                map[c] = go.AddComponentOnly(c.GetType());
            }
            foreach (Transform child in src.transform.m_Children.ToArray()) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static readonly Assembly s_StandIn = typeof(Object).Assembly;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    // Private fields of classes from an assembly named Plugins are copied even
                    // without [SerializeField]; Unity copies such a field only when it carries
                    // that attribute.
                    bool standIn = t.Assembly == s_StandIn || t.Assembly.GetName().Name == "Plugins";
                    if (f.IsPublic || standIn || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsPrimitive || v is string || type.IsEnum || depth > 8) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate))
            {
                var copy = type.IsValueType ? v : Activator.CreateInstance(type, true);
                if (copy == null) return v;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            // Anything else, such as a dictionary or an instance of a class without
            // [Serializable], is shared with the source; Unity skips such fields, so its copy
            // keeps its own constructor's value.
            return v;
        }
    }
}
