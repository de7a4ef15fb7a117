/*
 * Event form of effect playback. Triggering spawns every configured effect using the player from
 * the timeline data, and reversing or terminating destroys them. Pause and resume are passed on to
 * each effect. Here the effects are not tied to an action span: this class removes them only on
 * reverse or termination.
 */
using System;

namespace ValdeNor.Cutscene
{
    // エフェクト再生イベント
    public sealed class EffectPlayEvent : CynoTra.TimelineEvent
    {
        public EffectPlayData[] effects = new EffectPlayData[0];

        /// <summary>
        /// 再生終了時
        /// </summary>
        protected override void OnTerminate()
        {
            base.OnTerminate();
            Array.ForEach(effects, i => i.Clear());
        }
        /// <summary>
        /// 発動時
        /// </summary>
        protected override void Trigger()
        {
            ICutscenePlayer player = CutsceneUtility.GetPlayer(timelineData);
            // Create ignores entries that still hold an instance, so a second trigger without a
            // reverse spawns nothing new.
            Array.ForEach(effects, i => i.Create(player));
        }
        /// <summary>
        /// 逆再生発動時
        /// </summary>
        protected override void Reverse()
        {
            Array.ForEach(effects, i => i.Clear());
        }

        public override void Pause()
        {
            base.Pause();
            foreach (EffectPlayData elem in effects)
            {
                elem.Pause();
            }
        }

        public override void Resume()
        {
            base.Resume();
            foreach (EffectPlayData elem in effects)
            {
                elem.Resume();
            }
        }
    }
}
