// Stand-in for Unity's rendering, animation and effect types. Nothing is drawn: each keeps the values
// the game sets, so the game's own code runs; a renderer only learns whether the main camera sees it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        /// <summary>
        /// This stub always returns a new Shader with the given name, even for names no shader has.
        /// Unity returns null when the shader is not found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
    }
    public class Texture : Object
    {
        public int anisoLevel { get; set; }
        public FilterMode filterMode { get; set; }
        public int width { get; set; } = 4;
        public int height { get; set; } = 4;
    }
    public sealed class Texture2D : Texture { public Texture2D() { } public Texture2D(int w, int h) { width = w; height = h; } }
    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored in this stub. Unity uses it to set the depth buffer bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public void DiscardContents() { }
    }
    public sealed class Sprite : Object { }
    public class Material : Object
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;
        public void SetFloat(int nameID, float value) => props[nameID] = value;
        public void SetTexture(int nameID, Texture value) => props[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => props[nameID] = value;
        public void SetColor(int nameID, Color value) => props[nameID] = value;
    }
    public sealed class Font : Object
    {
        public Font() { material = new Material(Shader.Find("Font")) { mainTexture = new Texture2D() }; }
        public Material material { get; set; }
    }
    public sealed class Mesh : Object { }
    public sealed class AnimationClip : Object { public float length { get; set; } }

    public sealed class MeshFilter : Component { public Mesh sharedMesh { get; set; } }
    public class Renderer : Component
    {
        Material mat;
        public bool enabled { get; set; } = true;
        public bool isVisible { get; internal set; }
        public Material material { get => mat ?? (mat = new Material(Shader.Find("Standard"))); set => mat = value; }
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public void SetVertexCount(int count) => Array.Resize(ref points, count);
        public void SetPosition(int index, Vector3 position) { if (index >= 0 && index < points.Length) points[index] = position; }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        // A point is in view when it lies in the camera's frustum, with a unit's margin for its size.
        internal bool Sees(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            if (p.z < nearClipPlane || p.z > farClipPlane) return false;
            float half = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z + 1f;
            return Mathf.Abs(p.y) <= half && Mathf.Abs(p.x) <= half * Screen.width / Screen.height;
        }
        public static Camera main =>
            EngineHost.SceneObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }
    public sealed class Light : Behaviour { }
    public sealed class LightmapData { }
    public static class RenderSettings { public static Color ambientLight { get; set; } = Color.gray; }
    public sealed class Canvas : Behaviour { }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
    public sealed class GUILayoutOption { }
    public static class GUILayout { public static void Label(string text, params GUILayoutOption[] options) { } }

    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
    }
    /// <summary>Blank clips have no length, so a played animation ends at once.</summary>
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public bool isPlaying => false;
        public string LastPlayed { get; private set; }
        public AnimationState this[string name]
        {
            // An unknown name creates and stores a new state in this stub, and that state then
            // shows up in enumeration. Unity returns null for a name with no clip.
            get { if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name }; return s; }
        }
        /// <summary>
        /// This stub always reports success. Unity returns false when there is no clip by that
        /// name.
        /// </summary>
        public bool Play(string animation) { LastPlayed = animation; return true; }
        public void CrossFade(string animation, float fadeLength) => LastPlayed = animation;
        public bool IsPlaying(string name) => false;
        public System.Collections.IEnumerator GetEnumerator() => states.Values.GetEnumerator();
    }
    public sealed class Animator : Behaviour
    {
        public string LastState { get; private set; }
        public void Play(string stateName, int layer, float normalizedTime) => LastState = stateName;
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public float emissionRate { get; set; } = 10;
        public bool enableEmission { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1;
        public int PlayCount { get; private set; }
        public void Play() { playing = true; PlayCount++; }
        public void Stop() => playing = false;
        /// <summary>
        /// withChildren is ignored in this stub and only this system stops. Unity also stops child
        /// systems when it is true.
        /// </summary>
        public void Stop(bool withChildren) => Stop();
    }
}
