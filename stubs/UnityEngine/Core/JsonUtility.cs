// Stand-in for UnityEngine.JsonUtility on Unity's rules (public and [SerializeField] fields, nested [Serializable] types, arrays and List<T>, enums as numbers, no properties or dictionaries) and ISerializationCallbackReceiver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            Type t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsArray || obj is IList) return "{}";
            WriteObject(sb, obj, prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = FieldRules.NewInstance(type);
            Overwrite(json, target);
            return target;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrWhiteSpace(json)) return;
            Overwrite(json, objectToOverwrite);
        }

        static void Overwrite(string json, object target)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadInto(doc.RootElement, target, 0);
            }
        }

        // ---- reading
        static void ReadInto(JsonElement e, object target, int depth)
        {
            foreach (FieldInfo f in FieldRules.SerializedFields(target.GetType()))
            {
                if (!TryGetProperty(e, f, out JsonElement v)) continue;
                object current = f.GetValue(target);
                object value = ReadValue(v, f.FieldType, current, depth + 1, out bool ok);
                if (ok) f.SetValue(target, value);
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static bool TryGetProperty(JsonElement e, FieldInfo f, out JsonElement v)
        {
            if (e.TryGetProperty(f.Name, out v)) return true;
            foreach (UnityEngine.Serialization.FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(UnityEngine.Serialization.FormerlySerializedAsAttribute), false))
                if (e.TryGetProperty(a.oldName, out v)) return true;
            return false;
        }

        static object ReadValue(JsonElement e, Type t, object current, int depth, out bool ok)
        {
            ok = true;
            JsonValueKind k = e.ValueKind;
            if (t == typeof(string))
                return k == JsonValueKind.String ? e.GetString() : k == JsonValueKind.Null ? null : e.GetRawText();
            if (t == typeof(bool))
            {
                if (k == JsonValueKind.True || k == JsonValueKind.False) return e.GetBoolean();
                if (k == JsonValueKind.Number) return e.GetDouble() != 0;
                ok = k == JsonValueKind.String && bool.TryParse(e.GetString(), out bool b);
                return ok ? bool.Parse(e.GetString()) : current;
            }
            if (t.IsEnum)
            {
                if (k == JsonValueKind.Number && e.TryGetInt64(out long n)) return Enum.ToObject(t, n);
                if (k == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out object en)) return en;
                ok = false; return current;
            }
            if (t.IsPrimitive)
            {
                string text = k == JsonValueKind.Number ? e.GetRawText() : k == JsonValueKind.String ? e.GetString() : null;
                ok = text != null && TryParseNumber(text, t, out object num);
                return ok ? ParseNumber(text, t) : current;
            }
            if (typeof(Object).IsAssignableFrom(t)) { ok = false; return current; }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                if (k != JsonValueKind.Array) { ok = k == JsonValueKind.Null; return Array.CreateInstance(et, 0); }
                var items = ReadItems(e, et, depth);
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                if (k != JsonValueKind.Array) { ok = k == JsonValueKind.Null; return list; }
                foreach (object item in ReadItems(e, t.GetGenericArguments()[0], depth)) list.Add(item);
                return list;
            }
            if (k != JsonValueKind.Object || depth > 10) { ok = false; return current; }
            object target = current ?? FieldRules.NewInstance(t);
            if (FieldRules.IsUnityStruct(t)) ReadStruct(e, target);
            else ReadInto(e, target, depth);
            return target;
        }

        static List<object> ReadItems(JsonElement e, Type et, int depth)
        {
            var items = new List<object>();
            foreach (JsonElement item in e.EnumerateArray())
            {
                object v = ReadValue(item, et, null, depth + 1, out bool ok);
                items.Add(ok || et.IsValueType == false ? v : Activator.CreateInstance(et));
            }
            return items;
        }

        static void ReadStruct(JsonElement e, object boxed)
        {
            foreach (FieldInfo f in UnityStructFields(boxed.GetType()))
                if (e.TryGetProperty(f.Name, out JsonElement v) && TryParseNumber(v.GetRawText(), f.FieldType, out object n)) f.SetValue(boxed, n);
        }
        static FieldInfo[] UnityStructFields(Type t)
        {
            return Array.FindAll(t.GetFields(BindingFlags.Instance | BindingFlags.Public), f => f.FieldType.IsPrimitive);
        }

        static bool TryParseNumber(string text, Type t, out object value)
        {
            try { value = ParseNumber(text, t); return true; }
            catch (Exception) { value = null; return false; }
        }
        static object ParseNumber(string text, Type t)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            if (t == typeof(float)) return float.Parse(text, NumberStyles.Float, c);
            if (t == typeof(double)) return double.Parse(text, NumberStyles.Float, c);
            if (long.TryParse(text, NumberStyles.Integer, c, out long l)) return Convert.ChangeType(l, t, c);
            if (t == typeof(ulong)) return ulong.Parse(text, c);
            return Convert.ChangeType(Math.Truncate(double.Parse(text, NumberStyles.Float, c)), t, c);
        }

        // ---- writing
        static void WriteObject(StringBuilder sb, object obj, bool pretty, int indent, int depth)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            Type t = obj.GetType();
            FieldInfo[] fields = FieldRules.IsUnityStruct(t) ? UnityStructFields(t) : FieldRules.SerializedFields(t);
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, indent + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, indent + 1, depth + 1);
            }
            if (fields.Length > 0) NewLine(sb, pretty, indent);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int indent, int depth)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, c).ToString(c)); return; }
            if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v, c);
                if (double.IsNaN(d) || double.IsInfinity(d)) { WriteString(sb, d.ToString(c)); return; }
                string s = t == typeof(float) ? ((float)v).ToString("R", c) : d.ToString("R", c);
                sb.Append(s);
                if (s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0) sb.Append(".0");
                return;
            }
            if (t == typeof(char)) { sb.Append(((int)(char)v).ToString(c)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, c)); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = v as Object;
                sb.Append("{\"instanceID\":").Append(o == null ? 0 : o.GetInstanceID()).Append('}');
                return;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                int n = 0;
                if (v != null)
                    foreach (object item in (IEnumerable)v)
                    {
                        if (n++ > 0) sb.Append(',');
                        NewLine(sb, pretty, indent + 1);
                        WriteValue(sb, item, et, pretty, indent + 1, depth + 1);
                    }
                if (n > 0) NewLine(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            if (depth > 10) { sb.Append("{}"); return; }
            // Unity has no null for nested serializable classes: a default instance is written.
            WriteObject(sb, v ?? FieldRules.NewInstance(t), pretty, indent, depth);
        }

        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (pretty) sb.Append('\n').Append(' ', indent * 4);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (ch < ' ') sb.Append("\\u").Append(((int)ch).ToString("x4"));
                        else sb.Append(ch);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
