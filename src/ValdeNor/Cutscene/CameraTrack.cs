/*
 * Timeline track whose entity is the plain Camera component, reached through the CutsceneCamera
 * that a parent CameraGroup returns. The lookup runs on initialization only while nothing is
 * cached, and the track reports itself initialized once a camera is found.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public class CameraTrack : CynoTra.TimelineTrack
    {
        private Camera cameraCache;

        protected override void OnInitialize()
        {
            if (!cameraCache)
            {
                CameraGroup group = parent as CameraGroup;
                if (group)
                {
                    var groupCamera = group.GetCamera();
                    if (groupCamera != null)
                    {
                        // Body is cached instead of the cutscene camera, so actions on this track
                        // receive the Camera component itself.
                        cameraCache = groupCamera.Body;
                    }
                }
            }
            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get { return cameraCache; }
        }
        public override object Entity
        {
            get { return cameraCache; }
        }
    }
}
