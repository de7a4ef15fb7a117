/*
 * Drives a crouch between two actor points through the interact controller. On enter and on
 * reverse enter, Set looks up the target and myself points on the cutscene player and passes them
 * to SetCrouch. OnUpdated then ramps CrouchRate from 0 to 1 over the Intro, holds 1 in the Loop
 * and ramps back to 0 over the Outro. Exit and reverse exit both run Clear, which ends the crouch
 * and zeroes the rate.
 */
using CynoTra;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.InteractModule;
using UnityEngine;

namespace ValdeNor.Cutscene
{
    /// <summary>
    /// 屈伸アクション.
    /// </summary>
    public sealed class ActorCrouchAction : ActorActionBase<ActorInteractController, TimelineItemDivisionData>
    {
        /// <summary>ターゲット.</summary>
        public ActorPointData target;

        /// <summary>自分自身.</summary>
        public ActorPointData myself;

        /// <summary>
        /// Intro開始時に呼ばれる.
        /// </summary>
        protected override void OnEnter(ActorInteractController controller)
        {
            base.OnEnter(controller);

            // 念のため上書き.
            Set(controller);
        }

        /// <summary>
        /// Intro逆再生開始時に呼ばれる.
        /// </summary>
        protected override void OnReverseEnter(ActorInteractController controller)
        {
            base.OnReverseEnter(controller);

            // 上書き.
            Set(controller);
        }

        /// <summary>
        /// Intro終了時に呼ばれる.
        /// </summary>
        protected override void OnExit(ActorInteractController controller)
        {
            base.OnExit(controller);

            // こっちは名前と違い通常状態に戻す方.
            Clear(controller);
        }

        /// <summary>
        /// Intro逆再生終了時に呼ばれる.
        /// </summary>
        protected override void OnReverseExit(ActorInteractController controller)
        {
            base.OnReverseExit(controller);

            // 実処理は終了時と同じで問題ない.
            Clear(controller);
        }

        /// <summary>
        /// 毎フレーム呼ばれる.	
        /// 
        /// 0 : Intro
        /// 1 : Roop
        /// 2 : Outro
        /// 
        /// </summary>
        protected override void OnUpdated(ActorInteractController controller)
        {
            base.OnUpdated(controller);

            switch (currentDivision)
            {
                case 0:
                    // Example: halfway through the Intro GetRateInDivision gives 0.5, so
                    // CrouchRate is 0.5.
                    controller.CrouchRate = Mathf.Lerp(0f, 1f, GetRateInDivision(RunningTime));
                    break;
                case 1:
                    controller.CrouchRate = 1f;
                    break;
                case 2:
                    // Runs the Intro ramp backwards: halfway through the Outro the rate is 0.5,
                    // and it reaches 0 at the end.
                    controller.CrouchRate = Mathf.Lerp(1f, 0f, GetRateInDivision(RunningTime));
                    break;
            }
        }

        /// <summary>
        /// クリア.
        /// </summary>
        private void Clear(ActorInteractController controller)
        {
            controller.ClearCrouch();
            // Zeroing after ClearCrouch leaves the rate at 0 whatever value the last Outro frame
            // wrote.
            controller.CrouchRate = 0f;
        }

        /// <summary>
        /// 設定する.
        /// </summary>
        private void Set(ActorInteractController controller)
        {
            // The player comes from this item's timeline data, and both points are looked up on
            // it, so Set needs a player to be present.
            var player = CutsceneUtility.GetPlayer(timelineData);

            // ターゲット位置が取れない場合は記述が間違っている.
            var targetPoint = player.GetPoint(target);
            var myselfPoint = player.GetPoint(myself);
            // SetCrouch receives the target point first and this actor's own point second.
            controller.SetCrouch(targetPoint, myselfPoint);
        }
    }
}
