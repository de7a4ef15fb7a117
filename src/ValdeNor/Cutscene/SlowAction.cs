/*
 * Sets the shared Slow time scale to the configured value while the action is active, in either
 * play direction. It also stops every actor from blinking during that span. The effected flag
 * records that this action applied the slow, so exits and terminate restore a scale of 1 and
 * re-enable blinking only once, and only after a Set.
 */
using UnityEngine;
using ValdeNor.ActorSystem;
using ValdeNor.ActorSystem.FacialModule;
using ValdeNor.SlowSystem;
namespace ValdeNor.Cutscene
{
    public sealed class SlowAction : CynoTra.TimelineAction
    {
        /// <summary>
        /// True between Set and Unset, so repeated exits, or a terminate after an exit, do nothing.
        /// </summary>
        bool effected;

        [Range(0f, 5f)]
        public float timeScale = 0.5f;

        protected override void OnTerminate()
        {
            // ｾｯﾄされたままﾀｲﾑﾗｲﾝが終わることを考慮して、何もしないのじゃないくて、
            // 必要に応じて後処理を行います
            Unset();

            base.OnTerminate();
        }

        protected override void OnEnter()
        {
            Set();
        }

        protected override void OnReverseEnter()
        {
            Set();
        }

        protected override void OnExit()
        {
            Unset();
        }

        protected override void OnReverseExit()
        {
            Unset();
        }

        void Set()
        {
            Slow.TimeScale = timeScale;
            effected = true;

            SetBlinkFlag(true);
        }

        void Unset()
        {
            if (effected)
            {
                Slow.TimeScale = 1f;
                effected = false;

                SetBlinkFlag(false);
            }
        }

        /// <summary>
        /// Sets DontBlink on the facial controller of each actor the cutscene player reports.
        /// Actors whose Facial converts to false are skipped, and nothing happens without a player.
        /// </summary>
        void SetBlinkFlag(bool dontBlink)
        {
            ICutscenePlayer player = CutsceneUtility.GetPlayer(timelineData);
            if (player == null)
            {
                return;
            }

            Actor[] actors = player.GetActors();
            for (int i = 0; i < actors.Length; i++)
            {
                ActorFacialController facial = actors[i].Facial;
                if ((bool)facial)
                {
                    facial.Blink.DontBlink = dontBlink;
                }
            }
        }
    }
}
