// Plain stand-in for the Unity engine (rendering): cameras with plain projections, renderers,
// materials and the other drawing classes keep their values and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Live())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int cullingMask { get; set; } = -1;

        float PixelWidth => rect.width * Screen.width;
        float PixelHeight => rect.height * Screen.height;
        float HalfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Screen x/y in pixels, z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeight(v.z), hw = hh * PixelWidth / PixelHeight;
            float nx = hw == 0f ? 0f : v.x / hw, ny = hh == 0f ? 0f : v.y / hh;
            return new Vector3(rect.x * Screen.width + (nx + 1f) * 0.5f * PixelWidth, rect.y * Screen.height + (ny + 1f) * 0.5f * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = (position.x - rect.x * Screen.width) / PixelWidth * 2f - 1f;
            float ny = (position.y - rect.y * Screen.height) / PixelHeight * 2f - 1f;
            float hh = HalfHeight(position.z);
            return transform.position + transform.rotation * new Vector3(nx * hh * PixelWidth / PixelHeight, ny * hh, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }
    }

    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => m_materials.Length > 0 ? m_materials[0] : null;
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }
        // A renderer without a material gets a blank one when the game asks for it.
        public Material material
        {
            // Unity clones the shared material the first time this is read, so the renderer gets
            // its own copy; this stub hands back the shared material itself and makes a blank one
            // only when there is none.
            get { if (sharedMaterial == null) sharedMaterial = new Material(); return sharedMaterial; }
            set => sharedMaterial = value;
        }
        public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set => m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        public Material[] materials
        {
            // The array is copied but its materials are not, unlike Unity, which returns a copy of
            // each material for this renderer.
            get { if (m_materials.Length == 0) sharedMaterial = new Material(); return (Material[])m_materials.Clone(); }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        List<Vector3> m_positions = new List<Vector3>();
        float m_startWidth = 1f, m_endWidth = 1f;
        public void SetVertexCount(int count)
        {
            if (m_positions == null) m_positions = new List<Vector3>();
            while (m_positions.Count < count) m_positions.Add(Vector3.zero);
            if (m_positions.Count > count) m_positions.RemoveRange(count, m_positions.Count - count);
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= (m_positions?.Count ?? 0)) SetVertexCount(index + 1);
            m_positions[index] = position;
        }
        public void SetWidth(float start, float end) { m_startWidth = start; m_endWidth = end; }
    }

    public class Material : Object
    {
        Dictionary<string, object> m_values = new Dictionary<string, object>();
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetColor(string name, Color color) { m_values[name] = color; if (name == "_Color") this.color = color; }
        public void SetTextureScale(string name, Vector2 scale) => m_values[name + "_Scale"] = scale;
    }

    public class Shader : Object
    {
        internal Shader() { }
        /// <summary>
        /// Always gives a new shader, even for a name that matches no shader, where Unity returns
        /// null.
        /// </summary>
        public static Shader Find(string name) => new Shader { m_name = name };
    }

    public class Mesh : Object
    {
        internal Mesh() { }
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        /// <summary>
        /// Here mesh and sharedMesh are one object, while Unity's mesh gives a copy of the shared
        /// mesh.
        /// </summary>
        public Mesh mesh { get => m_mesh ?? (m_mesh = new Mesh()); set => m_mesh = value; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public Color startColor { get; set; } = Color.white;
        public void Play() { isPlaying = true; }
        /// <summary>
        /// Stops only this system; in Unity, Stop() without an argument also stops the children.
        /// </summary>
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.isPlaying = false;
        }
        public void Clear(bool withChildren) { }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class GUIContent
    {
        public string text { get; set; }
        public GUIContent(string text) { this.text = text; }
    }

    // Copy puts the content's text on the stand-in clipboard.
    public class TextEditor
    {
        internal static string s_clipboard = "";
        public GUIContent content { get; set; } = new GUIContent("");
        public void OnFocus() { }
        public void Copy() { s_clipboard = content?.text ?? ""; }
    }
}
