// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the life cycle callbacks (private ones
// too), coroutines and Invoke by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject.tag == tag; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
        /// <summary>
        /// A method that no script has is skipped silently here; Unity's SendMessage logs an error
        /// by default when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }

        internal override void OnDestroyObject()
        {
            if (m_Destroyed) return;
            // Destroying a Transform destroys its whole object here; Unity refuses with an error
            // and keeps both.
            if (this is Transform) { m_GameObject.OnDestroyObject(); return; }
            if (this is MonoBehaviour mb) mb.Destroyed(m_GameObject.activeInHierarchy);
            m_Destroyed = true;
            m_GameObject.m_Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && !m_Destroyed && m_GameObject.activeInHierarchy && Engine.s_Loading == 0)
                {
                    if (value) mb.BecameActive(); else mb.BecameInactive(false);
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken, m_Started, m_Live;
        [NonSerialized] internal readonly int m_Order = ++s_Order;
        static int s_Order;

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters) { m = mi; break; }
                s_Methods[(type, name)] = m;
                return m;
            }
        }

        internal object CallMessage(string method, object arg)
        {
            var m = FindMethod(GetType(), method);
            if (m == null) return null;
            try
            {
                return m.Invoke(m.IsStatic ? null : this, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal void BecameActive()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Engine.s_Behaviours.Add(this);
                CallMessage("Awake", null);
                if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
            }
            if (enabled && !m_Live)
            {
                m_Live = true;
                CallMessage("OnEnable", null);
            }
        }

        internal void BecameInactive(bool stopCoroutines = true)
        {
            if (stopCoroutines) StopAllCoroutines();
            if (!m_Live) return;
            m_Live = false;
            CallMessage("OnDisable", null);
        }

        internal void Destroyed(bool active)
        {
            if (m_Destroyed) return;
            if (active) BecameInactive();
            StopAllCoroutines();
            Engine.CancelInvokes(this, null);
            if (m_Awoken) CallMessage("OnDestroy", null);
            m_Destroyed = true;
        }

        internal void RunStart()
        {
            m_Started = true;
            var r = CallMessage("Start", null);
            if (r is IEnumerator e) StartCoroutine(e);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value) { return Engine.StartCoroutine(this, (IEnumerator)CallMessage(methodName, value), methodName); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Done = true; }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.m_Root == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.m_Method == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
    }
}
