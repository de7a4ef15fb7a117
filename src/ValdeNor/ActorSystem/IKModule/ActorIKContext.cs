/*
 * Shared IK configuration loaded from Resources: the bones to add and the CCD IK parts to build.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.IKModule
{
    public class ActorIKContext : ScriptableObject
    {
        public ActorBoneContext[] bones;

        public CCDIKContext[] parts;

        public static ActorIKContext Load() => Resources.Load<ActorIKContext>("Actor/Settings/ActorIKContext");
    }
}
