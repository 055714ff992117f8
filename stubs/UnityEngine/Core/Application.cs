// Stand-in for UnityEngine.Application, PlayerPrefs (kept in a file under persistentDataPath), Debug (writes to the console) and UnityException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        static string s_PersistentDataPath;

        // From EngineLoop.Reset, else env var UNITY_PERSISTENT_DATA_PATH, else a fixed folder under the temp folder.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null) SetPersistentDataPath(null);
                return s_PersistentDataPath;
            }
        }
        internal static void SetPersistentDataPath(string path)
        {
            if (string.IsNullOrEmpty(path)) path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
            Directory.CreateDirectory(path);
            s_PersistentDataPath = Path.GetFullPath(path);
        }

        /// <summary>
        /// Always true here; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        static bool s_IsEditor;
        public static bool isEditor { get { return s_IsEditor; } }
        // The stand-in plays a device build; a test may play the editor for editor-only tools.
        public static void SetEditorForTest(bool editor) { s_IsEditor = editor; }
        // The game is built for phones; the stand-in plays the Android player.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// A fixed string here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version { get { return "1.0.0"; } }
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_File;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                // Values are kept in a JSON file in the data folder, which Unity does not use for
                // PlayerPrefs; a file that cannot be read leaves the values empty and logs a
                // warning.
                s_File = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (File.Exists(s_File))
                {
                    try
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_File)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                                foreach (JsonProperty v in p.Value.EnumerateObject())
                                    s_Values[p.Name] = v.Name == "i" ? v.Value.GetInt32() : v.Name == "f" ? (object)v.Value.GetSingle() : v.Value.GetString();
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message); }
                }
                return s_Values;
            }
        }
        internal static void Unload() { s_Values = null; }

        public static void Save()
        {
            var values = Values;
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var kv in values)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int i) w.WriteNumber("i", i);
                        else if (kv.Value is float f) w.WriteNumber("f", f);
                        else w.WriteString("s", (string)kv.Value);
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                Directory.CreateDirectory(Path.GetDirectoryName(s_File));
                File.WriteAllBytes(s_File, stream.ToArray());
            }
        }

        /// <summary>
        /// Every set rewrites the whole file at once, whereas Unity writes PlayerPrefs to disk only
        /// on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        /// <summary>
        /// Always false here; in Unity it is true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        static void Write(TextWriter w, string prefix, object message)
        {
            lock (s_Lock) w.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) { Write(Console.Out, "", message); }
        public static void LogWarning(object message) { Write(Console.Error, "Warning: ", message); }
        public static void LogError(object message) { Write(Console.Error, "Error: ", message); }
        public static void LogException(Exception exception) { Write(Console.Error, "Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        // Nothing is drawn.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
