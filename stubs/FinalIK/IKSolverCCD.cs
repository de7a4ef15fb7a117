// Stand-in for Final IK's IKSolverCCD (Final IK is not available here): the chain set up from its bones; no pose is solved.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolverCCD : IKSolver
    {
        public Bone[] bones = new Bone[0];

        /// <summary>The transform the chain hangs from.</summary>
        public Transform root;

        /// <summary>Makes the chain of the given transforms, root to tip, each at full weight.</summary>
        public bool SetChain(Transform[] hierarchy, Transform root)
        {
            this.root = root;
            bones = Array.ConvertAll(hierarchy ?? new Transform[0], t => new Bone(t));
            return Array.TrueForAll(hierarchy ?? new Transform[0], t => t != null);
        }
    }
}
