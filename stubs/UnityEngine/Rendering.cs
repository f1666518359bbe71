// Stand-in for the UnityEngine engine: rendering and animation parts. Plain: they keep the values they are
// given; nothing is drawn. Animator keeps int parameters and runs the simple state timing of the prefab files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Bounds bounds;

        /// <summary>Meshes here hold only their bounds: the joined bounds cover the meshes' bounds carried by
        /// their matrices.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            Bounds? all = null;
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                var src = ci.mesh.bounds;
                foreach (var corner in new[] { src.min, src.max })
                {
                    var p = ci.transform.MultiplyPoint3x4(corner);
                    if (all == null) all = new Bounds(p, Vector3.zero);
                    var b = all.Value; b.Encapsulate(p); all = b;
                }
            }
            bounds = all ?? new Bounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] bool instanced;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; instanced = false; } }
        /// <summary>This filter's own copy of the mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!instanced) { m_Mesh = m_Mesh != null ? (Mesh)m_Mesh.CloneAsset() : new Mesh(); instanced = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; instanced = true; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        /// <summary>A stable id per property name.</summary>
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [NonSerialized] Dictionary<int, object> props = new Dictionary<int, object>();

        public Material(Shader shader) { m_Shader = shader; name = shader?.name ?? ""; }
        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public void CopyPropertiesFromMaterial(Material m) { props = new Dictionary<int, object>(m.props); }

        public void SetInt(string name, int value) { props[Shader.PropertyToID(name)] = (float)value; }
        public void SetFloat(int id, float value) { props[id] = value; }
        public void SetColor(string name, Color value) { props[Shader.PropertyToID(name)] = value; }
        public void SetTexture(string name, Texture value) { props[Shader.PropertyToID(name)] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { props[Shader.PropertyToID(name)] = value; }

        internal override Object CloneAsset()
        {
            var m = (Material)base.CloneAsset();
            m.props = new Dictionary<int, object>(props);
            return m;
        }
    }

    public enum LightShadows { None = 0, Soft = 2 }

    public sealed class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.Soft;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A render target; Camera.Render fills it with the camera's background colour.</summary>
    public sealed class RenderTexture : Texture
    {
        [NonSerialized] internal Color filled = Color.clear;
        public int depth;
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public sealed class Texture2D : Texture
    {
        [NonSerialized] Color32[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        Color32[] Pixels { get { return pixels ?? (pixels = new Color32[width * height]); } }

        /// <summary>Copies the active render target (its filled colour) into the given region.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color32 c = RenderTexture.active != null ? (Color32)RenderTexture.active.filled : new Color32(0, 0, 0, 255);
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) Pixels[(destY + y) * width + destX + x] = c;
        }
        public void Apply() { pixels = Pixels; }

        /// <summary>A real PNG (RGBA, 8 bit) of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { var p = Pixels[y * width + x]; raw.Write(new[] { p.r, p.g, p.b, p.a }, 0, 4); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            BE(ihdr, 0, width); BE(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4]; BE(c, 0, (int)~crc); s.Write(c, 0, 4);
        }
    }

    public sealed class Sprite : Object { }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public void Play(bool withChildren = true) { playing = true; if (withChildren) Each(p => p.Play(false)); }
        public void Stop(bool withChildren = true) { playing = false; if (withChildren) Each(p => p.Stop(false)); }
        void Each(Action<ParticleSystem> a) { foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) a(p); }
    }

    /// <summary>A clip: its length, and optionally keys of the local y position it samples.</summary>
    public sealed class AnimationClip : Object
    {
        public float length = 1f;
        /// <summary>Keys (time, localPosition.y), in time order; empty: sampling changes nothing.</summary>
        public List<Vector2> curveY = new List<Vector2>();

        public void SampleAnimation(GameObject go, float time)
        {
            if (curveY.Count == 0) return;
            int i = curveY.FindIndex(k => k.x >= time);
            float y = i < 0 ? curveY[curveY.Count - 1].y : i == 0 ? curveY[0].y
                : Mathf.Lerp(curveY[i - 1].y, curveY[i].y, Mathf.InverseLerp(curveY[i - 1].x, curveY[i].x, time));
            var p = go.transform.localPosition;
            go.transform.localPosition = new Vector3(p.x, y, p.z);
        }
    }

    public sealed class Camera : Behaviour
    {
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public RenderTexture targetTexture;

        /// <summary>First enabled camera tagged MainCamera, else the first camera.</summary>
        public static Camera main
        {
            get
            {
                var cams = EngineHost.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToList();
                return cams.FirstOrDefault(c => c.tag == "MainCamera") ?? cams.FirstOrDefault();
            }
        }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                var inv = Quaternion.Inverse(transform.rotation);
                var m = Matrix4x4.TRS(-(inv * transform.position), inv, Vector3.one);
                for (int j = 0; j < 4; j++) m[2, j] = -m[2, j];
                return m;
            }
        }
        public Matrix4x4 projectionMatrix { get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); } }

        /// <summary>Perspective projection: (0,0) bottom left, (1,1) top right, z the distance in front.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * (c.z == 0 ? 1e-5f : c.z);
            return new Vector3(0.5f + c.x / (h * aspect) / 2f, 0.5f + c.y / h / 2f, c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        /// <summary>Nothing is drawn; the target texture takes the background colour.</summary>
        public void Render() { if (targetTexture != null) targetTexture.filled = backgroundColor; }
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    [Serializable]
    public class AnimatorTransition { public int from, to; public float after; }
    [Serializable]
    public class AnimatorEvent { public int state; public float time; public string function; public string arg; }

    /// <summary>Plain animator: parameters, and per int "AnimState" a state time that drives the prefab's
    /// transitions (after seconds in from, go to) and events (SendMessage once per entry at a time).</summary>
    public sealed class Animator : Behaviour
    {
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        public List<AnimatorEvent> events = new List<AnimatorEvent>();
        public float length = 1f;
        public float speed = 1f;
        [NonSerialized] Dictionary<string, float> pars = new Dictionary<string, float>();
        [NonSerialized] float stateTime;
        [NonSerialized] HashSet<AnimatorEvent> fired = new HashSet<AnimatorEvent>();

        const string State = "AnimState";
        int state { get { return GetInteger(State); } }
        public bool isInitialized { get { return !destroyed && go.inScene; } }

        public void SetInteger(string name, int value)
        {
            if (name == State && value != GetInteger(State)) { stateTime = 0; fired.Clear(); }
            pars[name] = value;
        }
        public int GetInteger(string name) { return pars.TryGetValue(name, out var v) ? (int)v : 0; }

        /// <summary>Advances the state time by deltaTime * speed, firing due events, then a due transition.</summary>
        public void Update(float deltaTime)
        {
            stateTime += deltaTime * speed;
            int s = state;
            foreach (var e in events.Where(e => e.state == s && e.time <= stateTime && !fired.Contains(e)).OrderBy(e => e.time).ToArray())
            {
                fired.Add(e);
                if (go.inScene) go.SendMessage(e.function, e.arg);
                if (state != s || destroyed) return;
            }
            var t = transitions.FirstOrDefault(tr => tr.from == s && stateTime >= tr.after);
            if (t != null) SetInteger(State, t.to);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { length = length, normalizedTime = length > 0 ? stateTime / length : 0 };
        }
    }
}
