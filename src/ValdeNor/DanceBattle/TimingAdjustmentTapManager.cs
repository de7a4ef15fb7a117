/*
 * Places one tap trigger, one tap effect and one evaluation controller per lane for the
 * timing-adjustment screen, then hands each note to the controller of its lane. Init must run
 * before StartEvaluate or SetTarget, because both read the controller array that Init fills. Lanes
 * are indexed by the hash code of their lane type throughout. The fade methods run every trigger's
 * tap icon between the two given values over durationTime.
 */
namespace ValdeNor.DanceBattle
{
    using ValdeNor.DanceBattle.Note;
    using UnityEngine;

    /// <summary>
    /// タイミング調整のタップジャッジマネージャー
    /// </summary>
    public class TimingAdjustmentTapManager : MonoBehaviour
    {
        [SerializeField]
        private DanceBattleTapTrigger[] tapTriggers;

        [SerializeField]
        private TapEffect[] tapEffects;

        [SerializeField]
        private float durationTime = 0.3f;

        /// <summary>
        /// One controller per lane, at the index given by the lane type's hash code. It is null
        /// before Init and again after OnDestroy.
        /// </summary>
        private EvaluateController[] evaluateControllers;

        private int autoLevel;

        public int AutoLevel
        {
            get { return autoLevel; }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(NoteLaneSettingList laneSettings)
        {
            // The array is sized only on the first Init, so a later Init keeps the first lane
            // count.
            if (evaluateControllers == null)
            {
                evaluateControllers = new EvaluateController[laneSettings.SettingList.Length];
            }

            // The scene held a trigger and an effect a lane: made where none were set.
            if (tapTriggers.Length == 0)
            {
                DanceBattleUtility.CreateLanes(this, laneSettings.SettingList.Length, out tapTriggers, out tapEffects);
            }

            for (int i = 0; i < laneSettings.SettingList.Length; i++)
            {
                NoteLaneSettingList.NoteLaneSetting data = laneSettings.SettingList[i];

                // The trigger is placed at the lane end and prepared for timing adjustment only
                // when the trigger array reaches this lane's index.
                if (tapTriggers.Length > data.LaneType.GetHashCode())
                {
                    tapTriggers[data.LaneType.GetHashCode()].SetTransform(data.LaneType, data.EndPos);
                    tapTriggers[data.LaneType.GetHashCode()].InitTimingAdjustment();
                }

                // The controller pairs the trigger and the effect at the same index, so both
                // arrays must be ordered by lane in the same way.
                evaluateControllers[data.LaneType.GetHashCode()] = new EvaluateController(tapTriggers[data.LaneType.GetHashCode()], tapEffects[data.LaneType.GetHashCode()]);
                evaluateControllers[data.LaneType.GetHashCode()].Init();
            }
        }

        /// <summary>
        /// 評価開始
        /// </summary>
        public void StartEvaluate()
        {
            for (int i = 0; i < evaluateControllers.Length; i++)
            {
                evaluateControllers[i].StartTimingEvaluate();
            }
        }

        /// <summary>
        /// 評価対象を設定
        /// </summary>
        /// <param name="target">対象ノート</param>
        public void SetTarget(NoteTimeStateEvent target)
        {
            // Needs Init first. The note's lane type picks the controller, using the same
            // hash-code index as Init.
            evaluateControllers[target.NoteLaneType.GetHashCode()].SetTarget(target);
        }

        /// <summary>
        /// タップ開始
        /// </summary>
        public void FadeInTapIcon()
        {
            foreach (var trigger in tapTriggers)
            {
                // Fades from 0 to 1 here; FadeOutTapIcon uses the reverse order, 1 to 0.
                trigger.FadeTapIcon(durationTime, 0, 1);
            }
        }

        /// <summary>
        /// タップ終了
        /// </summary>
        public void FadeOutTapIcon()
        {
            foreach (var trigger in tapTriggers)
            {
                trigger.FadeTapIcon(durationTime, 1, 0);
            }
        }

        private void OnDestroy()
        {
            // Clears each slot before dropping the array, so no controller stays reachable from
            // this component.
            if (evaluateControllers != null)
            {
                for (int i = 0; i < evaluateControllers.Length;i++)
                {
                    evaluateControllers[i] = null;
                }
                evaluateControllers = null;
            }
        }
    }
}
