/*
 * Helpers that change one local axis of a Transform, or re-parent it and then place it in the new
 * parent's local space.
 */
using UnityEngine;

namespace ValdeNor
{
    /// <summary>
    /// Transformのローカル座標を軸ごとに設定する拡張
    /// </summary>
    public static class TransformExtensions
    {
        public static void SetLocalX(this Transform transform, float x)
        {
            // localPosition returns a Vector3 struct copy, so the edited copy must be written
            // back.
            var position = transform.localPosition;
            position.x = x;
            transform.localPosition = position;
        }

        public static void SetLocalY(this Transform transform, float y)
        {
            var position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }

        /// <summary>親を変えてローカル座標を設定する</summary>
        public static void SetParent(this Transform transform, Transform parent, Vector3 localPosition)
        {
            // Passing false keeps local values instead of the world pose. The instance method
            // SetParent takes precedence over this extension, so this call does not recurse.
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;
        }

        /// <summary>親を変えてローカルの座標、回転、スケールを設定する</summary>
        public static void SetParent(this Transform transform, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
        {
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;
            transform.localRotation = localRotation;
            transform.localScale = localScale;
        }
    }
}
