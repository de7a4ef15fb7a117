/*
 * Timeline event that, when triggered, writes serialized near and far clip-plane distances to a
 * camera, and ignores a missing camera.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    // カメラのNearとFarを設定するイベント
    public sealed class CameraNearFarEvent : CynoTra.TimelineEvent<Camera>
    {
        [SerializeField]
        // 近くのクリップ面
        private float m_near;

        [SerializeField]
        // 遠くのクリップ面
        private float m_far;

        protected override void Trigger(Camera cam)
        {
            if(cam == null )
            {
                return;
            }

            cam.nearClipPlane = m_near;
            cam.farClipPlane = m_far;
        }
    }
}
