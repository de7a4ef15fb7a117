// Stand-in for UnityEngine.AnimatorOverrideController (the Unity engine is not available here): a
// controller whose clips are replaced by the overrides set on it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps overrides in a dictionary keyed by the original clip; the name indexer,
    /// overridesCount, animationClips and GetOverrides all walk the wrapped controller's clips, so
    /// with no controller they see none, while the clip indexer still stores any clip.
    /// </summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController() { }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        /// <summary>The controller whose clips are overridden.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        private AnimationClip[] OriginalClips()
        {
            return runtimeAnimatorController == null ? new AnimationClip[0] : runtimeAnimatorController.animationClips;
        }

        public AnimationClip this[AnimationClip clip]
        {
            get { AnimationClip o; return clip != null && overrides.TryGetValue(clip, out o) ? o : null; }
            set { if (clip == null) return; if (value == null) overrides.Remove(clip); else overrides[clip] = value; }
        }

        public AnimationClip this[string name]
        {
            get { var clip = OriginalClips().FirstOrDefault(c => c != null && c.name == name); return clip == null ? null : this[clip]; }
            set { var clip = OriginalClips().FirstOrDefault(c => c != null && c.name == name); if (clip != null) this[clip] = value; }
        }

        public int overridesCount { get { return OriginalClips().Length; } }

        public override AnimationClip[] animationClips
        {
            get { return OriginalClips().Select(c => this[c] ?? c).ToArray(); }
        }

        /// <summary>Fills the list with each original clip and its override (null when not overridden).</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (var clip in OriginalClips()) overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, this[clip]));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides) this[pair.Key] = pair.Value;
        }
    }
}
