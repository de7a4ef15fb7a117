/*
 * Base for tracks whose actions act on the actor itself. On initialization it takes the actor from
 * a parent ActorGroup and reports initialized only once that actor is resolved. It hands the actor
 * out as the track's entity and drops it on termination, so the next initialization fetches it
 * again.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    public abstract class ActorTrack : TimelineTrack
    {
        private Actor actorCache = null;

        protected Actor ActorCache { get { return actorCache; } }

        protected override void OnInitialize()
        {
            if (actorCache == null)
            {
                // 親がActorGroupならアクターを取得
                var group = parent as ActorGroup;
                if (group)
                {
                    actorCache = group.GetActor();
                }
            }

            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            get { return actorCache; }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            actorCache = null;
        }

        public override object Entity
        {
            get { return actorCache; }
        }
    }
}
