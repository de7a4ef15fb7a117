// Stand-in for UnityEngine.MeshFilter (the Unity engine is not available here).
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>The filter's mesh; a new empty one when none is set.</summary>
        public Mesh mesh
        {
            get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
            set { sharedMesh = value; }
        }
    }
}
