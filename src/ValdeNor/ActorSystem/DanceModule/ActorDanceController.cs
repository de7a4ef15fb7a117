/*
 * Plays one clip on a skeleton's Animator by wrapping the context's controller in an
 * AnimatorOverrideController and swapping the clip whose original name the context gives. Init
 * leaves the animator at speed 0, so the pose holds until Speed is raised. Time and NormalizedTime
 * scrub by replaying the current layer-0 state at a clamped point. A weapon prefab can be attached
 * to a named bone, after which the animator is rebound.
 */
using System.Collections.Generic;

using UnityEngine;

using ValdeNor.SlowSystem;

namespace ValdeNor.ActorSystem.DanceModule
{
    public class ActorDanceController : MonoBehaviour
    {
        [SerializeField]
        ActorDanceContext danceContext;
        [SerializeField]
        ActorSkeleton skeleton;

        Animator animator;
        AnimatorOverrideController overrideController;
        AnimationClip clip;
        UnslowTarget unslow;
        GameObject weapon;

        public static ActorDanceController Create(GameObject owner, ActorSkeleton skeleton, ActorDanceContext context)
        {
            var dance = owner.AddComponent<ActorDanceController>();
            dance.Setup(skeleton, context);
            return dance;
        }

        void Setup(ActorSkeleton skeleton, ActorDanceContext context)
        {
            this.skeleton = skeleton;
            danceContext = context;
            Init();
        }

        /// <summary>
        /// When the object is active, Awake runs inside AddComponent in Create before Setup assigns
        /// the fields, so this check fails there and Init runs once from Setup; it passes for a
        /// component whose fields were set in the scene.
        /// </summary>
        void Awake()
        {
            if (danceContext && skeleton)
            {
                Init();
            }
        }

        void Init()
        {
            animator = skeleton.Animator;
            overrideController = new AnimatorOverrideController(danceContext.animationController);
            overrideController.name = danceContext.animationController.name;
            animator.runtimeAnimatorController = overrideController;
            animator.speed = 0.0f;
            unslow = UnslowTarget.Create(gameObject);
            unslow.enabled = false;
        }

        public bool IsSetup() { return overrideController != null; }

        public AnimationClip Clip
        {
            get { return clip; }
            set
            {
                // The field is set before the lookup, so Clip, Length and Time report the new clip
                // even when the override slot is not found.
                if (clip == value) { return; }
                clip = value;
                var pairs = new List<KeyValuePair<AnimationClip, AnimationClip>>();
                overrideController.GetOverrides(pairs);
                // Matches the name of the original clip in the controller, not of the clip
                // currently overriding it.
                int index = pairs.FindIndex(i => { return i.Key.name.Equals(danceContext.overrideClipName); });

                if (index < 0)
                {
                    Debug.LogErrorFormat("Clip[{0}] not found in {1}", danceContext.overrideClipName, danceContext.animationController.name);
                }
                else
                {
                    pairs[index] = new KeyValuePair<AnimationClip, AnimationClip>(pairs[index].Key, clip);
                    overrideController.ApplyOverrides(pairs);
                }
            }
        }

        public bool Unslow
        {
            get { return unslow && unslow.enabled; }
            set
            {
                if (unslow)
                {
                    unslow.enabled = value;
                }
            }
        }

        public float Speed
        {
            // Without an animator the getter reports 1; the setter needs one.
            get { return animator ? animator.speed : 1.0f; }
            set { animator.speed = value; }
        }

        public float Time
        {
            // A 4 s clip at normalized time 0.25 gives 1 s; a looping state reports normalized
            // time past 1, so this can exceed Length.
            get { return clip ? clip.length * NormalizedTime : 0.0f; }
            set
            {
                if (clip == null) { return; }
                var info = animator.GetCurrentAnimatorStateInfo(0);
                // Seconds become a clamped 0..1 fraction, so 6 s on a 4 s clip jumps to the end.
                animator.Play(info.fullPathHash, 0, Mathf.Clamp01(value / clip.length));
            }
        }

        public float NormalizedTime
        {
            get { return animator ? animator.GetCurrentAnimatorStateInfo(0).normalizedTime : 0.0f; }
            set
            {
                var info = animator.GetCurrentAnimatorStateInfo(0);
                animator.Play(info.fullPathHash, 0, Mathf.Clamp01(value));
            }
        }

        public float Length
        {
            get { return clip == null ? 0.0f : clip.length; }
        }

        public void SetWeapon(GameObject prefab, string boneName)
        {
            // Only one weapon at a time: further calls are ignored until RemoveWeapon runs.
            if (weapon) { return; }
            var bone = skeleton[boneName];
            if (bone == null)
            {
                Debug.LogWarningFormat("bone[{0}] not found.", boneName);
                return;
            }
            if (weapon)
            {
                Destroy(weapon);
            }
            // Parented without keeping world position, then zeroed locally so the prefab's pivot
            // sits on the bone; its local scale stays as in the prefab.
            weapon = Instantiate(prefab, bone, false);
            weapon.name = prefab.name;
            weapon.transform.localPosition = Vector3.zero;
            weapon.transform.localRotation = Quaternion.identity;
            animator.Rebind();
        }

        public void RemoveWeapon()
        {
            if (weapon)
            {
                Destroy(weapon);
                weapon = null;
                animator.Rebind();
            }
        }
    }
}
