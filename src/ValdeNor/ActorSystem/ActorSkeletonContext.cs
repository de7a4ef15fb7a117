/*
 * Serializable data from which ActorSkeleton builds a hierarchy: a root name, a flat bone list
 * where each bone names its parent and carries its local position, rotation and scale, and an
 * avatar for the Animator. ActorBoneContext can capture these values from a transform and write
 * them back.
 */
using System;

using UnityEngine;

namespace ValdeNor.ActorSystem
{
    [Serializable]
    public struct ActorBoneContext
    {
        public string name;
        public string parentName;
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale;

        public ActorBoneContext(ActorBoneContext src)
        {
            this.name = src.name;
            this.parentName = src.parentName;
            this.localPosition = src.localPosition;
            this.localRotation = src.localRotation;
            this.localScale = src.localScale;
        }

        public ActorBoneContext(Transform t)
        {
            this.name = t.name;
            // A transform without a parent records an empty parent name.
            this.parentName = t.parent ? t.parent.name : string.Empty;
            this.localPosition = t.localPosition;
            this.localRotation = t.localRotation;
            this.localScale = t.localScale;
        }

        public void Import(Transform t)
        {
            this.name = t.name;
            this.parentName = t.parent ? t.parent.name : string.Empty;
            this.localPosition = t.localPosition;
            this.localRotation = t.localRotation;
            this.localScale = t.localScale;
        }

        /// <summary>
        /// Writes only local position, rotation and scale; name and parent are not applied.
        /// </summary>
        public void Export(Transform t)
        {
            t.localPosition = this.localPosition;
            t.localRotation = this.localRotation;
            t.localScale = this.localScale;
        }
    }

    [Serializable]
    public class ActorSkeletonContext : ScriptableObject
    {
        public string rootName;
        public ActorBoneContext[] bones;
        public Avatar avatar;

        public ActorSkeletonContext()
        {
        }

        public static string GetResourcesPath(int charaID)
        {
            // D3 pads to at least three digits: 7 gives ch_skeleton_007 and 1234 gives
            // ch_skeleton_1234.
            return $"Actor/Skeleton/ch_skeleton_{charaID:D3}";
        }
    }
}
