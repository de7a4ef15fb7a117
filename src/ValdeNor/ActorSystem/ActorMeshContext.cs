/*
 * Holds mesh setup data as a ScriptableObject asset, split into plain mesh entries, skinned mesh
 * entries and bone context entries. Each entry stores shared meshes and materials as asset
 * references. Skinned entries name their root bone and bones with strings, so the asset holds no
 * references to Transforms in a scene.
 */
using System;
using UnityEngine;

namespace ValdeNor.ActorSystem
{
    public class ActorMeshContext : ScriptableObject
    {
        public ActorBoneContext[] boneContext;
        public SkinnedMeshContext[] skinnedMeshContext;
        public MeshContext[] meshContexts;

        [Serializable]
        public struct MeshContext
        {
            /// <summary>
            /// Entry name as a plain string, used as an identifier for this mesh.
            /// </summary>
            public string name;

            public Mesh sharedMesh;

            public Material[] sharedMaterials;
        }

        [Serializable]
        public struct SkinnedMeshContext
        {
            public string name;
            /// <summary>
            /// Bones are named rather than referenced, so a skeleton must provide a Transform for
            /// each name when the mesh is rebuilt.
            /// </summary>
            public string rootBoneName;
            public string[] boneNames;
            public Bounds localBounds;
            public SkinQuality quality;
            public Mesh sharedMesh;
            public bool skinnedMotionVectors;
            public bool updateWhenOffscreen;
            public Material[] sharedMaterials;
        }
    }
}
