// A stand-in for the Unity engine: what draws or simulates elsewhere keeps what it is given, so that it
// can be read back. Written from the calls that the project makes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private int[] m_triangles = Array.Empty<int>();

        public IndexFormat indexFormat { get; set; }
        public Vector3[] vertices { get; set; }
        public Vector3[] normals { get; set; }
        public Color[] colors { get; set; }
        public Bounds bounds { get; set; }
        public int subMeshCount { get; set; }

        /// <summary>
        /// Takes length indices from start; they must form whole triangles of this mesh's vertices.
        /// </summary>
        public void SetTriangles(int[] triangles, int trianglesStart, int trianglesLength, int submesh, bool calculateBounds = true)
        {
            // In this stub, every submesh shares one index array and calculateBounds is ignored,
            // unlike Unity, which keeps triangles per submesh and recomputes the bounds when
            // asked.
            var segment = new ArraySegment<int>(triangles, trianglesStart, trianglesLength).ToArray();
            if (trianglesLength % 3 != 0 || Array.Exists(segment, i => i < 0 || i >= vertices.Length))
            {
                throw new ArgumentException("Triangles must be whole and index this mesh's vertices.");
            }
            m_triangles = segment;
        }

        public int[] GetTriangles(int submesh) => m_triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public abstract class Renderer : Component
    {
        private readonly MaterialPropertyBlock m_propertyBlock = new();

        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(m_propertyBlock);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => m_propertyBlock.CopyTo(dest);
    }

    public class MeshRenderer : Renderer { }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> m_values = new();

        public void SetVector(int nameID, Vector4 value) => m_values[nameID] = value;
        public void SetBuffer(int nameID, ComputeBuffer value) => m_values[nameID] = value;
        public Vector4 GetVector(int nameID) => m_values.TryGetValue(nameID, out var v) ? (Vector4)v : default;
        public ComputeBuffer GetBuffer(int nameID) => m_values.TryGetValue(nameID, out var v) ? (ComputeBuffer)v : null;

        internal void CopyTo(MaterialPropertyBlock dest)
        {
            dest.m_values.Clear();
            foreach (var pair in m_values) dest.m_values[pair.Key] = pair.Value;
        }
    }

    public sealed class ComputeBuffer
    {
        private Array m_data;

        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
            this.stride = stride;
        }

        public int count { get; }
        public int stride { get; }

        /// <summary>
        /// The elements must be stride bytes each, as on the graphics device.
        /// </summary>
        public void SetData(Array data, int managedBufferStartIndex, int computeBufferStartIndex, int count)
        {
            var elementType = data.GetType().GetElementType();
            if (Marshal.SizeOf(elementType) != stride) throw new ArgumentException("The element size differs from the buffer's stride.");
            m_data ??= Array.CreateInstance(elementType, this.count);
            Array.Copy(data, managedBufferStartIndex, m_data, computeBufferStartIndex, count);
        }

        public void GetData(Array data) => Array.Copy(m_data, data, data.Length);

        public void Release() => m_data = null;
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> s_ids = new();
        private static readonly Dictionary<int, float> s_globalFloats = new();

        public static int PropertyToID(string name)
        {
            if (!s_ids.TryGetValue(name, out var id)) s_ids[name] = id = s_ids.Count + 1;
            return id;
        }

        public static void SetGlobalFloat(int nameID, float value) => s_globalFloats[nameID] = value;
        public static float GetGlobalFloat(int nameID) => s_globalFloats.GetValueOrDefault(nameID);
    }

    /// <summary>
    /// Any enabled camera counts as main in this stub, unlike Unity, where Camera.main only finds a
    /// camera tagged MainCamera.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// The first active camera in the scene.
        /// </summary>
        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// These draw nothing in this stub, unlike Unity, which draws them in the scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
    }

    public class Collision { }

    public class Texture : Object { }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    /// <summary>
    /// A heightmap of heightmapResolution squared samples spread over size; heights are fractions
    /// of size.y.
    /// </summary>
    public class TerrainData : Object
    {
        private float[,] m_heights = new float[1, 1];

        /// <summary>
        /// Any resolution is accepted here, unlike Unity, which keeps the heightmap resolution at a
        /// power of two plus one.
        /// </summary>
        public int heightmapResolution
        {
            get => m_heights.GetLength(0);
            set => m_heights = new float[value, value];
        }

        public Vector3 size { get; set; } = Vector3.one;

        public Bounds bounds
        {
            get
            {
                var b = new Bounds();
                b.SetMinMax(Vector3.zero, size);
                return b;
            }
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (var y = 0; y < heights.GetLength(0); ++y)
                for (var x = 0; x < heights.GetLength(1); ++x)
                    m_heights[yBase + y, xBase + x] = heights[y, x];
        }

        public float GetHeight(int x, int y)
        {
            var last = heightmapResolution - 1;
            return m_heights[Mathf.Clamp(y, 0, last), Mathf.Clamp(x, 0, last)] * size.y;
        }

        /// <summary>
        /// The height at x and y, fractions from 0 to 1 of the heightmap, bilinear between the four
        /// samples around them.
        /// </summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (heightmapResolution - 1), fy = Mathf.Clamp01(y) * (heightmapResolution - 1);
            int x0 = (int)fx, y0 = (int)fy;
            return Mathf.Lerp(
                Mathf.Lerp(GetHeight(x0, y0), GetHeight(x0 + 1, y0), fx - x0),
                Mathf.Lerp(GetHeight(x0, y0 + 1), GetHeight(x0 + 1, y0 + 1), fx - x0),
                fy - y0);
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// Copies only the alignment, unlike Unity, whose copy constructor takes every setting of
        /// the other style.
        /// </summary>
        public GUIStyle(GUIStyle other) => alignment = other.alignment;

        public TextAnchor alignment { get; set; }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new();
    }

    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) => this.text = text;

        public string text { get; set; }
    }

    public sealed class GUILayoutOption { }

    /// <summary>
    /// Keeps the GUI state, balances each Begin with its End, and keeps the text of the last label.
    /// </summary>
    public static class GUI
    {
        private static readonly Stack<string> s_scopes = new();

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static GUISkin skin { get; set; } = new();
        public static string tooltip { get; set; } = "";
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>
        /// Not an engine member: the text of the last label drawn.
        /// </summary>
        public static string lastLabel { get; private set; }

        /// <summary>
        /// Not an engine member: how many clips and layout groups are open.
        /// </summary>
        public static int scopeDepth => s_scopes.Count;

        /// <summary>
        /// Draws nothing in this stub and only keeps the text, unlike Unity, which draws the label.
        /// </summary>
        public static void Label(Rect position, string text) => lastLabel = text;
        public static void Label(Rect position, GUIContent content, GUIStyle style) => lastLabel = content.text;

        public static void BeginClip(Rect position, Vector2 scrollOffset, Vector2 renderOffset, bool resetOffset) => s_scopes.Push("clip");
        public static void EndClip() => End("clip");

        internal static void Begin(string scope) => s_scopes.Push(scope);

        internal static void End(string scope)
        {
            if (s_scopes.Count == 0 || s_scopes.Pop() != scope) throw new InvalidOperationException($"End of {scope} without its Begin.");
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) => GUI.Begin("area");
        public static void EndArea() => GUI.End("area");
        public static void BeginVertical(params GUILayoutOption[] options) => GUI.Begin("vertical");
        public static void EndVertical() => GUI.End("vertical");
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped here, unlike Unity, which keeps it in the attribute's oldName.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
