// Stand-in for the Unity engine: textures, sprites, renderers, materials, particle systems and gizmos, kept as plain data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
    }

    public sealed class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            name = "";
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must not be negative.");
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
            else { x = Math.Clamp(x, 0, width - 1); y = Math.Clamp(y, 0, height - 1); }
            return y * width + x;
        }

        public void SetPixel(int x, int y, Color color) { if (pixels.Length > 0) pixels[Index(x, y)] = color; }
        public Color GetPixel(int x, int y) => pixels.Length > 0 ? pixels[Index(x, y)] : Color.clear;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length) { Debug.LogError("SetPixels: array size does not match the texture size."); return; }
            Array.Copy(colors, pixels, pixels.Length);
        }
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
            if (texture == null) { Debug.LogError("Sprite.Create: texture is null."); return null; }
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
            {
                Debug.LogError("Could not create sprite: the rect lies outside the texture.");
                return null;
            }
            if (pixelsPerUnit <= 0f) { Debug.LogError("Sprite.Create: pixelsPerUnit must be greater than 0."); return null; }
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
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { name = ""; this.shader = shader; }
        public Material(Material source) { name = source.name; shader = source.shader; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        Material m_Material;

        public Material material
        {
            get { if (m_Material == null) m_Material = new Material(Shader.Find("Sprites/Default")); return m_Material; }
            set => m_Material = value;
        }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;

        public override Bounds bounds
        {
            get
            {
                var t = transform;
                if (sprite == null) return new Bounds(t.position, Vector3.zero);
                Bounds local = sprite.bounds;
                Vector3 s = t.lossyScale, c = local.center, e = local.extents;
                if (flipX) c.x = -c.x;
                if (flipY) c.y = -c.y;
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

        public int positionCount
        {
            get => positions.Length;
            set { if (value < 0) value = 0; Array.Resize(ref positions, value); }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
        public Vector3 GetPosition(int index) => index >= 0 && index < positions.Length ? positions[index] : Vector3.zero;

        public override Bounds bounds
        {
            get
            {
                if (positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
                Vector3 World(Vector3 p) => useWorldSpace ? p : transform.position + transform.rotation * Vector3.Scale(p, transform.lossyScale);
                var b = new Bounds(World(positions[0]), Vector3.zero);
                for (int i = 1; i < positions.Length; i++) b.Encapsulate(World(positions[i]));
                return b;
            }
        }
    }

    public sealed class Gradient
    {
        GradientColorKey[] m_Colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_Colors.Clone(); set => m_Colors = (GradientColorKey[])value.Clone(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_Alphas.Clone(); set => m_Alphas = (GradientAlphaKey[])value.Clone(); }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        public Color Evaluate(float time)
        {
            Color c = Color.white; float a = 1f;
            if (m_Colors.Length > 0)
                c = Blend(m_Colors.Length, i => m_Colors[i].time, time, (i, j, t) => Color.LerpUnclamped(m_Colors[i].color, m_Colors[j].color, t));
            if (m_Alphas.Length > 0)
                a = Blend(m_Alphas.Length, i => m_Alphas[i].time, time, (i, j, t) => m_Alphas[i].alpha + (m_Alphas[j].alpha - m_Alphas[i].alpha) * t);
            return new Color(c.r, c.g, c.b, a);
        }

        static T Blend<T>(int count, Func<int, float> key, float time, Func<int, int, float, T> lerp)
        {
            if (time <= key(0)) return lerp(0, 0, 0f);
            for (int i = 0; i + 1 < count; i++)
                if (time <= key(i + 1)) { float span = key(i + 1) - key(i); return lerp(i, i + 1, span > 0f ? (time - key(i)) / span : 1f); }
            return lerp(count - 1, count - 1, 0f);
        }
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
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    public sealed class AnimationCurve
    {
        Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            Array.Sort(m_Keys, (x, y) => x.time.CompareTo(y.time));
        }
        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = (Keyframe[])value.Clone(); }
        public int length => m_Keys.Length;

        // Cubic Hermite between neighbouring keys; before the first and after the last key it holds the end value.
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 0; i + 1 < m_Keys.Length; i++)
            {
                Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
                if (time > k1.time) continue;
                float dt = k1.time - k0.time;
                if (dt <= 0f) return k1.value;
                float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                     + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 8, Circle = 10, SingleSidedEdge = 12, Donut = 17, Rectangle = 18 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax, curveMultiplier;
            public AnimationCurve curveMin, curveMax;

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }

            public float constant { get => constantMax; set => constantMax = value; }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.Constant ? constantMax
                : mode == ParticleSystemCurveMode.TwoConstants ? constantMax
                : (curveMax?.Evaluate(time) ?? 0f) * curveMultiplier;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin, colorMax;
            public Gradient gradientMin, gradientMax;

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }

            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }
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
        bool m_Loop = true, m_PlayOnAwake = true;
        float m_Duration = 5f;
        bool m_EmissionEnabled = true;
        MinMaxCurve m_RateOverTime = 10f;
        Burst[] m_Bursts = new Burst[0];
        bool m_ShapeEnabled = true;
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
        public void Stop() { playing = false; }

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
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.m_EmissionEnabled; set => ps.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
            public int burstCount => ps.m_Bursts.Length;
            public void SetBursts(Burst[] bursts) { ps.m_Bursts = bursts == null ? new Burst[0] : (Burst[])bursts.Clone(); }
            public Burst GetBurst(int index) => ps.m_Bursts[index];
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.m_ShapeEnabled; set => ps.m_ShapeEnabled = value; }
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
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
