/*
 * Builds a runtime bone hierarchy from a serialized skeleton description and answers lookups on it
 * by bone name. Create makes a child object, adds the component and runs Init. Init creates a
 * reference root and a separate skin root, builds each bone under the parent it names, records
 * each bone's starting rotation, and adds an Animator bound to the context's avatar. The
 * name-to-transform map is the state behind every lookup, enumeration and removal, and the stored
 * rotations feed the T-pose scale calculation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UniRx;
using System.Linq;

namespace ValdeNor.ActorSystem
{
    public class ActorSkeleton : MonoBehaviour, IEnumerable<Transform>
    {
        public ActorSkeleton() { }

        [SerializeField]
        Transform referenceRoot;
        [SerializeField]
        Transform skinRoot;
        [SerializeField]
        Animator animator;

        /// <summary>
        /// Keyed by transform name, so bone names must be unique; holds the reference root and
        /// every built or registered bone, but not the skin root.
        /// </summary>
        Dictionary<string, Transform> boneMap = new Dictionary<string, Transform>();
        /// <summary>
        /// Filled only in Init from the context, so bones registered later through
        /// AddBone(Transform) have no entry here.
        /// </summary>
        Dictionary<string, Quaternion> defaultRotationMap = new Dictionary<string, Quaternion>();

        public static ActorSkeleton Create(Transform parent, ActorSkeletonContext context)
        {
            Transform node = CreateChild(context.name, parent);
            ActorSkeleton skel = node.gameObject.AddComponent<ActorSkeleton>();
            skel.Init(context);
            return skel;
        }

        /// <summary>
        /// The layer comes from the parent (0 without one) and the local transform is reset, so the
        /// child starts on the parent's pivot until a caller sets its own values.
        /// </summary>
        static Transform CreateChild(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.hideFlags |= HideFlags.None;
            go.layer = parent ? parent.gameObject.layer : 0;
            Transform t = go.transform;
            t.SetParent(parent);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            return t;
        }

        void Init(ActorSkeletonContext context)
        {
            // The root must be registered before AddBone runs, because the first bones name it as
            // their parent.
            referenceRoot = CreateChild(context.rootName, transform);
            boneMap.Add(referenceRoot.name, referenceRoot);
            skinRoot = CreateChild("skin", transform);

            // Each name in context.bones must be distinct: AddBone skips a repeat, but
            // defaultRotationMap.Add below throws on it.
            AddBone(context.bones);
            for (int i = 0; i < context.bones.Length; ++i)
            {
                defaultRotationMap.Add(context.bones[i].name, context.bones[i].localRotation);
            }

            // On a component freshly added by Create the field is null, so the Animator is added
            // here; Rebind after assigning the avatar binds it to the bones just built.
            if (animator == null)
            {
                animator = gameObject.AddComponent<Animator>();
                animator.avatar = context.avatar;
                animator.Rebind();
            }
        }

        /// <summary>
        /// Create直後はfalse、Init後はtrue
        /// </summary>
		public bool IsSetup()
        {
            // True as soon as Init registers the reference root, even when the context held no
            // bones.
            return boneMap.Count > 0;
        }

        public Transform ReferenceRoot { get { return referenceRoot; } }

        public Transform SkinRoot { get { return skinRoot; } }

        public Animator Animator { get { return animator; } }


        #region bone
        /// <summary>
        /// Registers an existing transform without creating anything; a taken name or a transform
        /// outside the reference root is skipped with a warning.
        /// </summary>
        public void AddBone(Transform bone)
        {
            if (boneMap.ContainsKey(bone.name))
            {
                Debug.LogWarningFormat("bone[{0}] already register.", bone.name);
                return;
            }
            if (!bone.IsChildOf(referenceRoot))
            {
                Debug.LogWarningFormat("bone[{0}] isnot child.", bone.name);
                return;
            }
            boneMap.Add(bone.name, bone);
        }

        /// <summary>
        /// Each entry's parent must already be registered. With [Spine (parent Hips), Hips (parent
        /// root)], Spine logs an error and is skipped, then Hips is built.
        /// </summary>
        public void AddBone(ActorBoneContext[] boneContext)
        {
            for (int i = 0; i < boneContext.Length; ++i)
            {
                AddBone(ref boneContext[i]);
            }
        }

        /// <summary>
        /// Returns null silently when the name is taken, or with an error when the parent name is
        /// unknown.
        /// </summary>
        public Transform AddBone(ref ActorBoneContext boneContext)
        {
            if (boneMap.ContainsKey(boneContext.name))
            {
                return null;
            }

            Transform parent;
            if (!boneMap.TryGetValue(boneContext.parentName, out parent))
            {
                Debug.LogErrorFormat("Bone[{0}] not found. {1}", boneContext.parentName, boneContext.name);
                return null;
            }

            Transform t = CreateChild(boneContext.name, parent);
            t.localPosition = boneContext.localPosition;
            t.localRotation = boneContext.localRotation;
            t.localScale = boneContext.localScale;
            boneMap.Add(t.name, t);
            return t;
        }

        public void RemoveBone(ActorBoneContext[] boneContext)
        {
            for (int i = 0; i < boneContext.Length; ++i)
            {
                RemoveBone(boneContext[i].name);
            }
        }

        /// <summary>
        /// The null check covers entries whose object is already gone, for example as a child of a
        /// bone removed earlier; the entry is dropped either way and unknown names are ignored.
        /// </summary>
        public void RemoveBone(string boneName)
        {
            Transform t;
            if (boneMap.TryGetValue(boneName, out t))
            {
                if (t != null)
                {
                    DestroyImmediate(t.gameObject);
                }
                boneMap.Remove(boneName);
            }
        }

        public bool Contains(string boneName)
        {
            return boneMap.ContainsKey(boneName);
        }

        public bool TryGetValue(string boneName, out Transform bone)
        {
            return boneMap.TryGetValue(boneName, out bone);
        }

        public Transform this[string boneName]
        {
            get
            {
                Transform bone;
                boneMap.TryGetValue(boneName, out bone);
                return bone;
            }
        }

        /// <summary>
        /// One slot per name in the same order, null where a name is unknown.
        /// </summary>
        public Transform[] this[string[] boneNames]
        {
            get
            {
                return Array.ConvertAll(boneNames, i => { return this[i]; });
            }
        }

        public Transform[] FindAll(Predicate<Transform> predicate)
        {
            return boneMap.Values.Where(i => { return predicate(i); }).ToArray();
        }

        /// <summary>
        /// Yields the reference root and all registered bones in dictionary order, not hierarchy
        /// order.
        /// </summary>
        public IEnumerator<Transform> GetEnumerator()
        {
            return boneMap.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region bone utils
        /// <summary>
        /// Collects ancestors up to the reference root, then composes their local position and
        /// rotation from the root down with unit scale, giving the bone's position as if no local
        /// scale below the root applied; the root's own world matrix still does. A null bone or the
        /// root itself yields the root's world position.
        /// </summary>
        public Vector3 GetNormalizedPosition(Transform bone)
        {
            Stack<Transform> stack = new Stack<Transform>();
            while (bone != null && bone != referenceRoot)
            {
                stack.Push(bone);
                bone = bone.parent;
            }
            Matrix4x4 mtx = referenceRoot.localToWorldMatrix;
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                mtx *= Matrix4x4.TRS(t.localPosition, t.localRotation, Vector3.one);
            }
            return mtx.MultiplyPoint(Vector3.zero);
        }

        /// <summary>
        /// Tポーズ時のscale値を考慮したときのOffset値を取得する
        /// </summary>
        /// <param name="bone"></param>
        /// <returns></returns>
        public Vector3 GetScaleOffsetOnTPose(Transform bone)
        {
            // Every transform between the bone and the reference root needs an entry in
            // defaultRotationMap, or the indexer throws. Both matrices use the stored starting
            // rotations, and only the second applies local scales.
            Stack<Transform> stack = new Stack<Transform>();
            while (bone != null && bone != referenceRoot)
            {
                stack.Push(bone);
                bone = bone.parent;
            }
            Matrix4x4 mtx0 = referenceRoot.localToWorldMatrix;
            Matrix4x4 mtx1 = referenceRoot.localToWorldMatrix;
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                Quaternion def = defaultRotationMap[t.name];
                mtx0 *= Matrix4x4.TRS(t.localPosition, def, Vector3.one);
                // A bone's scale moves only the points below it, so the queried bone's own scale
                // never shifts its origin. With identity rotations, parent A at scale 2 and child
                // B at local (0,1,0) give (0,1,0) without scale and (0,2,0) with it, an offset of
                // (0,1,0).
                mtx1 *= Matrix4x4.TRS(t.localPosition, def, t.localScale);
            }
            Vector3 src = mtx0.MultiplyPoint(Vector3.zero);// ポーズ時のワールド位置
            Vector3 converted = mtx1.MultiplyPoint(Vector3.zero);// Tポーズの場合のワールド位置

            return converted - src;// オフセット
        }
        #endregion

        #endregion
    }
}
