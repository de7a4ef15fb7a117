/*
 * Uses the fader of the cutscene player that holds this track's timeline data as the track's
 * entity. Initialize looks the fader up only while it is unset, and the track reports initialized
 * only once a fader was found. Terminate clears it, so the next initialize fetches it again.
 */
using UnityEngine;
using ValdeNor.VFX;

namespace ValdeNor.Cutscene
{
    public sealed class FadeTrack : CynoTra.TimelineTrack
    {
        Fader fader;

        protected override void OnInitialize()
        {
            if (fader == null)
            {
                ICutscenePlayer player = CutsceneUtility.GetPlayer(timelineData);
                if (player != null)
                {
                    fader = player.GetFader();
                }
            }

            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get
            {
                return fader != null;
            }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            fader = null;
        }

        public override object Entity
        {
            get
            {
                return fader;
            }
        }
    }
}
