/*
 * Holds the two persistent cameras set on the prefab and hands one out by GameCameraType, so
 * screens can reach them through the shared Instance without keeping their own references.
 */
using UnityEngine;

namespace Game.Require
{
    /// <summary>
    /// 常駐カメラの管理
    /// </summary>
    public class CameraManager : DontDestroy<CameraManager>
    {
        [SerializeField]
        private Camera uiCamera = null;
        [SerializeField]
        private Camera popUpCamera = null;

        /// <summary>種類のカメラを取得</summary>
        public Camera GetCamera(GameCameraType type)
        {
            // Only PopUp is mapped explicitly; any other value, including a type added later,
            // falls back to uiCamera rather than failing.
            switch (type)
            {
                case GameCameraType.PopUp:
                    return popUpCamera;
                default:
                    return uiCamera;
            }
        }
    }
}
