/*
 * Drives an actor's cheek shading weight from a timeline. The action ramps the weight from 'from'
 * to 'to' in the first division, holds 'to' in the second and fades it to zero in the third. On
 * exit in either direction it resets the weight to zero. The track finds the shading controller
 * through its parent ActorGroup's actor and hands it to actions as their entity.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.ShadingModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// アクターの頬コントロール命令
    /// </summary>
    public sealed class ActorCheekAction : ActorActionBase<ActorShadingController, TimelineItemDivisionData>
    {
        [Range(0.0f, 1.0f)] public float from;
        [Range(0.0f, 1.0f)] public float to;

        protected override void OnExit(ActorShadingController entity)
        {
            base.OnExit(entity);
            entity.CheekWeight = 0.0f;
        }

        protected override void OnReverseExit(ActorShadingController entity)
        {
            OnExit(entity);
        }

        protected override void OnUpdated(ActorShadingController entity)
        {
            // Must run before the switch so that currentDivision reflects this frame's
            // RunningTime; division indexes above 2 leave the weight untouched.
            base.OnUpdated(entity);

            // With from 0, to 1, boundaries 1 and 3 and duration 5, time 0.5 gives 0.5, time 2
            // gives 1, and time 4 gives 0.5.
            switch (currentDivision)
            {
                case 0: entity.CheekWeight = Mathf.Lerp(from, to, GetRateInDivision(RunningTime)); break;
                case 1: entity.CheekWeight = to; break;
                case 2: entity.CheekWeight = Mathf.Lerp(to, 0.0f, GetRateInDivision(RunningTime)); break;
            }
        }
    }

    /// <summary>
    /// アクターの頬トラック
    /// </summary>
    public sealed class CheekTrack : TimelineTrack
    {
        private ActorShadingController shadingController = null;

        protected override void OnInitialize()
        {
            if (shadingController == null)
            {
                var group = parent as ActorGroup;
                if (group)
                {
                    var actor = group.GetActor();
                    shadingController = actor ? actor.Shading : null;
                }
            }

            base.OnInitialize();
        }

        public override bool IsInitialized
        {
            // Reads true only once a controller has been resolved, through the controller object's
            // bool conversion.
            get { return shadingController; }
        }

        protected override void OnTerminate()
        {
            base.OnTerminate();
            shadingController = null;
        }

        public override object Entity
        {
            get { return shadingController; }
        }
    }
}
