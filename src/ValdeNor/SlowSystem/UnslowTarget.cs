using UnityEngine;

namespace ValdeNor.SlowSystem
{
    /// <summary>
    /// 有効な間、スローの影響を受けずに子のAnimatorを通常の速さで動かす
    /// </summary>
    public class UnslowTarget : MonoBehaviour
    {
        /// <summary>
        /// 対象に付ける(すでに付いていればそれを返す)
        /// </summary>
        public static UnslowTarget Create(GameObject owner)
        {
            var target = owner.GetComponent<UnslowTarget>();
            if (target == null)
            {
                target = owner.AddComponent<UnslowTarget>();
            }
            return target;
        }

        void OnEnable()
        {
            SetUpdateMode(AnimatorUpdateMode.UnscaledTime);
        }

        void OnDisable()
        {
            SetUpdateMode(AnimatorUpdateMode.Normal);
        }

        /// <summary>
        /// Animators added under the target later are picked up at the next enable.
        /// </summary>
        private void SetUpdateMode(AnimatorUpdateMode mode)
        {
            foreach (var animator in GetComponentsInChildren<Animator>(true))
            {
                animator.updateMode = mode;
            }
        }
    }
}
