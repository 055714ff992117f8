// Stand-in for UnityEngine.Object and ScriptableObject: names, instance ids, Unity's null rules for destroyed objects, Instantiate clones, Destroy, Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0 }

    public class Object
    {
        static int s_NextId;
        internal int m_InstanceID;
        internal bool m_Destroyed;
        string m_Name = "";

        public Object() { m_InstanceID = --s_NextId; }

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceID; }
        public override int GetHashCode() { return m_InstanceID; }
        public override bool Equals(object other) { return (other == null || other is Object) && Compare(this, other as Object); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Unity's rule: a destroyed object compares equal to null; two live objects are equal only when they are the same.
        static bool Compare(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null), yNull = ReferenceEquals(y, null);
            if (xNull && yNull) return true;
            if (yNull) return x.m_Destroyed;
            if (xNull) return y.m_Destroyed;
            return ReferenceEquals(x, y);
        }
        public static bool operator ==(Object x, Object y) { return Compare(x, y); }
        public static bool operator !=(Object x, Object y) { return !Compare(x, y); }
        public static implicit operator bool(Object exists) { return !Compare(exists, null); }

        // ---- Instantiate
        static void CheckOriginal(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        }
        public static Object Instantiate(Object original) { CheckOriginal(original); return Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        static Object Clone(Object original)
        {
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                Object copy = (Object)FieldRules.NewInstance(original.GetType());
                FieldRules.CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = GameObject.CloneTree(sourceGo, map, pairs);
            foreach (var p in pairs) FieldRules.CopyFields(p.Key, p.Value, map);
            root.name = sourceGo.name + "(Clone)";
            if (root.activeInHierarchy) root.PropagateActive(true);
            return original is GameObject ? root : map[original];
        }

        // ---- Destroy
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so an asset is destroyed
        /// like any other object; Unity refuses to destroy an asset and logs an error unless this
        /// argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow()
        {
            if (m_Destroyed) return;
            m_Destroyed = true;
            Messages.Send(this, "OnDisable");
            Messages.Send(this, "OnDestroy");
        }

        // ---- Find (active objects only, as Unity does)
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindAll(type, false)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in FindAll(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in GameObject.s_All.ToArray())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
        }
    }

    /// <summary>
    /// This stub has no CreateInstance, unlike Unity's ScriptableObject, where that is the usual
    /// way to make one.
    /// </summary>
    public class ScriptableObject : Object { }

    // Calls the message methods (Awake, OnEnable, Update...) found by name on a script, as Unity does; a failure is logged and the caller goes on.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, Type arg = null)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out var found)) return found;
                Type[] args = arg == null ? Type.EmptyTypes : new[] { arg };
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                {
                    found = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
                    if (found != null) break;
                }
                s_Cache[(type, name)] = found;
                return found;
            }
        }

        internal static object Call(Object target, MethodInfo method, object[] args = null)
        {
            if (method == null) return null;
            try { return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, target); return null; }
        }

        internal static object Send(Object target, string name) { return Call(target, Find(target.GetType(), name)); }
    }
}
