/*
 * Resolves the IK controller of the actor owned by the parent ActorGroup and exposes it as the
 * track's Entity. The lookup runs in OnInitialize only while no controller is held. OnTerminate
 * drops the reference, so the next initialization looks the controller up again.
 */
using UnityEngine;
using CynoTra;

using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.IKModule;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// IK用トラック.
    /// </summary>
    public sealed class ActorIKTrack : ActorTrack
    {
        private ActorIKController ikController;

        #region TimelineTrack
        protected override void OnInitialize()
        {
            if (ikController == null)
            {
                // When the parent is not an ActorGroup, or the group has no actor, the controller
                // stays null.
                var actorGroup = parent as ActorGroup;
                if (actorGroup)
                {
                    var actor = actorGroup.GetActor();
                    ikController = actor ? actor.IK : null;
                }
            }
            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get
            {
                // Reports initialized only once a controller has been found.
                return ikController;
            }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            ikController = null;
        }

        public override object Entity
        {
            get
            {
                return ikController;
            }
        }
        #endregion
    }
}
