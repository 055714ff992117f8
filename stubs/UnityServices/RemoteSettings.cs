// Stand-in for Unity Remote Settings (UnityEngine.RemoteSettings): values only from a test's own call, otherwise the defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;

        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>Test hook: sets a remote value (int, float, bool or string); Updated fires on the next ForceUpdate.</summary>
        public static void SetForTest(string key, object value) { values[key] = value; }

        /// <summary>Test hook: forgets every remote value.</summary>
        public static void ClearForTest() { values.Clear(); }

        /// <summary>Raises Updated at once with the values held.</summary>
        public static void ForceUpdate()
        {
            Debug.Log("[RemoteSettings] Updated (" + values.Count + " keys)");
            if (Updated != null)
                Updated();
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static string[] GetKeys() { return values.Keys.ToArray(); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return values.TryGetValue(key, out v) ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return values.TryGetValue(key, out v) ? Convert.ToSingle(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            object v;
            return values.TryGetValue(key, out v) ? Convert.ToBoolean(v, CultureInfo.InvariantCulture) : defaultValue;
        }
    }
}
