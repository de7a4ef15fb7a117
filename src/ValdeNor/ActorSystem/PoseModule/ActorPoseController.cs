/*
 * Makes sure an actor object has one ActorPoseController and a SimpleAnimation, reusing either if
 * it is already present. The SimpleAnimation is exposed for playback.
 */
using UnityEngine;

namespace ValdeNor.ActorSystem.PoseModule
{
    /// <summary>
    /// アクターのアニメーション制御クラス
    /// </summary>
    public class ActorPoseController : MonoBehaviour
    {
        /// <summary>
        /// シンプルアニメーション
        /// </summary>
        private SimpleAnimation anim;

        /// <summary>
        /// 生成メソッド
        /// </summary>
        public static void Create(GameObject owner, ActorSkeleton skeleton)
        {
            // Create returns nothing, so the controller has to be fetched from the owner
            // afterwards.
            var component = owner.GetComponent<ActorPoseController>();

            if (!component)
            {
                component = owner.AddComponent<ActorPoseController>();
            }

            component.anim = owner.GetComponent<SimpleAnimation>();

            if (!component.anim)
            {
                component.anim = owner.AddComponent<SimpleAnimation>();
            }
        }

        /// <summary>
        /// アニメーションの取得
        /// </summary>
        public SimpleAnimation Animation => anim;
    }
}
