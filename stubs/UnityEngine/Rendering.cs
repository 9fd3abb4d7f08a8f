// Stands in for Unity's rendering side: nothing is drawn, but materials, meshes, renderers, sprites,
// particles, the orthographic Camera (screen <-> world) and Screen keep what the scripts set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new Shader with that name, whereas Unity gives null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        Color mColor = Color.white;
        public Shader shader { get; private set; }
        public Color color { get { return mColor; } set { mColor = value; } }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { mColor = source.mColor; shader = source.shader; name = source.name; }
        internal Material(string name) { this.name = name; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public void SetVertices(List<Vector3> list) { vertices = list.ToArray(); }
        /// <summary>
        /// The submesh index is ignored and each call replaces the single triangle list, whereas
        /// Unity keeps one list per submesh.
        /// </summary>
        public void SetTriangles(List<int> list, int submesh) { triangles = list.ToArray(); }
    }

    public class MeshFilter : Component
    {
        Mesh mMesh;
        public Mesh mesh { get { return mMesh; } set { mMesh = value; } }
    }

    public class Renderer : Component
    {
        bool mEnabled = true;
        Material mMaterial;
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public Material material { get { return mMaterial ??= new Material("Default"); } set { mMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        Color mColor = Color.white;
        Sprite mSprite;
        public Color color { get { return mColor; } set { mColor = value; } }
        public Sprite sprite { get { return mSprite; } set { mSprite = value; } }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, Math.Max(0, value)); } }
        public void SetPositions(Vector3[] list) { Array.Copy(list, positions, Math.Min(list.Length, positions.Length)); }
    }

    public class ParticleSystem : Component
    {
        Color mStartColor = Color.white;
        public MainModule main { get { return new MainModule(this); } }
        /// <summary>
        /// Play and Simulate do nothing here, so no particles ever exist, unlike Unity.
        /// </summary>
        public void Play() { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get { return system.mStartColor; } set { system.mStartColor = value.color; } }
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    public class Animator : Behaviour { }

    public class TextMesh : Component
    {
        string mText = "";
        Color mColor = Color.white;
        public string text { get { return mText; } set { mText = value; } }
        public Color color { get { return mColor; } set { mColor = value; } }
    }

    // Orthographic: the view is 2 * orthographicSize high around the camera's position.
    public class Camera : Behaviour
    {
        Color mBackground = Color.black;
        float mSize = 9.6f;
        public Color backgroundColor { get { return mBackground; } set { mBackground = value; } }
        public float orthographicSize { get { return mSize; } set { mSize = value; } }

        /// <summary>The first active camera tagged MainCamera, else the first active camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] all = Engine.Walk().SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled).ToArray();
                // Falls back to any active camera when none is tagged MainCamera, whereas Unity
                // gives null.
                return all.FirstOrDefault(c => c.go.tag == "MainCamera") ?? all.FirstOrDefault();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = mSize, w = mSize * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * w, c.y + (p.y / Screen.height * 2 - 1) * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float h = mSize, w = mSize * Screen.width / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / w + 1) / 2 * Screen.width, ((p.y - c.y) / h + 1) / 2 * Screen.height, p.z - c.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height start at 1080 by 1920 and dpi is always 480, whereas Unity reports the
        /// actual display.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get { return 480; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }
    }
}
