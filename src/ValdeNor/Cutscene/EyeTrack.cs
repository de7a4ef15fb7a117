/*
 * Supplies the actor's head-look controller, found through the parent ActorGroup on
 * initialization, as the entity for eye actions. It reports initialized only once the controller
 * is resolved, and forgets it on termination so the next initialization looks it up again.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.HeadLookModule;

namespace ValdeNor.Cutscene
{
    public sealed class EyeTrack : TimelineTrack
    {
        private ActorHeadLookController headlookController = null;

        protected override void OnInitialize()
        {
            if (!headlookController)
            {
                var group = parent as ActorGroup;
                if (group)
                {
                    var actor = group.GetActor();
                    headlookController = actor ? actor.HeadLook : null;
                }
            }

            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get { return headlookController; }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            headlookController = null;
        }

        public override object Entity
        {
            get { return headlookController; }
        }
    }
}
