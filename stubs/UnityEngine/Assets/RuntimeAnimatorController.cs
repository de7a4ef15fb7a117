// Stand-in for UnityEngine.RuntimeAnimatorController (the Unity engine is not available here).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }

        /// <summary>The clips the controller plays: none in a controller made here.</summary>
        public virtual AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }
}
