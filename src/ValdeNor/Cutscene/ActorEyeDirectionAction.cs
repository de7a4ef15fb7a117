/*
 * Overrides both eyes of an actor's head-look controller with a fixed direction for the action's
 * span. Entering records the current eye state and takes manual control. Updates blend from that
 * state to dir until beganInterp.time, then hold dir; in Interp mode they blend dir back to zero
 * from endInterp.time to the end. A forward exit releases manual control unless endMode is Hold,
 * and a reverse exit restores the recorded state. The two interpolation points are exposed as
 * divisions through IDivisionData.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.HeadLookModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// 視線を指定方向から指定方向に移行させる
    /// </summary>
    public sealed class ActorEyeDirectionAction : TimelineAction<ActorHeadLookController>, IDivisionData
    {
        /// <summary>
        /// 終了時の状態
        /// </summary>
        public enum EndMode
        {
            /// <summary>
            /// 直接変更する
            /// </summary>
            Direct,
            /// <summary>
            /// 一定時間かけて0に戻す
            /// </summary>
            Interp,
            /// <summary>
            /// ずっとそのままにしておく
            /// </summary>
            Hold,
        }

        public TimelineItemDivisionData beganInterp;
        public TimelineItemDivisionData endInterp;
        public EndMode endMode;

        public Vector2 dir;

        private EyeDirectionState prevState;

        protected override void OnEnter(ActorHeadLookController headLook)
        {
            prevState = headLook.GetEyeDirectionState();
            headLook.ManualControl = true;
        }

        /// <summary>
        /// Does not record prevState, so reverse playback restores the state captured at the last
        /// forward enter.
        /// </summary>
        protected override void OnReverseEnter(ActorHeadLookController headLook)
        {
            headLook.ManualControl = true;
        }

        protected override void OnExit(ActorHeadLookController headLook)
        {
            if (endMode != EndMode.Hold)
            {
                // Holdだったら戻さない
                headLook.ManualControl = false;
            }
        }

        protected override void OnReverseExit(ActorHeadLookController headLook)
        {
            // リバース再生時のExitは元に戻す。
            headLook.SetEyeDirectionState(prevState);
        }

        protected override void OnUpdated(ActorHeadLookController headLook)
        {
            base.OnUpdated(headLook);

            if (headLook.IsSetup)
            {
                // Example with beganInterp.time 1, endInterp.time 4 and duration 5 in Interp mode:
                // time 0.5 is halfway from the previous eyes to dir, time 2 holds dir, and time
                // 4.5 is halfway from dir to zero.
                if (RunningTime < beganInterp.time)
                {
                    // Begin-Intorp
                    SetDirection(headLook, prevState.eyeL, dir, prevState.eyeR, dir, RunningTime, beganInterp.time);
                }
                else if (endMode == EndMode.Interp && RunningTime >= endInterp.time)
                {
                    // End-Intorp
                    SetDirection(headLook, dir, Vector2.zero, dir, Vector2.zero, RunningTime - endInterp.time, duration - endInterp.time);
                }
                else
                {
                    // Action
                    headLook.GetEye(0).Direction = headLook.GetEye(1).Direction = dir;
                }
            }
        }

        private void SetDirection(ActorHeadLookController headLook, Vector2 from0, Vector2 to0, Vector2 from1, Vector2 to1, float time, float duration)
        {
            // A near-zero span jumps straight to the target instead of dividing by zero, and
            // Vector2.Lerp clamps alpha to 0..1.
            var alpha = Mathf.Approximately(duration, 0f) ? 1.0f : time / duration;

            // lerp
            headLook.GetEye(0).Direction = Vector2.Lerp(from0, to0, alpha);
            headLook.GetEye(1).Direction = Vector2.Lerp(from1, to1, alpha);
        }

        //CynoTra.IDivisionData 実装 =================================================================
        public TimelineItemDivisionData this[int index]
        {
            get { return index == 0 ? beganInterp : endInterp; }
        }
        public int Count
        {
            // The end point is reported as a division only in Interp mode, the only mode that uses
            // it.
            get { return (endMode == EndMode.Interp) ? 2 : 1; }
        }
        string IDivisionData.name { get { return this.name; } }
    }
}
