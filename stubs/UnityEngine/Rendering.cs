// Stand-in for the Unity engine: camera, screen, renderers, materials, textures, sprites, animator, particles, gizmos, WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here, unlike Unity, where Screen.width and Screen.height are
        /// read-only.
        /// </summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5;
        public float aspect { get { return pixelWidth / (float)pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float nearClipPlane = 0.3f;

        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras
        {
            get { return EngineHost.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray(); }
        }

        // Orthographic view centred on the camera; z is the distance along the camera's forward axis.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var h = m_OrthographicSize; var w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2 * w, (v.y - 0.5f) * 2 * h, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source._values) _values[kv.Key] = kv.Value;
        }
        T Get<T>(string n, T fallback) { object v; return _values.TryGetValue(n, out v) && v is T t ? t : fallback; }
        public float GetFloat(string n) { return Get(n, 0f); }
        public void SetFloat(string n, float v) { _values[n] = v; }
        public void SetColor(string n, Color v) { _values[n] = v; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        Material _instance;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material
        {
            get
            {
                if (_instance == null)
                {
                    _instance = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Sprites/Default"));
                    _instance.name = (m_Material != null ? m_Material.name : "Default") + " (Instance)";
                }
                return _instance;
            }
            set { m_Material = value; _instance = null; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Texture : Object
    {
        protected int w, h;
        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
    }

    public class Texture2D : Texture
    {
        byte[] _png;
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// The format and mipmap arguments are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        // Keeps the bytes; the size comes from the PNG's IHDR chunk.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted here; Unity's LoadImage also takes JPG.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G'
                || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
                return false;
            w = BigEndian(data, 16);
            h = BigEndian(data, 20);
            _png = (byte[])data.Clone();
            return true;
        }
        static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        /// <summary>
        /// A texture that never loaded an image encodes as a fully transparent PNG of its size, not
        /// its pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return _png != null ? (byte[])_png.Clone() : Png.Blank(w, h); }
        /// <summary>
        /// Both bodies are empty: no pixels are read from the screen and nothing is uploaded,
        /// unlike Unity.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    // A valid PNG of the given size, every pixel transparent.
    static class Png
    {
        static readonly uint[] _crc = Enumerable.Range(0, 256).Select(n =>
        {
            var c = (uint)n;
            for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        internal static byte[] Blank(int width, int height)
        {
            width = Math.Max(1, width); height = Math.Max(1, height);
            var raw = new byte[(width * 4 + 1) * height];
            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new System.IO.Compression.ZLibStream(ms, System.IO.Compression.CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            var ihdr = new byte[13];
            Put(ihdr, 0, (uint)width); Put(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", idat); Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void Put(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            var c = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data)) c = _crc[(c ^ b) & 0xFF] ^ (c >> 8);
            var crc = new byte[4];
            Put(crc, 0, c ^ 0xFFFFFFFF);
            s.Write(crc, 0, 4);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100); }
        /// <summary>
        /// pixelsPerUnit is ignored.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : "" };
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float speed { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public float stateLength = 0.5f;
        public string defaultState = "Default";
        [SerializeField] float m_Speed = 1;
        readonly HashSet<string> _triggers = new HashSet<string>();
        int? _state;
        float _enteredAt;
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public static int StringToHash(string name)
        {
            unchecked { var h = 17; foreach (var ch in name ?? "") h = h * 31 + ch; return h; }
        }
        int State { get { return _state ?? StringToHash(defaultState); } }
        /// <summary>
        /// The layer and normalizedTime arguments are ignored; the state always restarts from the
        /// current time.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0) { _state = stateNameHash; _enteredAt = Time.time; }
        /// <summary>
        /// Triggers are only stored and never change the state, and IsInTransition is always false,
        /// unlike Unity, where a trigger can start a transition.
        /// </summary>
        public void SetTrigger(string name) { _triggers.Add(name); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var n = stateLength > 0 ? (Time.time - _enteredAt) * m_Speed / stateLength : 0;
            return new AnimatorStateInfo { fullPathHash = State, length = stateLength, normalizedTime = n, speed = m_Speed };
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool m_PlayOnAwake = true;
        bool? _playing;
        public bool isPlaying { get { return (_playing ?? m_PlayOnAwake) && gameObject.activeInHierarchy; } }
        public void Play(bool withChildren) { _playing = true; if (withChildren) Children(p => p.Play(false)); }
        public void Stop(bool withChildren) { _playing = false; if (withChildren) Children(p => p.Stop(false)); }
        void Children(Action<ParticleSystem> a) { foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) a(p); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Nothing is drawn.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    // file: URLs are read from disk; every other URL (and a missing file) fails with error set.
    public class WWW : IDisposable
    {
        readonly Texture2D _texture;
        public WWW(string url)
        {
            this.url = url;
            Uri uri;
            try
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile) bytes = File.ReadAllBytes(uri.LocalPath);
                else error = "Cannot connect to destination host";
            }
            catch (Exception e) { error = e.Message; }
            if (bytes != null)
            {
                var t = new Texture2D(2, 2);
                if (t.LoadImage(bytes)) _texture = t;
            }
        }
        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public Texture2D texture { get { return _texture ?? (error == null ? new Texture2D(8, 8) : null); } }
        public void Dispose() { }
    }
}
