// Stand-in for UnityEngine.Resources and TextAsset: the project's text/JSON/bytes data files come back as TextAsset (read afresh on each load) from the Resources folder; other assets only when the host added them (AddAsset), else null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; m_Bytes = Encoding.UTF8.GetBytes(m_Text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                if (m_Text == null)
                {
                    int bom = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                    m_Text = Encoding.UTF8.GetString(m_Bytes, bom, m_Bytes.Length - bom);
                }
                return m_Text;
            }
        }
        public override string ToString() { return text; }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".yaml" };
        static int s_NextAssetId;

        // Env var UNITY_RESOURCES_PATH, else the Resources folder next to the program.
        static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                return string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root;
            }
        }

        static readonly Dictionary<string, Object> s_Added = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // Host API (not Unity's): gives Resources an asset made in code under a path, e.g. a prefab; Load(path) returns it from then on
        // (EngineLoop.Reset keeps it). A GameObject given here becomes an asset as a prefab is: it leaves the scene, its scripts stop and
        // never run, and Instantiate copies it. Call it before adding the prefab's components so that their Awake does not run.
        public static void AddAsset(string path, Object asset)
        {
            (asset as GameObject)?.MakeAsset();
            s_Added[path] = asset;
        }

        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (s_Added.TryGetValue(path, out Object added) && added != null) return added;
            string file = FindFile(path);
            if (file == null) return null;
            var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            asset.m_InstanceID = ++s_NextAssetId;
            return asset;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }

        // Exact path first, then a case-insensitive match, as Unity's lookup ignores case.
        static string FindFile(string path)
        {
            string baseDir = Root;
            if (!Directory.Exists(baseDir)) return null;
            foreach (string ext in s_TextExtensions)
            {
                string f = Path.Combine(baseDir, path + ext);
                if (File.Exists(f)) return f;
            }
            string dir = baseDir;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            string last = parts[parts.Length - 1];
            return Array.Find(Directory.GetFiles(dir), f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)
                && Array.IndexOf(s_TextExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0);
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        public static void UnloadAsset(Object assetToUnload) { }

        // Every loaded object of the type, inactive ones included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Object.FindAll(typeof(T), true)) list.Add((T)o);
            return list.ToArray();
        }
    }
}
