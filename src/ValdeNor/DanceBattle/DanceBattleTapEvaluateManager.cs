/*
 * Coordinates tap judging for one team's lanes. Init creates one EvaluateController per lane
 * setting, stored at the index given by the lane type's hash code. For the player each controller
 * is paired with that lane's trigger and effect; for any other team it gets nulls. For the player,
 * Init also watches the battle's elapsed time until the ending demo and stops the long-note sound
 * once no lane is busy. Init must run before StartEvaluate, SetTarget or SetAuto, because those
 * read the controller array that Init fills.
 */
using Game.TapTrigger;
using ValdeNor.DanceBattle.Note;
using UniRx;
using UnityEngine;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// タップの評価をサポートするクラスです
    /// </summary>
    public class DanceBattleTapEvaluateManager : MonoBehaviour
    {
        [SerializeField]
        private DanceBattleTapTrigger[] tapTriggers = default;
        [SerializeField]
        private TapEffect[] tapEffects = default;

        private TeamID teamID;
        /// <summary>
        /// Stays null until Init runs, so every method that loops over or indexes this array
        /// depends on Init having been called first.
        /// </summary>
        private EvaluateController[] evaluateControllers = null;//存在する判定の数
        private bool isAuto = false;

        /// <summary>
        /// Seconds that each tap icon fade lasts, used by both FadeInTapIcon and FadeOutTapIcon.
        /// </summary>
        [SerializeField]
        private float durationTime = 0.15f;
        public bool IsAuto => isAuto;

        /// <summary>
        /// チームとレーンの判定をします
        /// </summary>
        public void Init(TeamID teamID, NoteLaneSettingList laneSettings, bool isAuto)
        {
            this.teamID = teamID;
            this.isAuto = isAuto;

            // The array is sized only on the first Init; a later Init with a different lane count
            // keeps the old length.
            if (evaluateControllers == null)
            {
                evaluateControllers = new EvaluateController[laneSettings.SettingList.Length];
            }

            // The scene held a trigger and an effect a lane: made where none were set.
            if (this.teamID == TeamID.Player && tapTriggers.Length == 0)
            {
                DanceBattleUtility.CreateLanes(this, laneSettings.SettingList.Length, out tapTriggers, out tapEffects);
            }

            //トリガーの初期化
            for (int i = 0; i < laneSettings.SettingList.Length; i++)
            {
                NoteLaneSettingList.NoteLaneSetting laneSetting = laneSettings.SettingList[i];

                // For an enum, GetHashCode returns its underlying value, so the lane type doubles
                // as the array index; a lane whose index is past the trigger array is not
                // positioned or initialised here.
                if (tapTriggers.Length > laneSetting.LaneType.GetHashCode())
                {
                    tapTriggers[laneSetting.LaneType.GetHashCode()].SetTransform(laneSetting.LaneType, laneSetting.EndPos);
                    tapTriggers[laneSetting.LaneType.GetHashCode()].Init();
                }

                //レーン情報を渡す
                evaluateControllers[laneSetting.LaneType.GetHashCode()] = this.teamID == TeamID.Player ? new EvaluateController(tapTriggers[laneSetting.LaneType.GetHashCode()], tapEffects[laneSetting.LaneType.GetHashCode()]) : new EvaluateController(null, null);
                // Each controller is initialised as soon as it is created; a rival controller
                // holds no trigger or effect, so it has no tap input of its own.
                evaluateControllers[laneSetting.LaneType.GetHashCode()].Init();
            }

            if (this.teamID == TeamID.Player)
            {
                // cnt lives in the closure across frames but is set back to zero at the end of
                // every callback, so each frame counts from scratch.
                int cnt = 0;
                int triggerCnt = tapTriggers.Length;
                // Fires on each elapsed-time change and completes once the state reaches
                // EndingDemo; the completion handler below also stops the long-note SE.
                DanceBattleUtility.DanceBattle.ElapsedTimeRP
                    .TakeWhile(_ => DanceBattleMain.CurrentState != DanceBattleState.EndingDemo)
                    .Subscribe(_ =>
                    {
                        //ロングノーツを二つ三つ同時に鳴らしたときにstopさせる
                        for (int i = 0; i < evaluateControllers.Length; i++)
                        {
                            // Counts lanes whose LongTailID is -1; with three lanes and three
                            // triggers, all three at -1 gives cnt 3 and the SE stops.
                            if (evaluateControllers[i].LongTailID == -1)
                            {
                                cnt++;
                            }
                        }

                        // In manual play, when the tail count does not match, the decision falls
                        // back to pointer state: the SE stops only if every trigger is idle.
                        if (!this.isAuto && cnt != triggerCnt)
                        {
                            cnt = 0;
                            for (int i = 0; i < tapTriggers.Length; i++)
                            {
                                if (tapTriggers[i].IsIdle)
                                {
                                    cnt++;
                                }
                            }
                        }

                        if (cnt == triggerCnt)
                        {
                            NoteSoundManager.StopLongNoteSE();
                        }
                        cnt = 0;

                    }, () =>
                    {
                        //ゲーム終了時
                        NoteSoundManager.StopLongNoteSE();
                    })
                    .AddTo(gameObject);
            }
        }

        /// <summary>
        /// 判定の処理を開始します
        /// </summary>
        public void StartEvaluate()
        {
            // Passes this manager's current team and auto flag to every lane controller.
            for (int i = 0; i < evaluateControllers.Length; i++)
            {
                evaluateControllers[i].Start(teamID, isAuto);
            }
        }

        /// <summary>
        /// 判定をするターゲットを渡します
        /// </summary>
        public void SetTarget(NoteTimeStateEvent target)
        {
            // Routed by the same hash-code index as Init, so the note's lane must have a
            // controller.
            evaluateControllers[target.NoteLaneType.GetHashCode()].SetTarget(target);
        }

        /// <summary>
        /// 自動判定の変更を行います
        /// </summary>
        public void SetAuto(bool isAuto)
        {
            // The field is also read by the elapsed-time check in Init, so changing it switches
            // that check between the tail-only and idle-trigger paths.
            this.isAuto = isAuto;
            for (int i = 0; i < evaluateControllers.Length; i++)
            {
                evaluateControllers[i].SetAuto(isAuto);
            }
        }

        // ダンスバトル開始時、開始時にタップアイコンをフェードインさせる
        public void FadeInTapIcon()
        {
            foreach (var tapTrigger in tapTriggers)
            {
                tapTrigger.FadeTapIcon(durationTime, 0f, 1f);
            }
        }

        public void FadeOutTapIcon()
        {
            foreach (var tapTrigger in tapTriggers)
            {
                tapTrigger.FadeTapIcon(durationTime, 1f, 0f);
            }
        }

        /// <summary>
        /// Drops the controller references when the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            if (evaluateControllers != null)
            {
                for (int i = 0; i < evaluateControllers.Length; i++)
                {
                    evaluateControllers[i] = null;
                }
                evaluateControllers = null;
            }
        }
    }
}
