// Stand-in for the Unity engine's rendering, sound and effects: they keep the values set on them and
// draw or play nothing. Cameras project points and rays. Own code, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name, isSupported = true }; }
        public bool isSupported = true;
        public int maximumLOD = 600;
        public static int globalMaximumLOD = 600;
    }

    public class Texture : Object
    {
        public int width = 1, height = 1;
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public Texture2D() { }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = Vector2.one;
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
        public Material() { }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public float GetFloat(string property) { object v; return properties.TryGetValue(property, out v) ? (float)v : 0f; }
        public void SetColor(string property, Color value) { properties[property] = value; }
        public Color GetColor(string property) { object v; return properties.TryGetValue(property, out v) ? (Color)v : Color.white; }
        public void SetVector(string property, Vector4 value) { properties[property] = value; }
        public void SetTexture(string property, Texture value) { properties[property] = value; }
        public void SetTextureOffset(string property, Vector2 value) { properties[property] = value; }
        public bool HasProperty(string property) { return true; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Color32[] colors32 = new Color32[0];
        public Vector4[] tangents = new Vector4[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void RecalculateNormals() { }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = { new Material() };
        public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; } }
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        public bool castShadows, receiveShadows;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        internal Vector3[] positions = new Vector3[0];
        internal float startWidth, endWidth;
        internal Color startColor = Color.white, endColor = Color.white;
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f, startWidth = 1f, endWidth;
        public bool autodestruct;
    }

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public class Projector : Behaviour
    {
        public Material material;
        public float orthoGraphicSize = 1f;
        public float fieldOfView = 60f;
        public bool orthographic;
        public float nearClipPlane = 0.1f, farClipPlane = 100f;
        public int ignoreLayers;
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool loop = true;
        public float duration = 1f;
        public float emissionRate = 10f;
        public bool enableEmission = true;
        public Color startColor = Color.white;
        public float startSize = 1f, startSpeed = 1f, startLifetime = 1f;
        internal bool playing;
        internal float time;
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        public int particleCount { get { return playing && enableEmission ? Mathf.CeilToInt(emissionRate * Mathf.Min(time, startLifetime)) : 0; } }
        public void Play() { playing = true; time = 0f; }
        public void Play(bool withChildren) { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.Play(); }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.Stop(); }
        public void Clear() { time = 0f; }
        public void Emit(int count) { }
        internal void Advance(float dt)
        {
            if (!playing) return;
            time += dt;
            if (!loop && time >= duration) playing = false;
        }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public float depth;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public static Camera[] allCameras { get { return (Camera[])FindObjectsOfType(typeof(Camera)); } }

        public float aspect { get { return pixelWidth / pixelHeight; } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        public float pixelWidth { get { return rect.width * Screen.width; } }
        public float pixelHeight { get { return rect.height * Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = transform.InverseTransformPoint(world);
            if (orthographic)
                return new Vector3(local.x / (orthographicSize * 2f * aspect) + 0.5f, local.y / (orthographicSize * 2f) + 0.5f, local.z);
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(local.x / (z * halfHeight * aspect) * 0.5f + 0.5f, local.y / (z * halfHeight) * 0.5f + 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            float x = (viewport.x - 0.5f) * 2f, y = (viewport.y - 0.5f) * 2f;
            if (orthographic)
                return transform.TransformPoint(new Vector3(x * orthographicSize * aspect, y * orthographicSize, viewport.z));
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return transform.TransformPoint(new Vector3(x * halfHeight * aspect * viewport.z, y * halfHeight * viewport.z, viewport.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }
        public Vector3 ScreenToWorldPoint(Vector3 screen) { return ViewportToWorldPoint(ScreenToViewportPoint(screen)); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(pixelRect.x + v.x * pixelWidth, pixelRect.y + v.y * pixelHeight, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3((s.x - pixelRect.x) / pixelWidth, (s.y - pixelRect.y) / pixelHeight, s.z); }
        public Ray ViewportPointToRay(Vector3 viewport)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 screen) { return ViewportPointToRay(ScreenToViewportPoint(screen)); }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public float time;
        internal bool playing;
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = clip != null; time = 0f; }
        public void Play(ulong delay) { Play(); }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}
