/*
 * Spring bone setup data: a SpringConnection subclass tagged with an actor part id, and an asset
 * that holds the bone, collider, spring bone and connection contexts.
 */
using Framework.SpringBones;
using UnityEngine;

namespace ValdeNor.ActorSystem.SpringModule
{
    public class ActorSpringConnection : SpringConnection
    {
        public ActorPartID partId;
    }

    public class ActorSpringContext : ScriptableObject
    {
        public ActorBoneContext[] boneContext = default;

        public SpringColliderContext[] colliders = default;
        public SpringBoneContext[] bones = default;
        public SpringConnectionContext[] connections = default;           // 波及先ボーン
    }
}
