// Stand-in for UnityEngine's rendering module (Renderer kinds, Material, Shader, textures, Sprite, Light, GUITexture, render and quality settings): holds values only; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode { Camera = 0, Object = 1, ForceNoMotion = 2 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Renderer : Component
    {
        Material[] m_Shared = new Material[0];
        bool m_Instanced;
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { if (m_Shared.Length == 0) m_Shared = new Material[1]; m_Shared[0] = value; m_Instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } set { m_Shared = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; } }
        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials.
        public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; m_Instanced = true; } }
        public Material[] materials { get { Instance(); return (Material[])m_Shared.Clone(); } set { sharedMaterials = value; m_Instanced = true; } }
        void Instance()
        {
            if (m_Instanced) return;
            for (int i = 0; i < m_Shared.Length; i++)
                if (m_Shared[i] != null) m_Shared[i] = new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" };
            m_Instanced = true;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int count) { Array.Resize(ref m_Positions, count); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        // No shader assets exist here: every name is taken as found.
        public static Shader Find(string name)
        {
            Shader s;
            // Names are cached in a static dictionary, so a name gives the same Shader on every
            // call. Unity returns null for a name with no shader, which never happens here.
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    // Properties are kept by name as they are set; one never set reads as Unity's default.
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            name = source.name; shader = source.shader; renderQueue = source.renderQueue;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        /// <summary>
        /// A value is read back only as the type it was stored with, so a property set by SetVector
        /// reads through GetColor as the fallback. Unity keeps colors and vectors alike and would
        /// return the stored value.
        /// </summary>
        T Get<T>(string key, T fallback) { object v; return m_Props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
        public void SetFloat(string name, float value) { m_Props[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { m_Props[name] = (float)value; }
        public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST.offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { m_Props[name + "_ST.scale"] = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public float mipMapBias { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat; name = "";
            m_Pixels = new Color[width * height];
        }
        public void Apply() { }
        // Nothing is rendered, so the pixels read back are opaque black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = destY; y < destY + (int)source.height && y < height; y++)
                for (int x = destX; x < destX + (int)source.width && x < width; x++) m_Pixels[y * width + x] = Color.black;
        }
        public byte[] EncodeToPNG() { return Png.Encode(width, height, m_Pixels); }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; name = ""; }
    }

    // Minimal real PNG writer (RGBA, 8 bits, stored zlib blocks) so EncodeToPNG gives a valid file.
    static class Png
    {
        public static byte[] Encode(int w, int h, Color[] px)
        {
            var raw = new List<byte>();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.Add(0);
                for (int x = 0; x < w; x++) { Color32 c = px[y * w + x]; raw.Add(c.r); raw.Add(c.g); raw.Add(c.b); raw.Add(c.a); }
            }
            var z = new List<byte> { 0x78, 0x01 };
            byte[] data = raw.ToArray();
            for (int off = 0; off < data.Length || off == 0; off += 65535)
            {
                int len = Math.Min(65535, data.Length - off);
                z.Add((byte)(off + len >= data.Length ? 1 : 0)); z.Add((byte)len); z.Add((byte)(len >> 8)); z.Add((byte)~len); z.Add((byte)(~len >> 8));
                for (int i = 0; i < len; i++) z.Add(data[off + i]);
                if (data.Length == 0) break;
            }
            uint a = 1, b = 0;
            foreach (byte d in data) { a = (a + d) % 65521; b = (b + a) % 65521; }
            z.AddRange(BE((b << 16) | a));
            var png = new List<byte> { 137, 80, 78, 71, 13, 10, 26, 10 };
            var ihdr = new List<byte>(); ihdr.AddRange(BE((uint)w)); ihdr.AddRange(BE((uint)h)); ihdr.AddRange(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", ihdr.ToArray()); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte[] BE(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static void Chunk(List<byte> png, string type, byte[] data)
        {
            png.AddRange(BE((uint)data.Length));
            var body = new List<byte>(System.Text.Encoding.ASCII.GetBytes(type)); body.AddRange(data);
            png.AddRange(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte d in body) { crc ^= d; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            png.AddRange(BE(~crc));
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
        // Active lights of the given type whose culling mask takes in the layer.
        public static Light[] GetLights(LightType type, int layer)
        {
            var found = new List<Light>();
            foreach (Light l in FindObjectsOfType<Light>())
                if (l.isActiveAndEnabled && l.type == type && layer >= 0 && layer < 32 && (l.cullingMask & (1 << layer)) != 0) found.Add(l);
            return found.ToArray();
        }
    }

    public sealed class GUITexture : Behaviour
    {
        public Rect pixelInset { get; set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class DynamicGI
    {
        /// <summary>
        /// Does nothing here; in Unity it schedules an update of the environment lighting.
        /// </summary>
        public static void UpdateEnvironment() { }
    }
}
