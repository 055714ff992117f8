// Stand-in for Unity's serializer rules (which fields are serialized), shared by Instantiate's field copy and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class FieldRules
    {
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_Copied = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<string> s_StubAssemblies = new HashSet<string> { "UnityEngine", "DOTween", "TextMeshPro", "UnityServices", "Facebook", "Prime31", "GooglePlayGames" };

        internal static object NewInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsEngineCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform);
        }
        static bool IsStub(Type t) { return s_StubAssemblies.Contains(t.Assembly.GetName().Name); }

        static List<FieldInfo> AllFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && !IsEngineCore(t); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (Type t in chain) list.AddRange(t.GetFields(Fields));
            return list;
        }

        // Unity's rule: public or [SerializeField], not static/readonly/const/[NonSerialized], of a serializable type; base class fields first.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Serialized)
            {
                if (s_Serialized.TryGetValue(type, out var found)) return found;
                found = AllFields(type).FindAll(IsSerialized).ToArray();
                s_Serialized[type] = found;
                return found;
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            // [SerializeReference] is never checked in this stub, so abstract and interface fields
            // never serialize, unlike Unity, which serializes them when they have that attribute.
            return IsSerializableType(f.FieldType, true);
        }

        internal static bool IsUnityStruct(Type t) { return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Namespace == "UnityEngine"; }

        internal static bool IsSerializableType(Type t, bool allowContainer)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || IsUnityStruct(t) || typeof(Object).IsAssignableFrom(t)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsArray) return allowContainer && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowContainer && IsSerializableType(t.GetGenericArguments()[0], false);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Fields Instantiate copies: serialized fields of project scripts; for the stand-ins' own types, every field of a plain value kind.
        static FieldInfo[] CopiedFields(Type type)
        {
            lock (s_Copied)
            {
                if (s_Copied.TryGetValue(type, out var found)) return found;
                found = AllFields(type).FindAll(f => !f.IsInitOnly && !f.IsLiteral &&
                    (IsSerialized(f) || (IsStub(f.DeclaringType) && IsSerializableType(f.FieldType, true)))).ToArray();
                s_Copied[type] = found;
                return found;
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in CopiedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0) ?? NewIfSerializableClass(f.FieldType));
        }

        // Unity's deserializer never leaves a field of a [Serializable] class null: the copy gets a fresh instance.
        static object NewIfSerializableClass(Type t)
        {
            bool plainClass = t.IsClass && t != typeof(string) && !t.IsArray && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t);
            return plainClass && IsSerializableType(t, false) ? NewInstance(t) : null;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is Object o) return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            Type t = value.GetType();
            if (value is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (IsUnityStruct(t) || depth > 10) return value;
            object clone = NewInstance(t);
            foreach (FieldInfo f in SerializedFields(t)) f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
            return clone;
        }
    }
}
