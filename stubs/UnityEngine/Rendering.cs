// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, meshes, particles, cameras, animation (data holders).
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2 }
}

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find here returns a new shader for any name, even one that does not exist; Unity
    /// returns null when no shader with that name is found.
    /// </summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<int, object>(source.props); }
        public Material() : this(Shader.Find("Standard")) { }
        /// <summary>
        /// HasProperty here is true only once a value has been set on this material, and a getter
        /// for an unset id returns the type's default value. In Unity, HasProperty checks the
        /// shader's properties, and getters return the shader's default value.
        /// </summary>
        public bool HasProperty(int nameID) => props.ContainsKey(nameID);
        T Get<T>(int id) => props.TryGetValue(id, out var v) && v is T t ? t : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => props.TryGetValue(nameID, out var v) && v is Vector4 c ? (Color)c : default;
        public void SetColor(string name, Color color) => SetColor(Shader.PropertyToID(name), color);
        public void SetColor(int nameID, Color color) => props[nameID] = (Vector4)color;
        public float GetFloat(int nameID) => Get<float>(nameID);
        public void SetFloat(int nameID, float value) => props[nameID] = value;
        public Vector4 GetVector(int nameID) => Get<Vector4>(nameID);
        public void SetVector(string name, Vector4 vector) => SetVector(Shader.PropertyToID(name), vector);
        public void SetVector(int nameID, Vector4 vector) => props[nameID] = vector;
    }

    public class Texture : Object { }
    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] Rendering.LightProbeUsage m_LightProbeUsage = Rendering.LightProbeUsage.BlendProbes;
        bool instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Rendering.LightProbeUsage lightProbeUsage { get => m_LightProbeUsage; set => m_LightProbeUsage = value; }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }
        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; instanced = false; }
        }
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    if (m_Materials.Length == 0) m_Materials = new Material[1];
                    var m = m_Materials[0];
                    m_Materials[0] = m == null ? new Material() : new Material(m) { name = m.name + " (Instance)" };
                    instanced = true;
                }
                return m_Materials[0];
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] bool m_UseWorldSpace = true;
        [SerializeField] Vector3[] m_Positions = new Vector3[2];
        [SerializeField] Color m_StartColor = Color.white, m_EndColor = Color.white;
        [SerializeField] float m_StartWidth = 1, m_EndWidth = 1;
        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
        public void SetPosition(int index, Vector3 position) { if (index < m_Positions.Length) m_Positions[index] = position; }
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] float m_Time = 5;
        public float time { get => m_Time; set => m_Time = value; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool m_Emission = true;
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_Emission; set => ps.m_Emission = value; }
        }
        public EmissionModule emission => new EmissionModule { ps = this };
        public float time { get; set; }
        public void Play() => Play(true);
        public void Play(bool withChildren) { time = 0; }
        /// <summary>
        /// Stop and Clear do nothing in this stub. In Unity, Stop ends emission and Clear removes
        /// the live particles.
        /// </summary>
        public void Stop() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
    }

    public class Projector : Behaviour
    {
        [SerializeField] Material m_Material;
        [SerializeField] float m_OrthographicSize = 10;
        public Material material { get => m_Material; set => m_Material = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in Player.Find<Camera>(false)) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value; }
    }

    public class Animation : Behaviour
    {
        [SerializeField] float m_Length = 1;
        double end = double.NegativeInfinity;
        public bool isPlaying => Time.t < end;
        /// <summary>
        /// Play ignores clips here: it always returns true and reports isPlaying for a fixed
        /// m_Length of game time. Unity's Play returns false when there is no clip to play.
        /// </summary>
        public bool Play() { end = Time.t + m_Length; return true; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public AnimationCurve() { m_Keys = new Keyframe[0]; }
        /// <summary>
        /// Evaluate interpolates linearly between neighbouring keys and clamps to the end keys.
        /// Unity uses each key's tangents, so curved segments give other values.
        /// </summary>
        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k.Length == 0) return 0;
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    return span <= 0 ? k[i].value : Mathf.Lerp(k[i - 1].value, k[i].value, (time - k[i - 1].time) / span);
                }
            return k[k.Length - 1].value;
        }
    }

    public class LightProbes : Object { }

    public class LightmapSettings : Object
    {
        public static LightProbes lightProbes => null;
    }

    public class QualitySettings : Object
    {
        /// <summary>
        /// The level is fixed at 0 here, whereas Unity returns the current quality level.
        /// </summary>
        public static int GetQualityLevel() => 0;
    }
}
