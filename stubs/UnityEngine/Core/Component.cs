// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: component lookups, enabled with OnEnable/OnDisable, the script lifecycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        /// <summary>
        /// Still returns the object after the component is destroyed; in Unity, reading it from a
        /// destroyed component throws MissingReferenceException.
        /// </summary>
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.m_Transform; } }
        internal override string GetName() { return m_GameObject != null ? m_GameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }
        public bool CompareTag(string tag) { return m_GameObject != null && m_GameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return m_GameObject?.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject == null ? default(T) : m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject == null ? new T[0] : m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject == null ? default(T) : m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject == null ? new T[0] : m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject == null ? default(T) : m_GameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (this is MonoBehaviour mb) { mb.Deactivate(true); mb.Remove(); }
            m_Destroyed = true;
            m_GameObject?.m_Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                (this as MonoBehaviour)?.EnabledChanged();
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> s_All = new List<MonoBehaviour>();
        internal bool m_Awoken, m_Live, m_Started, m_StartQueued;

        internal static void Register(MonoBehaviour mb) { s_All.Add(mb); }

        // The object became active in the hierarchy (or the script was added to an active one).
        internal void Activate()
        {
            if (m_Destroyed) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                Messages.Send(this, "Awake");
                if (m_Destroyed || !m_GameObject.activeInHierarchy) return;
            }
            if (m_Enabled && !m_Live) Enable();
        }
        void Enable()
        {
            m_Live = true;
            Messages.Send(this, "OnEnable");
            if (!m_Started && !m_StartQueued && m_Live)
            {
                m_StartQueued = true;
                EngineLoop.s_PendingStart.Add(this);
            }
        }
        internal void Deactivate(bool stopCoroutines)
        {
            if (m_Live)
            {
                m_Live = false;
                Messages.Send(this, "OnDisable");
            }
            if (stopCoroutines) EngineLoop.StopCoroutines(this, null);
        }
        internal void EnabledChanged()
        {
            if (m_GameObject == null || !m_Awoken || m_Destroyed || !m_GameObject.activeInHierarchy) return;
            if (m_Enabled) { if (!m_Live) Enable(); }
            else Deactivate(false);
        }
        internal void Remove()
        {
            bool awoken = m_Awoken;
            m_Awoken = false;
            if (awoken) Messages.Send(this, "OnDestroy");
            m_Destroyed = true;
            EngineLoop.StopCoroutines(this, null);
            s_All.Remove(this);
        }

        // ---- coroutines
        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject != null && !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { if (routine != null) EngineLoop.StopCoroutines(this, c => c.m_Root == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) EngineLoop.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.m_Method == methodName); }
        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, null); }

        // ---- Invoke: the named method runs once after the delay (scaled time).
        public void Invoke(string methodName, float time)
        {
            MethodInfo m = Messages.Find(GetType(), methodName);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
            EngineLoop.AddInvoke(this, m, time);
        }
    }
}
