/*
 * Asset that names the scale-root bone, its child and extra bone contexts for the actor skeleton.
 * It is loaded from Resources at a fixed path.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.InteractModule
{
    public class ActorInteractContext : ScriptableObject
    {
        public string scaleRootBoneName;
        public string scaleRootChildName;
        public ActorBoneContext[] bones = new ActorBoneContext[] { };
        public static ActorInteractContext Load()
        {
            return Resources.Load<ActorInteractContext>("Actor/Settings/ActorInteractContext");
        }
    }
}
