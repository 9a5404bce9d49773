// Stand-in for Unity's rendering types: Renderer (MeshRenderer, SkinnedMeshRenderer, SpriteRenderer,
// LineRenderer, TrailRenderer), Material, Shader, Texture, Texture2D, RenderTexture, Sprite, Light, Graphics,
// Gizmos, QualitySettings, RenderSettings, UnityEngine.Rendering.StencilOp and the standard assets' Grayscale
// image effect. Written from Unity's documented behaviour. Nothing is drawn: the components and assets hold
// their values; sizes, bounds and texture packing are computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7 }

    public class Renderer : Component
    {
        [SerializeField] Material[] sharedList = new Material[0];
        bool[] instancedFlags = new bool[0];
        // Which materials are this renderer's own copies (none after it was copied by Instantiate).
        bool[] instanced { get { return instancedFlags.Length == sharedList.Length ? instancedFlags : (instancedFlags = new bool[sharedList.Length]); } }

        [field: SerializeField] public bool enabled { get; set; } = true;

        // The world box around what the renderer draws; a renderer with nothing to draw has an empty box at its position.
        public Bounds bounds { get { return Collider.Corners(transform, LocalBounds()); } }
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        // Visible when its box reaches into the view of an enabled camera (there is no occlusion here).
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (Camera cam in Camera.allCameras)
                    if (cam.Sees(b)) return true;
                return false;
            }
        }

        public Material sharedMaterial
        {
            get { return sharedList.Length > 0 ? sharedList[0] : null; }
            set { if (sharedList.Length == 0) sharedMaterials = new[] { value }; else { sharedList[0] = value; instanced[0] = false; } }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])sharedList.Clone(); }
            set { sharedList = value != null ? (Material[])value.Clone() : new Material[0]; instancedFlags = new bool[sharedList.Length]; }
        }

        // As in Unity, reading material gives this renderer its own copy of the shared material the first time.
        public Material material
        {
            get { return Instance(0); }
            set { sharedMaterial = value; if (instanced.Length > 0) instanced[0] = true; }
        }
        public Material[] materials
        {
            get
            {
                Material[] list = new Material[sharedList.Length];
                for (int i = 0; i < list.Length; i++) list[i] = Instance(i);
                return list;
            }
            set { sharedMaterials = value; for (int i = 0; i < instanced.Length; i++) instanced[i] = true; }
        }

        Material Instance(int index)
        {
            if (index >= sharedList.Length || sharedList[index] == null) return null;
            if (!instanced[index])
            {
                Material copy = new Material(sharedList[index]);
                copy.name = sharedList[index].name + " (Instance)";
                sharedList[index] = copy;
                instanced[index] = true;
            }
            return sharedList[index];
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : base.LocalBounds();
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();
        [field: SerializeField] public Mesh sharedMesh { get; set; }

        internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds(); }

        public float GetBlendShapeWeight(int index) { return blendShapeWeights.TryGetValue(index, out float w) ? w : 0f; }
        public void SetBlendShapeWeight(int index, float value) { blendShapeWeights[index] = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public SpriteRenderer() { sharedMaterial = new Material(Shader.Find("Sprites/Default")); }

        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;

        internal override Bounds LocalBounds() { return sprite != null ? sprite.bounds : base.LocalBounds(); }
    }

    public sealed class LineRenderer : Renderer
    {
        // Two points, as a new line renderer has.
        [SerializeField] Vector3[] points = new Vector3[2];

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, Math.Max(0, value)); }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            points[index] = position;
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        [field: SerializeField] public float time { get; set; } = 5f;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, float> globals = new Dictionary<string, float>();

        Shader() { name = "Standard"; }

        // Every shader name exists here: the same Shader object is returned for the same name.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (!shaders.TryGetValue(name, out Shader s) || !s) shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static void WarmupAllShaders() { }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static float GetGlobalFloat(string name) { return globals.TryGetValue(name, out float v) ? v : 0f; }
    }

    // Properties are kept by name: color is "_Color", mainTexture is "_MainTex", its offset and scale "_MainTex_ST".
    public class Material : Object
    {
        Dictionary<string, object> values;
        Dictionary<string, object> Values { get { return values ?? (values = new Dictionary<string, object> { { "_Color", Color.white }, { "_MainTex", null } }); } }

        Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            values = new Dictionary<string, object>(source.Values);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public bool HasProperty(string name) { return Values.ContainsKey(name); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset
        {
            get { Vector4 st = GetVector("_MainTex_ST", new Vector4(1f, 1f, 0f, 0f)); return new Vector2(st.z, st.w); }
            set { Vector2 s = mainTextureScale; Values["_MainTex_ST"] = new Vector4(s.x, s.y, value.x, value.y); }
        }
        public Vector2 mainTextureScale
        {
            get { Vector4 st = GetVector("_MainTex_ST", new Vector4(1f, 1f, 0f, 0f)); return new Vector2(st.x, st.y); }
            set { Vector2 o = mainTextureOffset; Values["_MainTex_ST"] = new Vector4(value.x, value.y, o.x, o.y); }
        }

        public void SetColor(string name, Color value) { Values[name] = value; }
        public Color GetColor(string name) { return Values.TryGetValue(name, out object v) && v is Color c ? c : default(Color); }
        public void SetFloat(string name, float value) { Values[name] = value; }
        public float GetFloat(string name)
        {
            return Values.TryGetValue(name, out object v) && v is float f ? f : 0f;
        }
        public void SetInt(string name, int value) { Values[name] = (float)value; }
        public void SetVector(string name, Vector4 value) { Values[name] = value; }
        Vector4 GetVector(string name, Vector4 fallback) { return Values.TryGetValue(name, out object v) && v is Vector4 x ? x : fallback; }
        public void SetTexture(string name, Texture value) { Values[name] = value; }
        public Texture GetTexture(string name) { return Values.TryGetValue(name, out object v) ? v as Texture : null; }
    }

    public class Texture : Object
    {
        // A blank placeholder is 100 x 100 pixels (one world unit as a sprite).
        protected Texture() { width = 100; height = 100; }
        [field: SerializeField] public virtual int width { get; set; }
        [field: SerializeField] public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D white;

        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public static Texture2D whiteTexture { get { return white ? white : (white = new Texture2D(4, 4) { name = "UnityWhite" }); } }

        // Packs the textures into this one, on shelves, at the smallest power-of-two size that holds them; textures
        // are halved in size while they do not fit maximumAtlasSize. Returns each texture's place as UV coordinates.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            float scale = 1f;
            for (int attempt = 0; attempt < 16; attempt++, scale *= 0.5f)
            {
                for (int size = 1; size <= maximumAtlasSize; size *= 2)
                {
                    Rect[] rects = Shelve(textures, padding, size, scale);
                    if (rects == null) continue;
                    width = height = size;
                    for (int i = 0; i < rects.Length; i++)
                        rects[i] = new Rect(rects[i].x / size, rects[i].y / size, rects[i].width / size, rects[i].height / size);
                    return rects;
                }
            }
            return null;
        }

        static Rect[] Shelve(Texture2D[] textures, int padding, int size, float scale)
        {
            Rect[] rects = new Rect[textures.Length];
            int[] order = new int[textures.Length];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (a, b) => textures[b].height.CompareTo(textures[a].height));
            int x = 0, y = 0, shelf = 0;
            foreach (int i in order)
            {
                int w = Math.Max(1, (int)(textures[i].width * scale)), h = Math.Max(1, (int)(textures[i].height * scale));
                if (w > size || h > size) return null;
                if (x + w > size) { x = 0; y += shelf + padding; shelf = 0; }
                if (y + h > size) return null;
                rects[i] = new Rect(x, y, w, h);
                x += w + padding;
                shelf = Math.Max(shelf, h);
            }
            return rects;
        }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() : this(256, 256, 0) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        [field: SerializeField] public int depth { get; set; }
        [field: SerializeField] public RenderTextureFormat format { get; set; }

        /// <summary>There is nothing to allocate here.</summary>
        public bool Create() { return true; }
        public void DiscardContents() { }
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        // A blank placeholder: the whole of a blank texture, pivot in the middle, 100 pixels a unit.
        Sprite() : this(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(50f, 50f), 100f) { }
        Sprite(Texture2D texture, Rect rect, Vector2 pivotPixels, float pixelsPerUnit)
        {
            this.texture = texture; this.rect = rect; pivot = pivotPixels; this.pixelsPerUnit = pixelsPerUnit;
        }

        // pivot is given relative to the rect (0..1), as in Unity; the sprite keeps it in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite(texture, rect, new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit) { name = texture.name };
        }

        [field: SerializeField] public Texture2D texture { get; private set; }
        [field: SerializeField] public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        [field: SerializeField] public Vector2 pivot { get; private set; }
        [field: SerializeField] public float pixelsPerUnit { get; private set; }

        // Local box of the sprite in world units, the pivot at the origin.
        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 center = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
    }

    public sealed class Light : Behaviour
    {
        [field: SerializeField] public float intensity { get; set; } = 1f;
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public float range { get; set; } = 10f;
        [field: SerializeField] public int cullingMask { get; set; } = -1;
        [field: SerializeField] public LightShadows shadows { get; set; }
    }

    public static class Graphics
    {
        // Nothing is drawn here: a blit copies no pixels.
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }

    // Nothing is drawn: each call is kept in Drawn (stand-in only) in the colour set at the time, for the host that
    // plays the editor's scene view; it clears Drawn before it sends OnDrawGizmos.
    public static class Gizmos
    {
        public static readonly List<(string shape, Vector3 a, Vector3 b, float radius, Color color)> Drawn = new List<(string, Vector3, Vector3, float, Color)>();
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { Drawn.Add(("line", from, to, 0f, color)); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Drawn.Add(("wirecube", center, size, 0f, color)); }
        public static void DrawWireSphere(Vector3 center, float radius) { Drawn.Add(("wiresphere", center, Vector3.zero, radius, color)); }
        public static void DrawSphere(Vector3 center, float radius) { Drawn.Add(("sphere", center, Vector3.zero, radius, color)); }
    }

    public static class QualitySettings
    {
        static int aa;
        static int level;

        // 0, 2, 4 or 8 samples; other values go down to the next of these.
        public static int antiAliasing
        {
            get { return aa; }
            set { aa = value >= 8 ? 8 : value >= 4 ? 4 : value >= 2 ? 2 : 0; }
        }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = Math.Max(0, index); }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
    }
}

namespace UnityEngine.Rendering
{
    public enum StencilOp { Keep = 0, Zero = 1, Replace = 2, IncrementSaturate = 3, DecrementSaturate = 4, Invert = 5, IncrementWrap = 6, DecrementWrap = 7 }
}

namespace UnityStandardAssets.ImageEffects
{
    // Stand-in for the standard assets' grayscale camera effect: it only holds its enabled state.
    public class Grayscale : UnityEngine.MonoBehaviour { }
}
