// Stand-in for UnityEngine's rendering types (materials, shaders, meshes, renderers, textures, sprites, camera,
// particles, gizmos, GUI): property bags with no output, written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Rendering types kept as data: values are stored and read back but nothing is drawn, and
    /// Graphics.Blit, the Gizmos calls and Texture2D.Apply do nothing. Materials, mesh arrays and
    /// renderer material arrays are copied on read and on write, as Unity's are.
    /// </summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, Vector4> globals = new Dictionary<int, Vector4>();

        public static int PropertyToID(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return (int)h;
        }
        public static Shader Find(string name)
        {
            // Any name yields a shader, created once and then cached, whereas Unity's Shader.Find
            // gives null for a shader it does not have.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalColor(int id, Color value) { globals[id] = value; }
        public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = new Vector4(value, 0f, 0f); }
        public static void SetGlobalFloat(int id, float value) { globals[id] = new Vector4(value, 0f, 0f); }
    }

    public class Material : Object
    {
        static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");
        [SerializeField] Shader m_Shader;
        [SerializeField] string[] m_Keywords = new string[0];
        readonly Dictionary<int, Vector4> values = new Dictionary<int, Vector4>();
        readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        readonly Dictionary<int, Vector4> textureST = new Dictionary<int, Vector4>();

        Material() { }
        public Material(Shader shader) { m_Shader = shader; name = ""; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Keywords = (string[])source.m_Keywords.Clone();
            foreach (var p in source.values) values[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (var p in source.textureST) textureST[p.Key] = p.Value;
            name = source.name;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        public string[] shaderKeywords { get => (string[])m_Keywords.Clone(); set => m_Keywords = (string[])(value ?? new string[0]).Clone(); }
        public Color color { get => GetColor(colorId); set => SetColor(colorId, value); }
        public Texture mainTexture { get => GetTexture(mainTexId); set => SetTexture(mainTexId, value); }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) { values[id] = new Vector4(value, 0f, 0f); }
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => values.TryGetValue(id, out var v) ? v.x : 0f;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) { values[id] = value; }
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        /// <summary>
        /// Properties are not checked against the shader, and an unset one reads as zero (white for
        /// _Color) rather than as the shader's default value as in Unity.
        /// </summary>
        public Color GetColor(int id) => values.TryGetValue(id, out var v) ? v : (Vector4)(id == colorId ? Color.white : default(Color));
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) { values[id] = value; }
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => values.TryGetValue(id, out var v) ? v : Vector4.zero;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) { textures[id] = value; }
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => textures.TryGetValue(id, out var t) ? t : null;
        Vector4 ST(int id) => textureST.TryGetValue(id, out var v) ? v : new Vector4(1f, 1f, 0f, 0f);
        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int id, Vector2 value) { var v = ST(id); textureST[id] = new Vector4(v.x, v.y, value.x, value.y); }
        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int id, Vector2 value) { var v = ST(id); textureST[id] = new Vector4(value.x, value.y, v.z, v.w); }
    }

    public class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        [SerializeField] int[] m_Triangles = new int[0];
        [SerializeField] Vector2[] m_UV = new Vector2[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] Vector4[] m_Tangents = new Vector4[0];
        [SerializeField] Bounds m_Bounds;

        public Mesh() { name = ""; }
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => Copy(m_Vertices); set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get => Copy(m_Normals); set => m_Normals = Copy(value); }
        /// <summary>
        /// Indices are stored without being checked against the vertex count, whereas Unity refuses
        /// triangles that point past the vertices.
        /// </summary>
        public int[] triangles { get => Copy(m_Triangles); set => m_Triangles = Copy(value); }
        public Vector2[] uv { get => Copy(m_UV); set => m_UV = Copy(value); }
        public Color[] colors { get => Copy(m_Colors); set => m_Colors = Copy(value); }
        public Vector4[] tangents { get => Copy(m_Tangents); set => m_Tangents = Copy(value); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default(Bounds); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }
        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Triangles = new int[0];
            m_UV = new Vector2[0]; m_Colors = new Color[0]; m_Tangents = new Vector4[0]; m_Bounds = default(Bounds);
        }
        internal Mesh Instance()
        {
            var m = new Mesh { m_Vertices = m_Vertices, m_Normals = m_Normals, m_Triangles = m_Triangles, m_UV = m_UV, m_Colors = m_Colors, m_Tangents = m_Tangents, m_Bounds = m_Bounds };
            m.name = name + " Instance";
            return m;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (!instanced && m_Mesh != null) { m_Mesh = m_Mesh.Instance(); instanced = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; instanced = true; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool instanced;

        /// <summary>
        /// True whenever the renderer is enabled and its object is active, whereas Unity's
        /// isVisible means that some camera actually sees it.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; instanced = false; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }
        public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width, m_Height;
        public int width => m_Width;
        public int height => m_Height;
    }

    public class Texture2D : Texture
    {
        [SerializeField] Color[] m_Pixels = new Color[0];
        public TextureFormat format { get; private set; }

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored, and no mip levels exist.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            name = "";
            format = textureFormat;
            Resize(width, height);
        }
        void Resize(int w, int h) { m_Width = w; m_Height = h; m_Pixels = new Color[w * h]; }

        /// <summary>
        /// Out-of-range coordinates always clamp to the edge here, whereas Unity clamps or wraps
        /// them according to the texture's wrap mode, which repeats by default.
        /// </summary>
        public Color GetPixel(int x, int y) =>
            m_Pixels.Length == 0 ? default(Color) : m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color;
        }
        public void Apply() { }
        /// <summary>
        /// Fills the area with black instead of copying from the active render target as Unity
        /// does; source.x and source.y are unused.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>
        /// Checks only three bytes of the PNG signature and takes the width and height from the PNG
        /// header; the pixels become all zero (transparent black) instead of being decoded, and
        /// JPEG data returns false, unlike Unity.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            Resize(BigEndian(data, 16), BigEndian(data, 20));
            return true;
        }
        static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = m_Height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < m_Width; x++)
                    {
                        Color32 c = m_Pixels[y * m_Width + x];
                        z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                    }
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            Put(header, 0, m_Width); Put(header, 4, m_Height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Put(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            var len = new byte[4];
            Put(len, 0, data.Length);
            s.Write(len, 0, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            Put(len, 0, (int)~crc);
            s.Write(len, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; name = ""; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] Vector4 m_Border;
        [SerializeField] float m_PixelsPerUnit = 100f;

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public Vector4 border => m_Border;
        public float pixelsPerUnit => m_PixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, 0, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, 0, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, int meshType, Vector4 border) =>
            new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit, m_Border = border, name = "" };
    }

    public class Light : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        float aspectValue;

        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToList();
                // Falls back to any enabled camera when none is tagged MainCamera, whereas Unity's
                // Camera.main gives null.
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect { get => aspectValue > 0f ? aspectValue : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set => aspectValue = value; }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * h * aspect, (position.y / pixelHeight * 2f - 1f) * h, 1f);
            var dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = p.z != 0f ? p.z : 1e-6f;
            return new Vector3((p.x / (z * h * aspect) + 1f) * 0.5f * pixelWidth, (p.y / (z * h) + 1f) * 0.5f * pixelHeight, p.z);
        }
    }

    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, MeshRenderer = 13, SkinnedMeshRenderer = 14 }

    public class ParticleSystem : Component
    {
        [SerializeField] MainModule m_Main = new MainModule();
        [SerializeField] EmissionModule m_Emission = new EmissionModule();
        [SerializeField] ShapeModule m_Shape = new ShapeModule();
        [SerializeField] ColorOverLifetimeModule m_ColorOverLifetime = new ColorOverLifetimeModule();
        readonly List<Particle> particles = new List<Particle>();

        public MainModule main => m_Main;
        public EmissionModule emission => m_Emission;
        public ShapeModule shape => m_Shape;
        public ColorOverLifetimeModule colorOverLifetime => m_ColorOverLifetime;
        public int emittedCount { get; private set; }
        public int particleCount => particles.Count;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Playing only sets the flag: no particles are emitted over time and existing ones never
        /// move, since only Emit adds them.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { particles.Clear(); }
        public void Emit(int count) { Emit(new EmitParams(), count); }
        public void Emit(EmitParams p, int count)
        {
            for (int i = 0; i < count; i++)
            {
                float life = p.hasLifetime ? p.startLifetime : 5f;
                particles.Add(new Particle
                {
                    position = p.hasPosition ? p.position : transform.position,
                    startColor = p.hasColor ? p.startColor : (Color32)m_Main.startColor.color,
                    startSize = p.hasSize ? p.startSize : 1f,
                    startLifetime = life,
                    remainingLifetime = life,
                });
            }
            emittedCount += count;
        }
        public int GetParticles(Particle[] target)
        {
            int n = Math.Min(target.Length, particles.Count);
            particles.CopyTo(0, target, 0, n);
            return n;
        }
        public void SetParticles(Particle[] source) { SetParticles(source, source.Length); }
        public void SetParticles(Particle[] source, int size)
        {
            particles.Clear();
            particles.AddRange(source.Take(size));
        }
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            // Restarting here just empties the system, whereas Unity restarts it and simulates t
            // seconds, emitting as it goes; without restart, particles only age and expire.
            if (restart) particles.Clear();
            for (int i = 0; i < particles.Count; i++)
            {
                var p = particles[i];
                p.remainingLifetime -= t;
                particles[i] = p;
            }
            particles.RemoveAll(p => p.remainingLifetime <= 0f);
        }

        public struct Particle
        {
            public Vector3 position, rotation3D, velocity;
            public float startSize, startLifetime, remainingLifetime;
            public Color32 startColor;
            public uint randomSeed;
        }

        public struct EmitParams
        {
            Vector3 pos; Color32 color; float lifetime, size;
            internal bool hasPosition, hasColor, hasLifetime, hasSize;
            public Vector3 position { get => pos; set { pos = value; hasPosition = true; } }
            public Color32 startColor { get => color; set { color = value; hasColor = true; } }
            public float startLifetime { get => lifetime; set { lifetime = value; hasLifetime = true; } }
            public float startSize { get => size; set { size = value; hasSize = true; } }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        [Serializable] public class MainModule { public MinMaxGradient startColor = new MinMaxGradient(Color.white); }
        [Serializable] public class EmissionModule { public bool enabled = true; }
        [Serializable] public class ShapeModule { public bool enabled = true; public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone; public MeshRenderer meshRenderer; }
        [Serializable] public class ColorOverLifetimeModule { public bool enabled; public MinMaxGradient color = new MinMaxGradient(new Gradient()); }
    }

    public static class QualitySettings
    {
        static int level;
        public static void SetQualityLevel(int index) { level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class GUIStyle { }

    public static class GUI
    {
        /// <summary>
        /// Never reports a click, unlike Unity's GUI.Button, which returns true in the frame it is
        /// clicked; TextArea hands back the text unchanged.
        /// </summary>
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text) { }
        public static string TextArea(Rect position, string text) => text;
    }
}
