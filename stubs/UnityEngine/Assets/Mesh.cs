// Stand-in for UnityEngine.Mesh (the Unity engine is not available here): the arrays kept as
// values; bounds and normals recomputed from the vertices.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private int[] m_Triangles = new int[0];
        private readonly string[] m_BlendShapeNames = new string[0];

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
        /// <summary>
        /// Setting triangles here leaves bounds as they were and checks no index against
        /// vertexCount, whereas Unity recalculates the bounds on this assignment and rejects
        /// indices past the vertices.
        /// </summary>
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get; set; }

        /// <summary>The blend shapes: none in a mesh made here.</summary>
        public int blendShapeCount { get { return m_BlendShapeNames.Length; } }
        public string GetBlendShapeName(int shapeIndex) { return m_BlendShapeNames[shapeIndex]; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_Triangles = new int[0];
        }

        /// <summary>The box around the vertices.</summary>
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex's normal: the normalized sum of the normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            var result = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= result.Length || b >= result.Length || c >= result.Length) continue;
                var n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                result[a] += n; result[b] += n; result[c] += n;
            }
            for (int i = 0; i < result.Length; i++) result[i] = result[i].normalized;
            m_Normals = result;
        }
    }
}
