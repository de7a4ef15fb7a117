/*
 * Timeline track whose entity is the CutsceneCamera that its parent CameraGroup returns. The
 * lookup runs on initialization only while no camera is cached. Termination drops the reference,
 * so the next initialization looks the camera up again.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public sealed class CameraDepthTrack : CynoTra.TimelineTrack
    {
        private CutsceneCamera cutCamera;

        protected override void OnInitialize()
        {
            if (!cutCamera)
            {
                CameraGroup group = parent as CameraGroup;
                if (group)
                {
                    this.cutCamera = group.GetCamera();
                }
            }
            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            // Unity's object-to-bool conversion makes a missing or destroyed camera count as not
            // initialized.
            get { return cutCamera; }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            this.cutCamera = null;
        }

        public override object Entity
        {
            get { return cutCamera; }
        }
    }
}
