// Stand-in for Unity's rendering types (Mesh, MeshFilter, renderers, Material, Shader, textures,
// Sprite, Light, Camera, ReflectionProbe and UnityEngine.Rendering): Unity's renderer is not
// rebuilt. Meshes, materials and textures hold their data; Camera computes rays from screen points;
// Render only fills its target with the background colour. Texture2D.LoadImage reads the size of a
// PNG or JPEG file and leaves the pixels blank.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        public Vector3[] vertices { get => _vertices.ToArray(); set { _vertices = value.ToArray(); RecalculateBounds(); } }
        public int[] triangles { get => _triangles.ToArray(); set { _triangles = value.ToArray(); RecalculateBounds(); } }
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; }
        public int vertexCount => _vertices.Length;
        /// <summary>
        /// subMeshCount is fixed at 1 here, and every submesh or channel argument below is ignored,
        /// so all calls share one triangle list and one uv set. Unity keeps these per submesh and
        /// per channel.
        /// </summary>
        public int subMeshCount => 1;

        public int[] GetIndices(int submesh) => triangles;
        public void GetVertices(List<Vector3> list) { list.Clear(); list.AddRange(_vertices); }
        public void GetTriangles(List<int> list, int submesh) { list.Clear(); list.AddRange(_triangles); }
        public void SetVertices(List<Vector3> list) => vertices = list.ToArray();
        public void SetTriangles(List<int> list, int submesh) => triangles = list.ToArray();
        public void SetTriangles(int[] list, int submesh) => triangles = list;
        public void SetNormals(List<Vector3> list) => normals = list.ToArray();
        public void SetUVs(int channel, List<Vector2> list) => uv = list.ToArray();
        public void Clear() { _vertices = new Vector3[0]; _triangles = new int[0]; normals = new Vector3[0]; uv = new Vector2[0]; tangents = new Vector4[0]; bounds = default; }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                var a = _vertices[_triangles[i]]; var b = _vertices[_triangles[i + 1]]; var c = _vertices[_triangles[i + 2]];
                var f = Vector3.Cross(b - a, c - a);
                n[_triangles[i]] += f; n[_triangles[i + 1]] += f; n[_triangles[i + 2]] += f;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }

        public void RecalculateTangents()
        {
            var t = new Vector4[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length && uv.Length == _vertices.Length; i += 3)
            {
                int i0 = _triangles[i], i1 = _triangles[i + 1], i2 = _triangles[i + 2];
                var e1 = _vertices[i1] - _vertices[i0]; var e2 = _vertices[i2] - _vertices[i0];
                var d1 = uv[i1] - uv[i0]; var d2 = uv[i2] - uv[i0];
                var r = d1.x * d2.y - d2.x * d1.y;
                if (Math.Abs(r) < 1E-12f) continue;
                Vector3 dir = (e1 * d2.y - e2 * d1.y) / r;
                foreach (var k in new[] { i0, i1, i2 }) t[k] = (Vector3)t[k] + dir;
            }
            // Every tangent gets w = 1 here, while Unity sets w to 1 or -1 by the handedness of
            // the uv mapping.
            tangents = t.Select(v => { var n = ((Vector3)v).normalized; return new Vector4(n.x, n.y, n.z, 1); }).ToArray();
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// The getter here returns the shared mesh itself, making one when none is set. Unity's
        /// getter gives this filter its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// The getter here returns the shared material itself. Unity gives the renderer its own
        /// instance on first access, so that changes do not reach other renderers.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        /// <summary>
        /// Only one material is kept: the getter gives a one-element array and the setter keeps the
        /// first entry.
        /// </summary>
        public Material[] sharedMaterials { get => new[] { sharedMaterial }; set => sharedMaterial = value.FirstOrDefault(); }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public virtual Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : Collider.WorldBounds(transform, mesh.bounds);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public override Bounds bounds => sprite == null ? base.bounds : Collider.WorldBounds(transform, sprite.bounds);
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[2];
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public void SetPositions(Vector3[] positions) => _positions = positions.ToArray();
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>Copies the shader and every property, as Unity's copy constructor does.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source._props) _props[p.Key] = p.Value;
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        /// <summary>Presets declare their properties up front; a property set later counts as present too.</summary>
        public bool HasProperty(string n) => _props.ContainsKey(n);
        public void SetColor(string n, Color c) => _props[n] = c;
        public Color GetColor(string n) => _props.TryGetValue(n, out var v) && v is Color c ? c : new Color(0, 0, 0, 0);
        public void SetFloat(string n, float f) => _props[n] = f;
        public float GetFloat(string n) => _props.TryGetValue(n, out var v) && v is float f ? f : 0;
        public void SetTexture(string n, Texture t) => _props[n] = t;
        public Texture GetTexture(string n) => _props.TryGetValue(n, out var v) ? v as Texture : null;
        public void SetTextureOffset(string n, Vector2 o) => _props[n + "_ST.offset"] = o;
        public void SetTextureScale(string n, Vector2 s) => _props[n + "_ST.scale"] = s;
        public Vector2 GetTextureOffset(string n) => _props.TryGetValue(n + "_ST.offset", out var v) ? (Vector2)v : Vector2.zero;
        public Vector2 GetTextureScale(string n) => _props.TryGetValue(n + "_ST.scale", out var v) ? (Vector2)v : Vector2.one;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum CubemapFace { Unknown = -1, PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; _pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => _pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) => _pixels[y * width + x] = c;
        public Color[] GetPixels() => _pixels.ToArray();
        public void SetPixels(Color[] colors) => _pixels = colors.ToArray();
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Copies from RenderTexture.active, which holds only its clear colour here.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // The source rectangle and destination offsets are ignored: every pixel takes the
            // active target's fill colour, or black when there is no active target.
            var fill = RenderTexture.active?.Fill ?? Color.black;
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = fill;
        }

        /// <summary>Reads the size from a PNG or JPEG header; pixels stay blank (not decoded).</summary>
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length;)
                {
                    if (data[i] != 0xFF) return false;
                    var marker = data[i + 1];
                    var len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = data[i + 5] << 8 | data[i + 6];
                        w = data[i + 7] << 8 | data[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            if (w <= 0 || h <= 0) return false;
            width = w; height = h;
            // Every pixel is set to grey here; Unity decodes the image into them.
            _pixels = Enumerable.Repeat(Color.gray, w * h).ToArray();
            return true;
        }
    }

    public class Cubemap : Texture
    {
        private readonly Dictionary<CubemapFace, Color[]> _faces = new Dictionary<CubemapFace, Color[]>();
        public Cubemap(int width, TextureFormat format, bool mipChain) { this.width = width; height = width; }
        public void SetPixels(Color[] colors, CubemapFace face) => _faces[face] = colors.ToArray();
        public Color[] GetPixels(CubemapFace face) => _faces.TryGetValue(face, out var c) ? c : null;
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        internal Color Fill = Color.black;
        public static RenderTexture active { get; set; }
        public int antiAliasing { get; set; } = 1;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        /// <summary>
        /// The pivot passed to Create is ignored, so the bounds stay centred on the origin; in
        /// Unity the pivot shifts them.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
    }

    public enum LightType { Spot, Directional, Point, Area, Rectangle = 3, Disc }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public float spotAngle { get; set; } = 30;
        public float shadowNearPlane { get; set; } = 0.2f;
        public LightShadows shadows { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera, as in Unity.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; set; } = 60;
        public float aspect => (float)pixelWidth / pixelHeight;
        /// <summary>
        /// These sizes are settable and start at fixed values here; in Unity they are read-only and
        /// follow the screen or target texture.
        /// </summary>
        public int pixelWidth { get; set; } = 1920;
        public int pixelHeight { get; set; } = 1080;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }

        public Ray ScreenPointToRay(Vector3 p)
        {
            var nx = (p.x - pixelWidth / 2f) / (pixelHeight / 2f);
            var ny = (p.y - pixelHeight / 2f) / (pixelHeight / 2f);
            if (orthographic)
                return new Ray(transform.position + transform.right * (nx * orthographicSize) + transform.up * (ny * orthographicSize), transform.forward);
            var t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            // The ray starts at the camera position here, where Unity starts it on the near clip
            // plane.
            return new Ray(transform.position, transform.forward + transform.right * (nx * t) + transform.up * (ny * t));
        }

        /// <summary>No renderer stands behind this: the target is only cleared to the background colour.</summary>
        public void Render() { if (targetTexture != null) targetTexture.Fill = backgroundColor; }
    }

    public class ReflectionProbe : Behaviour
    {
        public Rendering.ReflectionProbeMode mode { get; set; }
        public Rendering.ReflectionProbeRefreshMode refreshMode { get; set; }
        public Rendering.ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; }
        public Vector3 size { get; set; } = Vector3.one * 10;
        public int resolution { get; set; } = 128;
        public bool hdr { get; set; } = true;
        public float farClipPlane { get; set; } = 1000;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public Texture customBakedTexture { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : Object { }
    public static class GraphicsSettings
    {
        /// <summary>Null means the built-in pipeline; the host may set an HDRP or URP asset.</summary>
        public static RenderPipelineAsset renderPipelineAsset { get; set; }
    }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum ReflectionProbeMode { Baked, Realtime, Custom }
    public enum ReflectionProbeRefreshMode { OnAwake, EveryFrame, ViaScripting }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce, IndividualFaces, NoTimeSlicing }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset { }
}
