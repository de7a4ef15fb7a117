/*
 * Makes an actor's head-look controller track a temporary target object, which the action moves on
 * every update. Entering in either direction records the eye state, turns manual control off and
 * assigns the target. Updates place the target at the player's position for 'from', or blend it
 * from 'from' to 'to' over the action when interpolate is set. Exits and termination detach and
 * destroy the target, and exits also restore the recorded eye state.
 */
using DG.Tweening;
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.HeadLookModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// 目線操作。視線を対象を追跡し続けるようにする
    /// </summary>
    public sealed class ActorLookAtTargetEyeAction : TimelineAction<ActorHeadLookController>
    {
        public bool interpolate;

        public PositionInfo from;
        public PositionInfo to;

        private ICutscenePlayer playerCache;

        private Transform target;
        private EyeDirectionState prevState;

        protected override void OnInitialize(ActorHeadLookController headLook)
        {
            base.OnInitialize(headLook);
            playerCache = CutsceneUtility.GetPlayer(timelineData);
        }

        public override bool IsInitialized { get { return playerCache != null; } }

        protected override void OnTerminate(ActorHeadLookController headLook)
        {
            base.OnTerminate(headLook);

            ClearTarget(headLook);

            playerCache = null;
        }

        protected override void OnEnter(ActorHeadLookController headLook)
        {
            prevState = headLook.GetEyeDirectionState();
            headLook.ManualControl = false;

            SetTarget(headLook);
        }

        protected override void OnReverseEnter(ActorHeadLookController headLook)
        {
            prevState = headLook.GetEyeDirectionState();
            headLook.ManualControl = false;
            SetTarget(headLook);
        }

        protected override void OnExit(ActorHeadLookController headLook)
        {
            ClearTarget(headLook);
            // Both exits clear playerCache, so IsInitialized reads false until OnInitialize runs
            // again.
            playerCache = null;
            headLook.SetEyeDirectionState(prevState);
        }

        protected override void OnReverseExit(ActorHeadLookController headLook)
        {
            ClearTarget(headLook);
            playerCache = null;
            headLook.SetEyeDirectionState(prevState);
        }

        protected override void OnUpdated(ActorHeadLookController headLook)
        {
            base.OnUpdated(headLook);

            if (interpolate)
            {
                Vector3 fromPoint = playerCache.GetPosition(from);
                Vector3 toPoint = playerCache.GetPosition(to);

                // Vector3.Lerp clamps its factor, so the target stops at 'to' if RunningTime
                // overruns the duration.
                target.position = Vector3.Lerp(fromPoint, toPoint, RunningTime / duration);
            }
            else
            {
                target.position = playerCache.GetPosition(from);
            }
        }

        private void SetTarget(ActorHeadLookController headLook)
        {
            if (!target)
            {
                var go = new GameObject(name + "_LookAtTarget");
                // DontSave keeps the helper objects out of saved scenes and stops scene loading
                // from destroying them, so ClearTarget is what removes them.
                go.hideFlags = HideFlags.DontSave;

                target = go.transform;
                // The target is parented to an empty temporary object, and ClearTarget destroys
                // that parent together with the target.
                var parent = new GameObject(name + "_LookAtTargetRoot");
                parent.hideFlags = HideFlags.DontSave;
                target.SetParent(parent.transform);   // 移動しないよう親を作る
            }
            headLook.LookTarget = target;
        }

        private void ClearTarget(ActorHeadLookController headLook)
        {
            // Detaches the controller only if it still looks at this action's target, leaving a
            // target set by something else in place.
            if (headLook && headLook.LookTarget == target)
            {
                headLook.LookTarget = null;
            }

            if (target)
            {
                // Destroying the root also destroys the target under it, and DestroyImmediate
                // works outside play mode as well.
                GameObject.DestroyImmediate(target.parent ? target.parent.gameObject : target.gameObject);
                target = null;
            }
        }
    }
}
