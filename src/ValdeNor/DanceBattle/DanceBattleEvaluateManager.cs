/*
 * A MonoBehaviour facade for the battle's evaluation side. Scoring, field attribute, fever
 * progress, score and combo calls are handed unchanged to the serialized
 * EvaluateCalculatorManager. Tap icon and judgement target calls go to two
 * DanceBattleTapEvaluateManager references, one for the player and one for the rival. It keeps no
 * state of its own beyond these three references, so every result, including ScoreRateCondition,
 * GetResultData and FieldAttributeDataList, is read live from the calculator on each access.
 */
using UnityEngine;
using System.Collections.Generic;

using ValdeNor.DanceBattle.Note;

namespace ValdeNor.DanceBattle
{
	/// <summary>
	/// Danceバトルの評価管理クラス
	/// </summary>
	public class DanceBattleEvaluateManager : MonoBehaviour
	{

		const string autoEvaluateProbability = "DanceBattle/Evaluate/AutoEvaluateProbability";

		/// <summary>
		/// 評価計算管理クラス
		/// </summary>
		[SerializeField]
		private EvaluateCalculatorManager calculatorManager = null;


		/// <summary>
		/// 評価計算管理クラス
		/// </summary>
		public EvaluateCalculatorManager CalculatorManager { get { return this.calculatorManager; } }

		/// <summary>
		/// 評価タップ
		/// </summary>
		[SerializeField]
		private DanceBattleTapEvaluateManager tapEvaluateManager = null;

        /// <summary>
        /// 相手側の評価タップ
        /// </summary>
        [SerializeField]
        private DanceBattleTapEvaluateManager rivalEvaluateManager = null;


        /// <summary>
        /// 評価の結果を受け取る
        /// </summary>
        /// <returns>得点の倍率</returns>
        public float ScoreRateCondition {
            // Nothing is cached here; each read goes to the calculator, so the multiplier reflects
            // the latest Calc, field and progress updates.
            get { return this.calculatorManager.ScoreRateCondition; }
        }


        /// <summary>
        /// 評価結果取得
        /// </summary>
        public ValdeNor.DanceBattle.Score.ScoreData GetResultData()
        {
            return this.calculatorManager.GetResultData();
        }

        /// <summary>
        /// 属性データリストを取得する
        /// </summary>
        /// <returns>属性データリスト</returns>
        public List<FieldAttributeData> FieldAttributeDataList { get { return this.calculatorManager.FieldAttributeDataList; } }

        /// <summary>
        /// 初期情報を設定する
        /// </summary>
        /// <param name="noteDataNum">ノートの数</param>
        public void SetBaseNoteScore(int noteDataNum)
        {
            // Only the note count is handed over; how it becomes a base score is decided inside
            // the calculator's Init.
            this.calculatorManager.Init(noteDataNum);
        }

        /// <summary>
        /// 属性データを除き、新しい属性を設定する
        /// </summary>
        /// <param name="fieldDataArray">属性バフ情報の配列</param>
        public void ResetFields(FieldAttributeData[] fieldDataArray)
        {
            // ResetFields and InitSetFields take the same array and differ only in which
            // calculator method receives it; what each one clears is decided there.
            this.calculatorManager.ResetFields(fieldDataArray);
        }

        /// <summary>
        /// 属性データを初期化、新しい属性を設定する
        /// </summary>
        /// <param name="fieldDataArray">属性バフ情報の配列</param>
        public void InitSetFields(FieldAttributeData[] fieldDataArray)
        {
            this.calculatorManager.InitSetFields(fieldDataArray);
        }

        /// <summary>
        /// The index is forwarded as-is, with no range check at this layer.
        /// </summary>
        public void SetFieldAttribute(int idx)
        {
            this.calculatorManager.SetFieldAttribute(idx);
        }

        /// <summary>
        /// Index and data reach the calculator unchanged, so any validation of either happens
        /// there.
        /// </summary>
        public void InsertFieldAttribute(int idx, FieldAttributeData data)
        {
            this.calculatorManager.InsertFieldAttribute(idx, data);
        }

        /// <summary>
        /// フィーバーゲージの経過時間を更新する
        /// </summary>
        /// <param name="elapsedTime">経過時間</param>
        public void UpdateProgress(float elapsedTime)
        {
            this.calculatorManager.UpdateProgress(elapsedTime);
        }

        /// <summary>
        /// スコアを計算する
        /// </summary>
        /// <param name="teamID">チームID</param>
        ///　<param name="evaluateType">評価をするタイプ</param>
        /// <param name="laneType">タップしたレーンのタイプ</param>
        public void Calc(TeamID teamID, EvaluateType evaluateType, NoteLaneType laneType)
        {
            // Team, judgement type and lane are forwarded together in one call, so a single tap
            // result is scored against the team given by teamID.
            this.calculatorManager.Calc(teamID, evaluateType, laneType);
        }

        /// <summary>
        /// チームのスコアを0にする
        /// </summary>
        /// <param name="teamID">チームID</param>
        public void ResetScore(TeamID teamID)
        {
            this.calculatorManager.ResetScore(teamID);
        }

        /// <summary>
        /// チームのコンボを0にする
        /// </summary>
        /// <param name="teamID">チームID</param>
        public void ResetCombo(TeamID teamID)
        {
            this.calculatorManager.ResetCombo(teamID);
        }

        /// <summary>
        /// レーンのアイコンを出現する
        /// </summary>
        public void ShowTapIcons()
        {
            // Only the player's tap manager fades its icons; ShowTapIcons and HideTapIcons never
            // touch the rival manager's icons.
            this.tapEvaluateManager.FadeInTapIcon();
        }

        /// <summary>
        /// レーンのアイコンを消す
        /// </summary>
        public void HideTapIcons()
        {
            this.tapEvaluateManager.FadeOutTapIcon();
        }

        /// <summary>
        /// レーンアイコンを強制隠し
        /// </summary>
        public void ForceHide()
        {
            // Unlike HideTapIcons this skips the fade and deactivates the player manager's
            // GameObject at once; the rival manager is left as it was.
            tapEvaluateManager.gameObject.SetActive(false);
        }

        /// <summary>
        /// 評価UIの初期化
        /// </summary>
        public void InitTapManager(NoteLaneSettingList laneSettings, bool isAuto)
        {
            // Both sides share the same lane settings; the player side follows isAuto, but the
            // rival side is always initialised with the auto flag set to true.
            this.tapEvaluateManager.Init(TeamID.Player, laneSettings, isAuto);
            this.rivalEvaluateManager.Init(TeamID.Rival, laneSettings, true);
        }

        /// <summary>
        /// 判定計算開始
        /// </summary>
        public void StartEvaluate()
        {
            // Player evaluation starts before rival evaluation within the same call.
            this.tapEvaluateManager.StartEvaluate();
            this.rivalEvaluateManager.StartEvaluate();
        } 

        /// <summary> 判定の対象にするノーツを入れる </summary>
        public void SetNoteToPlayer(NoteTimeStateEvent note)
        {
            // Player and rival targets are fed through separate setters, so each manager only
            // receives the notes passed to its own setter.
            this.tapEvaluateManager.SetTarget(note);
        }

        /// <summary> 判定の対象にするノーツを入れる </summary>
        public void SetNoteToRival(NoteTimeStateEvent note)
        {
            this.rivalEvaluateManager.SetTarget(note);
        }
    }
}
