// Stand-in for the engine's rendering: textures (real pixels, PNG encoding), sprites, meshes, materials, cameras (real projection), renderers, canvases; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Textures hold one level of 8-bit pixels, bottom row first, and go to and from PNG through
    /// Png; meshes keep copied arrays per submesh; filters and renderers copy their shared mesh or
    /// materials on the first instanced read; cameras map between world, viewport and screen using
    /// Screen's size.
    /// </summary>
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    public class Texture2D : Texture
    {
        int w, h;
        Color[] pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width; h = height; format = textureFormat;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(Color.clear);
        }

        public override int width => w;
        public override int height => h;

        bool HasAlpha => format != TextureFormat.RGB24;

        // What the texture keeps of a colour: 8-bit channels, alpha 1 without an alpha channel.
        Color Store(Color c)
        {
            c = (Color32)c;
            if (!HasAlpha) c.a = 1f;
            return c;
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are clamped here, whereas Unity clamps or repeats them
            // according to the texture's wrap mode, which starts as repeat.
            x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1);
            return pixels[y * w + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[y * w + x] = Store(color);
        }

        public Color[] GetPixels() => GetPixels(0);
        public Color[] GetPixels(int miplevel)
        {
            // Unity returns lower mip levels of a texture made with a mip chain, but this stub
            // keeps none and throws for any level but 0.
            if (miplevel != 0) throw new ArgumentException("Only mip level 0 is kept");
            return (Color[])pixels.Clone();
        }
        public void SetPixels(Color[] colors)
        {
            // Only an array of exactly width*height is taken here, whereas Unity also accepts a
            // longer one.
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(colors[i]);
        }

        // Uploads to the graphics card: nothing to do here.
        public void Apply() { }

        // Reads from the screen; nothing is rendered, so the screen is cleared black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int sw = (int)source.width, sh = (int)source.height;
            for (int y = 0; y < sh; y++)
                for (int x = 0; x < sw; x++) SetPixel(destX + x, destY + y, Color.black);
        }

        internal override Object CopyAsset()
        {
            var t = (Texture2D)base.CopyAsset();
            t.pixels = (Color[])pixels.Clone();
            return t;
        }

        public byte[] EncodeToPNG() => Png.Encode(w, h, HasAlpha, pixels);

        // Reads a PNG file (8-bit grey, RGB or RGBA, not interlaced) into this texture, resized to it.
        public bool LoadImage(byte[] data)
        {
            // Only PNG is read here, so JPG data gives false, whereas Unity decodes JPG too.
            var image = Png.Decode(data, out int width, out int height);
            if (image == null) return false;
            w = width; h = height; format = TextureFormat.RGBA32;
            pixels = image;
            return true;
        }
    }

    static class Png
    {
        static readonly uint[] crcTable = BuildCrc();
        static uint[] BuildCrc()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }
        static uint Crc(byte[] data, int start, int len)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = start; i < start + len; i++) c = crcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }
        static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            BE(s, (uint)data.Length);
            var buf = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            Array.Copy(data, 0, buf, 4, data.Length);
            s.Write(buf, 0, buf.Length);
            BE(s, Crc(buf, 0, buf.Length));
        }

        static int BE(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];

        // Null for a file this reader does not take.
        public static Color[] Decode(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null || data.Length < 8 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return null;
            int channels = 0;
            var idat = new MemoryStream();
            for (int i = 8; i + 8 <= data.Length;)
            {
                int len = BE(data, i);
                string type = Encoding.ASCII.GetString(data, i + 4, 4);
                if (type == "IHDR")
                {
                    w = BE(data, i + 8); h = BE(data, i + 12);
                    int colour = data[i + 17];
                    channels = data[i + 16] != 8 || data[i + 20] != 0 ? 0 : colour == 0 ? 1 : colour == 2 ? 3 : colour == 4 ? 2 : colour == 6 ? 4 : 0;
                    if (channels == 0) return null;
                }
                else if (type == "IDAT") idat.Write(data, i + 8, len);
                i += 12 + len;
            }
            if (channels == 0) return null;
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] bytes = raw.ToArray();
            int stride = w * channels;
            var prev = new byte[stride];
            var pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int filter = bytes[y * (stride + 1)];
                var row = new byte[stride];
                Array.Copy(bytes, y * (stride + 1) + 1, row, 0, stride);
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? row[x - channels] : 0, b = prev[x], c = x >= channels ? prev[x - channels] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? b : c) : 0;
                    row[x] = (byte)(row[x] + add);
                }
                for (int x = 0; x < w; x++)
                {
                    int o = x * channels;
                    byte r = row[o], g = channels >= 3 ? row[o + 1] : r, bl = channels >= 3 ? row[o + 2] : r;
                    byte al = channels == 4 ? row[o + 3] : channels == 2 ? row[o + 1] : (byte)255;
                    pixels[(h - 1 - y) * w + x] = new Color32(r, g, bl, al);
                }
                prev = row;
            }
            return pixels;
        }

        // Rows go top first; the texture keeps its bottom row first.
        public static byte[] Encode(int w, int h, bool alpha, Color[] pixels)
        {
            int bpp = alpha ? 4 : 3;
            var raw = new byte[h * (1 + w * bpp)];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b;
                    if (alpha) raw[o++] = c.a;
                }
            }
            var ihdr = new MemoryStream();
            BE(ihdr, (uint)w); BE(ihdr, (uint)h);
            ihdr.WriteByte(8); ihdr.WriteByte((byte)(alpha ? 6 : 2)); ihdr.WriteByte(0); ihdr.WriteByte(0); ihdr.WriteByte(0);
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        // The pivot is given in parts of the rectangle and kept in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture.name };
        }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Color[] _colors = new Color[0];
        List<int[]> submeshes = new List<int[]> { new int[0] };
        public Bounds bounds { get; set; }

        // The arrays are handed out and taken in as copies, as the engine does.
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = (Color[])(value ?? new Color[0]).Clone(); }
        public int vertexCount => _vertices.Length;
        public int subMeshCount
        {
            get => submeshes.Count;
            set { while (submeshes.Count < value) submeshes.Add(new int[0]); if (value < submeshes.Count) submeshes.RemoveRange(value, submeshes.Count - value); }
        }
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in submeshes) all.AddRange(s); return all.ToArray(); }
            // Indices are not checked against vertexCount here, whereas Unity logs an error and
            // rejects triangles that name a vertex past the end.
            set { submeshes = new List<int[]> { (int[])(value ?? new int[0]).Clone() }; RecalculateBounds(); }
        }
        public int[] GetTriangles(int submesh) => (int[])submeshes[submesh].Clone();
        // The triangles of one submesh, below subMeshCount.
        public void SetTriangles(int[] triangles, int submesh) { submeshes[submesh] = (int[])(triangles ?? new int[0]).Clone(); RecalculateBounds(); }

        public void Clear()
        {
            _vertices = new Vector3[0]; _uv = new Vector2[0]; _colors = new Color[0]; _normals = new Vector3[0];
            submeshes = new List<int[]> { new int[0] }; bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }

        // Area-weighted face normals summed at each vertex.
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            foreach (var tris in submeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 a = _vertices[tris[i]], b = _vertices[tris[i + 1]], c = _vertices[tris[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        internal override Object CopyAsset()
        {
            var m = (Mesh)base.CopyAsset();
            m._vertices = (Vector3[])_vertices.Clone(); m._uv = (Vector2[])_uv.Clone(); m._colors = (Color[])_colors.Clone();
            m._normals = (Vector3[])_normals.Clone(); m.submeshes = submeshes.ConvertAll(s => (int[])s.Clone());
            return m;
        }
    }

    public class MeshFilter : Component
    {
        Mesh _shared;
        [NonSerialized] bool instanced;
        public Mesh sharedMesh { get => _shared; set { _shared = value; instanced = false; } }
        // Reading mesh gives this filter its own copy of the shared mesh, once.
        public Mesh mesh
        {
            get
            {
                if (!instanced && _shared != null) { var n = _shared.name; _shared = (Mesh)_shared.CopyAsset(); _shared.name = n + " Instance"; instanced = true; }
                return _shared;
            }
            set { _shared = value; instanced = true; }
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            lock (shaders)
            {
                // An unknown name makes and keeps a new shader here, so this never gives null,
                // whereas Unity returns null for a shader it cannot find.
                if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colorsByName = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        internal override Object CopyAsset() => new Material(this);
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            floats = new Dictionary<string, float>(source.floats); colorsByName = new Dictionary<string, Color>(source.colorsByName);
            textures = new Dictionary<string, Texture>(source.textures); offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetColor(string name, Color value) => colorsByName[name] = value;
        public Color GetColor(string name) => colorsByName.TryGetValue(name, out var v) ? v : Color.white;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out var v) ? v : Vector2.one;
    }

    public class Renderer : Component
    {
        Material[] _shared = new Material[0];
        [NonSerialized] bool instanced;
        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _shared.Length > 0 ? _shared[0] : null;
            set { if (_shared.Length == 0) _shared = new Material[1]; _shared[0] = value; instanced = false; }
        }

        // Reading material(s) gives this renderer its own copies of the shared materials, once.
        public Material[] materials
        {
            get { Instance(); return (Material[])_shared.Clone(); }
            set { _shared = (Material[])value.Clone(); instanced = true; }
        }
        public Material material
        {
            get { Instance(); return _shared.Length > 0 ? _shared[0] : null; }
            set { if (_shared.Length == 0) _shared = new Material[1]; _shared[0] = value; instanced = true; }
        }
        void Instance()
        {
            if (instanced) return;
            for (int i = 0; i < _shared.Length; i++)
                if (_shared[i] != null) _shared[i] = new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
            instanced = true;
        }

        // World bounds of the mesh on this object (scaled, moved; rotation ignored), or a point at the object.
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                var mesh = mf != null ? mf.sharedMesh : null;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                // Unity sizes these bounds to enclose the mesh box after rotation too, so a
                // rotated object gets larger bounds there than here.
                var b = mesh.bounds;
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center),
                    Vector3.Scale(b.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // Takes the other camera's settings, placement and layer.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane; depth = other.depth;
            cullingMask = other.cullingMask; clearFlags = other.clearFlags;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
            transform.localScale = other.transform.localScale; gameObject.layer = other.gameObject.layer;
        }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float HalfHeightAt(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = orthographic ? orthographicSize : Math.Abs(l.z) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            if (hh == 0) return new Vector3(0.5f, 0.5f, l.z);
            float sign = !orthographic && l.z < 0 ? -1f : 1f;
            return new Vector3(0.5f + sign * l.x / (2f * hh * aspect), 0.5f + sign * l.y / (2f * hh), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float hh = HalfHeightAt(v.z);
            var l = new Vector3((v.x - 0.5f) * 2f * hh * aspect, (v.y - 0.5f) * 2f * hh, v.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) =>
            new Vector3(pixelWidth > 0 ? p.x / pixelWidth : 0, pixelHeight > 0 ? p.y / pixelHeight : 0, p.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Ray ScreenPointToRay(Vector3 p)
        {
            var v = ScreenToViewportPoint(p);
            Vector3 onNear = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : onNear - transform.position;
            return new Ray(onNear, dir);
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    // Emits from play-on-awake (when created, and again each time its object turns active) until stopped;
    // once stopped, its particles live out their lifetime.
    public class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> live = new List<ParticleSystem>();
        static bool hooked;
        [NonSerialized] bool emitting = true, wasActive = true;
        [NonSerialized] float stopTime;
        public float startLifetime { get; set; } = 5f;

        public ParticleSystem()
        {
            lock (live)
            {
                live.Add(this);
                if (!hooked) { hooked = true; EngineLoop.BeforeFrame += CheckReactivated; }
            }
        }

        public void Stop(bool withChildren) => ForEach(withChildren, p => { if (p.emitting) { p.emitting = false; p.stopTime = Time.time; } });
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            bool alive = false;
            // Aliveness here comes from time alone: a system counts as alive while emitting and
            // for startLifetime seconds after Stop, whether or not it ever had particles, whereas
            // Unity reports whether live particles remain.
            ForEach(withChildren, p => alive |= p.emitting || Time.time - p.stopTime < p.startLifetime);
            return alive;
        }

        void ForEach(bool withChildren, Action<ParticleSystem> a)
        {
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
            else a(this);
        }

        static void CheckReactivated()
        {
            ParticleSystem[] all;
            lock (live) { live.RemoveAll(p => p.destroyed); all = live.ToArray(); }
            foreach (var p in all)
            {
                bool active = p.gameObject != null && p.gameObject.activeInHierarchy;
                if (active && !p.wasActive) p.emitting = true;
                p.wasActive = active;
            }
        }
    }
}
