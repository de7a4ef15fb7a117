// Stand-in for Final IK's IKSolver (Final IK is not available here): a solver's chain of bones and its target, kept as values.
using System;

namespace RootMotion.FinalIK
{
    [Serializable]
    public abstract class IKSolver
    {
        /// <summary>One joint of the chain and how strongly the solver may turn it.</summary>
        [Serializable]
        public class Bone
        {
            public UnityEngine.Transform transform;
            public float weight = 1f;

            public Bone() { }

            public Bone(UnityEngine.Transform transform)
            {
                this.transform = transform;
            }
        }

        /// <summary>The transform the chain reaches for; null leaves the chain as animated.</summary>
        public UnityEngine.Transform target;
    }
}
