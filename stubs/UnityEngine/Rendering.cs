// Stand-in for the Unity engine's rendering, sound and effects: they keep the values set on them and
// draw or play nothing. Cameras project points and rays. Own code, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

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
        /// <summary>
        /// Reports success for any non-empty data without decoding it or changing width and height;
        /// Unity decodes the image and resizes the texture to fit it.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        /// <summary>
        /// Returns an empty array; Unity returns the texture encoded as PNG bytes.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material() { }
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
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = { new Material() };
        public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; } }
        /// <summary>
        /// Gives back the shared material itself; Unity's material getter gives the renderer its
        /// own copy on first access.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[2];
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f, startWidth = 1f, endWidth;
    }

    public class Light : Behaviour
    {
    }

    public class Projector : Behaviour
    {
        public float orthoGraphicSize = 1f;
    }

    public class ParticleSystem : Component
    {
        public bool loop = true;
        public float duration = 1f;
        public float emissionRate = 10f;
        internal bool playing;
        internal float time;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; time = 0f; }
        /// <summary>
        /// Ignores withChildren and always plays the children too; Unity plays only this system
        /// when it is false.
        /// </summary>
        public void Play(bool withChildren) { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.Play(); }
        public void Stop() { playing = false; }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.Stop(); }
        /// <summary>
        /// Emits nothing, because this stub keeps no particles.
        /// </summary>
        public void Emit(int count) { }
        internal void Advance(float dt)
        {
            if (!playing) return;
            time += dt;
            if (!loop && time >= duration) playing = false;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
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

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        internal bool playing;
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }
        /// <summary>
        /// Plays nothing; Unity creates a temporary audio source at the position, plays the clip
        /// through it and then destroys it.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
