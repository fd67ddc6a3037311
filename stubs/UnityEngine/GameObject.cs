// Stand-in for Unity's GameObject: components, tags, activation that propagates activeInHierarchy
// and fires Awake/OnEnable/OnDisable, Find by path and tag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        static readonly List<GameObject> s_All = new List<GameObject>();
        internal static IEnumerable<GameObject> All { get { return s_All.ToArray(); } }

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal Scene m_Scene;
        Transform m_Transform;

        /// <summary>
        /// Any string is accepted as a tag here; Unity rejects a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = SceneManager.GetActiveScene();
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            s_All.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        public Scene scene { get { return transform.root.gameObject.m_Scene; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool parentActive = m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy;
            m_ActiveSelf = value;
            if (!parentActive || Engine.s_Loading > 0) return;
            if (value) Activated(); else Deactivated();
        }

        // Awake and OnEnable for every newly active object of the subtree, parents first.
        internal void Activated()
        {
            if (!activeInHierarchy) return;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && m_ActiveSelf && activeInHierarchy) mb.BecameActive();
            foreach (var child in m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) child.gameObject.Activated();
        }

        internal void Deactivated()
        {
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb) mb.BecameInactive();
            foreach (var child in m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) child.gameObject.Deactivated();
        }

        internal override void OnDestroyObject()
        {
            if (m_Destroyed) return;
            foreach (var child in m_Transform.m_Children.ToArray()) child.gameObject.OnDestroyObject();
            bool active = activeInHierarchy;
            foreach (var c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.Destroyed(active);
                c.m_Destroyed = true;
            }
            m_Transform.SetParent(null);
            m_Destroyed = true;
            s_All.Remove(this);
        }

        internal void OnDestroyObjectSilently()
        {
            foreach (var c in m_Components) c.m_Destroyed = true;
            m_Destroyed = true;
            s_All.Remove(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            return AddComponentOnly(type);
        }
        internal Component AddComponentOnly(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && Engine.s_Loading == 0 && activeInHierarchy) mb.BecameActive();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Array.FindAll(GetComponentsInChildren<Component>(includeInactive), type.IsInstanceOfType);
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.m_Transform.m_Children) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SendMessage(string methodName) { SendToScripts(methodName, null); }
        public void SendMessage(string methodName, object value) { SendToScripts(methodName, value); }

        internal void SendToScripts(string method, object arg)
        {
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.enabled && !mb.m_Destroyed) mb.CallMessage(method, arg);
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in s_All)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = t != null && t.gameObject.name == parts[i];
                }
                if (ok && (!rooted || t.m_Parent == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag nobody uses just gives null here; Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return s_All.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
    }
}
