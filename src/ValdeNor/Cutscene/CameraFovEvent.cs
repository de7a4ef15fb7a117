/*
 * Timeline event that sets a camera's field of view to a fixed serialized value when triggered,
 * and does nothing if the camera is missing.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    // カメラ視野角設定イベント
    public sealed class CameraFovEvent : CynoTra.TimelineEvent<Camera>
    {
        [SerializeField]
        private float m_fov;

        protected override void Trigger(Camera cam)
        {
            if(cam == null)
            {
                return;
            }
            cam.fieldOfView = m_fov;
        }
    }
}
