/*
 * Timeline action that spawns every configured effect on forward entry and destroys them on
 * forward exit, reverse exit or termination. All effects share the player found from the timeline
 * data at entry. Pause and resume are passed on to each effect.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
    // エフェクトアクション
    public sealed class EffectPlayAction : CynoTra.TimelineAction
    {
        /// <summary>
        /// Starts as an empty array, so the loops run zero times when nothing is configured.
        /// </summary>
        public EffectPlayData[] effects = new EffectPlayData[0];

        /// <summary>
        /// 再生終了時
        /// </summary>
        protected override void OnTerminate()
        {
            base.OnTerminate();
            this.ClearEffect();
        }
        /// <summary>
        /// 再生開始時
        /// </summary>
        protected override void OnEnter()
        {
            // エフェクト生成
            ICutscenePlayer player = CutsceneUtility.GetPlayer(this.timelineData);
            for(int i = 0; i < effects.Length;++i)
            {
                // Create ignores an entry whose instance is still alive, so entering again without
                // an exit does not duplicate effects.
                effects[i].Create(player);
            }
        }

        public override void OnPause()
        {
            base.OnPause();
            foreach (EffectPlayData elem in effects)
            {
                elem.Pause();
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            foreach (EffectPlayData elem in effects)
            {
                elem.Resume();
            }
        }

        /// <summary>
        /// 再生終了時
        /// </summary>
        protected override void OnExit()
        {
            this.ClearEffect();
        }
        /// <summary>
        /// 逆再生終了時
        /// </summary>
        protected override void OnReverseExit()
        {
            this.ClearEffect();
        }

        // エフェクトを消す
        private void ClearEffect()
        {
            for (int i = 0; i < effects.Length; ++i)
            {
                effects[i].Clear();
            }
        }
    }
}
