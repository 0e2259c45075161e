// Stand-in for the Unity engine: materials, textures, meshes, renderers, cameras, particles,
// animators, audio and video. There is no renderer: each keeps the values set on it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The size is dropped in this stub, so the texture has no width or height, unlike Unity,
        /// where a Texture2D reports the size it was made with.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Width, height and depth are dropped here, unlike Unity, where a RenderTexture keeps
        /// them.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            mainTextureOffset = source.mainTextureOffset;
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset { get; set; }

        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;

        public void SetColor(string name, Color value) => colors[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0;

        public void SetFloat(string name, float value) => floats[name] = value;

        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;

        public void SetTexture(string name, Texture value) => textures[name] = value;

        internal override Object CloneAsset() => new Material(this);
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];

        // As in the engine, reading these gives a copy of the mesh's data.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = (Vector3[])value.Clone(); }
        }

        public int vertexCount => m_Vertices.Length;
    }

    public class MeshFilter : Component
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[1];
        readonly HashSet<Material> own = new HashSet<Material>();

        // The renderer's own copy of its material, made on first use, as the engine does.
        Material Own(int i)
        {
            var m = m_Materials[i];
            if (m != null && !own.Contains(m))
            {
                m = m_Materials[i] = new Material(m);
                own.Add(m);
            }
            return m;
        }

        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get { return Enumerable.Range(0, m_Materials.Length).Select(Own).ToArray(); }
            set { m_Materials = (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public void Play() => isPlaying = true;

        /// <summary>
        /// The count only grows: particles never expire in this stub, unlike Unity, where each
        /// particle dies at the end of its lifetime and particleCount falls.
        /// </summary>
        public void Emit(int count) => particleCount += count;
    }

    public class Camera : Behaviour
    {
        [field: SerializeField] public Color backgroundColor { get; set; }

        [field: SerializeField] public float fieldOfView { get; set; } = 60;

        [field: SerializeField] public RenderTexture targetTexture { get; set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out var b) && b;

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0;
    }

    public class AudioClip : Object
    {
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public class AudioSource : AudioBehaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }

        [field: SerializeField] public float pitch { get; set; } = 1;

        [SerializeField] float m_Volume = 1;

        // The engine keeps the volume within 0 and 1.
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp(value, 0, 1); }
        }

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        /// <summary>
        /// The delay is ignored and the source counts as playing at once, unlike Unity, which waits
        /// the given number of samples before starting.
        /// </summary>
        public void Play(ulong delay) => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        RenderTexture
    }

    public class VideoClip : Object
    {
        public double length { get; }

        public VideoClip(double length)
        {
            this.length = length;
        }
    }

    public class VideoPlayer : Behaviour
    {
        [field: SerializeField] public VideoClip clip { get; set; }

        [field: SerializeField] public float playbackSpeed { get; set; } = 1;

        [field: SerializeField] public VideoRenderMode renderMode { get; set; }

        [field: SerializeField] public RenderTexture targetTexture { get; set; }

        public double time { get; set; }

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        // Time runs on while it plays, by the frame's time times the speed, up to the clip's end.
        internal void Advance()
        {
            if (isPlaying && clip) time = System.Math.Min(time + Time.step * playbackSpeed, clip.length);
        }
    }
}
