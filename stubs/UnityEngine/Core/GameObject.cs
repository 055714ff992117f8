// Stand-in for UnityEngine.GameObject: components, active flags (OnEnable/OnDisable), tag, layer, Find, and the hierarchy clone used by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_IsAsset;
        bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            s_All.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is stored here and later compared as it is, unlike Unity, which throws a
        /// UnityException when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored, unlike Unity, which only accepts layers 0 to 31 and reports an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && !m_Destroyed && !m_IsAsset && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }
        /// <summary>
        /// This stub only compares strings, so an undefined tag just gives false, unlike Unity,
        /// which also logs an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) PropagateActive(!was);
        }

        // Runs Awake/OnEnable (or OnDisable and coroutine stop) for every script below this object that follows its state.
        internal void PropagateActive(bool active)
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && c.m_GameObject == this)
                {
                    if (active) mb.Activate(); else mb.Deactivate(true);
                }
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf && !child.gameObject.m_Destroyed) child.gameObject.PropagateActive(active);
        }

        // A prefab: out of the scene, never active in the hierarchy (so its scripts never run); Instantiate makes live copies.
        internal void MakeAsset()
        {
            if (activeInHierarchy) PropagateActive(false);
            MarkAsset();
        }
        internal void MarkAsset()
        {
            m_IsAsset = true;
            s_All.Remove(this);
            foreach (Transform child in m_Transform.m_Children) child.gameObject.MarkAsset();
        }

        void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        // ---- components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType)) return ReplaceTransform(componentType);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            // This stub has no DisallowMultipleComponent check, so a second component of such a
            // type is added like any other, unlike Unity, which refuses to add it.
            var c = (Component)FieldRules.NewInstance(componentType);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                MonoBehaviour.Register(mb);
                if (activeInHierarchy) mb.Activate();
            }
            return c;
        }

        // A RectTransform takes the place of the plain Transform, keeping parent, children and local values.
        Transform ReplaceTransform(Type type)
        {
            if (type.IsInstanceOfType(m_Transform)) return m_Transform;
            var old = m_Transform;
            var rt = (Transform)FieldRules.NewInstance(type);
            rt.m_GameObject = this;
            rt.CopyFrom(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (includeInactive || activeInHierarchy)
            {
                Component c = GetComponent(type);
                if (c != null) return c;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                Component c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in m_Transform.m_Children) child.gameObject.CollectInChildren(list, includeInactive);
        }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(typeof(T));
                    if (c != null) return (T)(object)c;
                }
            return default(T);
        }

        // ---- find
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in s_All.ToArray())
                    if (go.m_Transform.m_Parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        if (parts.Length == 1) return go;
                        Transform t = go.m_Transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in s_All.ToArray())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        // ---- destroy
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) PropagateActive(false);
            DestroyTree();
            m_Transform.DetachFromParent();
        }
        void DestroyTree()
        {
            m_Destroyed = true;
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.Remove();
                c.m_Destroyed = true;
            }
            s_All.Remove(this);
        }

        // ---- Instantiate: the copy is built inactive-free (no Awake yet); fields are copied by the caller once the map is complete.
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.name, true);
            go.tag = source.tag; go.layer = source.layer; go.isStatic = source.isStatic; go.m_ActiveSelf = source.m_ActiveSelf;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            Transform st = source.m_Transform;
            if (!(st.GetType() == typeof(Transform))) go.ReplaceTransform(st.GetType());
            Transform tt = go.m_Transform;
            tt.CopyFrom(st);
            map[st] = tt;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)FieldRules.NewInstance(c.GetType());
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                if (copy is MonoBehaviour mb) MonoBehaviour.Register(mb);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_Destroyed || child.gameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.m_Transform.m_Parent = tt;
                tt.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }
}
