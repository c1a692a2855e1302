// Stand-in for the Unity engine: textures, sprites, renderers, materials, particle systems and gizmos, kept as plain data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            name = "";
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, pixels.Length); }
        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, which uploads the pixel changes to the
        /// GPU, so SetPixels only fills the array.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { name = "", texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }

        public Bounds bounds => new Bounds(
            new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        Shader() { }
        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any name, even one with no such shader, gets a shader made and cached under that
            // name, so Find never gives null for a non-null name, unlike Unity, which returns null
            // for a shader it cannot find.
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { name = ""; this.shader = shader; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        Material m_Material;

        public Material material
        {
            // With no material set, the getter makes one on the Sprites/Default shader and keeps
            // it; there is no sharedMaterial here, unlike Unity, whose material getter hands back
            // an instance copied from the shared material.
            get { if (m_Material == null) m_Material = new Material(Shader.Find("Sprites/Default")); return m_Material; }
            set => m_Material = value;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;

        public Bounds bounds
        {
            get
            {
                var t = transform;
                if (sprite == null) return new Bounds(t.position, Vector3.zero);
                Bounds local = sprite.bounds;
                Vector3 s = t.lossyScale, c = local.center, e = local.extents;
                if (flipX) c.x = -c.x;
                Vector3 center = t.position + t.rotation * new Vector3(c.x * s.x, c.y * s.y, 0f);
                Vector3 ax = t.rotation * Vector3.right;
                float hx = Math.Abs(e.x * s.x), hy = Math.Abs(e.y * s.y), cs = Math.Abs(ax.x), sn = Math.Abs(ax.y);
                return new Bounds(center, new Vector3(2f * (cs * hx + sn * hy), 2f * (sn * hx + cs * hy), 0f));
            }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1f, endWidth = 1f;
        public bool useWorldSpace = true;

        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public sealed class Gradient
    {
        GradientColorKey[] m_Colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_Colors.Clone(); set => m_Colors = (GradientColorKey[])value.Clone(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_Alphas.Clone(); set => m_Alphas = (GradientAlphaKey[])value.Clone(); }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public sealed class AnimationCurve
    {
        Keyframe[] m_Keys;
        /// <summary>
        /// The curve only stores its keys, sorted by time; there is no Evaluate as in Unity, so
        /// nothing reads the curve's values.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (x, y) => x.time.CompareTo(y.time));
        }
    }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }
    public enum ParticleSystemShapeType { Cone = 4, Circle = 10 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1 }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax, curveMultiplier;
            public AnimationCurve curveMax;

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public Gradient gradientMax;

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public Burst(float _time, short _count) { time = _time; count = _count; }
        }

        // Module data lives on the system; the modules are handles that read and write it, as in Unity.
        MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f;
        MinMaxGradient m_StartColor = Color.white;
        int m_MaxParticles = 1000;
        ParticleSystemSimulationSpace m_SimulationSpace;
        bool m_Loop = true;
        float m_Duration = 5f;
        MinMaxCurve m_RateOverTime = 10f;
        Burst[] m_Bursts = new Burst[0];
        ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        float m_ShapeRadius = 1f;
        bool m_VelEnabled;
        ParticleSystemSimulationSpace m_VelSpace;
        MinMaxCurve m_VelRadial = 0f;
        bool m_SizeEnabled;
        MinMaxCurve m_Size = 1f;
        bool m_ColorEnabled;
        MinMaxGradient m_Color = Color.white;
        [NonSerialized] bool playing = true;
        /// <summary>
        /// The clock starts when the system is constructed. A startLifetime in curve mode leaves
        /// constantMax at 0, so a non-looping system then stops once its duration alone has passed.
        /// </summary>
        [NonSerialized] float playStart = Time.time;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        // A new system plays at once (playOnAwake); a non-looping one stops once its duration and the
        // last particles' lifetime have passed.
        public bool isPlaying => playing && (m_Loop || Time.time - playStart < m_Duration + m_StartLifetime.constantMax);
        public void Play() { if (!isPlaying) { playing = true; playStart = Time.time; } }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.m_StartSpeed; set => ps.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public int maxParticles { get => ps.m_MaxParticles; set => ps.m_MaxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.m_SimulationSpace; set => ps.m_SimulationSpace = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
            public void SetBursts(Burst[] bursts) { ps.m_Bursts = bursts == null ? new Burst[0] : (Burst[])bursts.Clone(); }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public ParticleSystemShapeType shapeType { get => ps.m_ShapeType; set => ps.m_ShapeType = value; }
            public float radius { get => ps.m_ShapeRadius; set => ps.m_ShapeRadius = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.m_VelEnabled; set => ps.m_VelEnabled = value; }
            public ParticleSystemSimulationSpace space { get => ps.m_VelSpace; set => ps.m_VelSpace = value; }
            public MinMaxCurve radial { get => ps.m_VelRadial; set => ps.m_VelRadial = value; }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal SizeOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.m_SizeEnabled; set => ps.m_SizeEnabled = value; }
            public MinMaxCurve size { get => ps.m_Size; set => ps.m_Size = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.m_ColorEnabled; set => ps.m_ColorEnabled = value; }
            public MinMaxGradient color { get => ps.m_Color; set => ps.m_Color = value; }
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// Gizmo calls draw nothing here, unlike Unity, which draws them in the Scene view; only
        /// the colour is kept.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
