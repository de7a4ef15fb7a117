/*
 * Owns the two per-team score calculators and drives the score-balance gauge and the
 * field-attribute progress bar for a dance battle. Init loads the score settings and passes them
 * to both calculators, then either runs a randomized dummy gauge when coming from story mode after
 * the tutorial, or drives the gauge from the real shown scores. InitSetFields must run before
 * ResetFields, UpdateProgress or SetFieldAttribute, because it creates the progress images and
 * layout values they read. Field-attribute changes are pushed both to the on-screen images and to
 * each calculator, so scoring uses the current attribute.
 */
using ValdeNor.DanceBattle.UI;
using ValdeNor.User;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle
{
    public class EvaluateCalculatorManager : MonoBehaviour
    {
        /// <summary>
        /// Player and rival calculators; each call here is routed to one of them by TeamID, and any
        /// value other than Player goes to the rival in ResetScore and ResetCombo.
        /// </summary>
        [SerializeField] private EvaluateCalculator playerCalculator;
        [SerializeField] private EvaluateCalculator rivalCalculator;
        [SerializeField] private RectTransform gaugeParent;                             // 属性ゲージ親
        [SerializeField] private Sprite[] attributeGaugeSprites;                        // 属性ゲージ
        [SerializeField] private Image attributeTypeImage;                              // フィールド属性種類
        [SerializeField] private Sprite[] typeSprites;                                  // 表示する属性と画像
        [SerializeField] private ScoreGauge scoreGauge;                                 // スコアゲージ
        [SerializeField] private Animator scoreGaugeAnimRight;                          // スコアゲージアニメーション(右)
        [SerializeField] private Animator scoreGaugeAnimLeft;                           // スコアゲージアニメーション(左)
        [SerializeField] private Animator scoreIndicatorAnimRight;                      // 点数矢印アニメーション(右)
        [SerializeField] private Animator scoreIndicatorAnimLeft;                       // 点数矢印アニメーション(左)
        private const string scoreGaugeAnimParam = "threshold";                         // ゲージアニメーションのパラメータ名
        private const string scoreSettingFileName = "DanceBattle/Evaluate/ScoreSetting";//パス相対が変わるため注意
        private FieldAttribute fieldAttribute = FieldAttribute.Active;                  // 現在のフィールド属性
        private ScoreSetting scoreSetting;                                              // スコア設定クラス
        private int fieldAttributeDataIndex;                                            // フィールド属性データのインデックス 
        private Dictionary<int, Image> progressGaugeList;                               // 進捗表示用リスト
        private List<FieldAttributeData> fieldDataList;                                 // フィールド属性データ
        private float width;                                                            // ゲージ横幅
        private float height;                                                           // ゲージ高さ
        private float totalSecs;                                                        // ゲージの長さ→楽曲の長さ
        private float offset;                                                           // ゲージの間隔はずし(HorizontalLayoutGroupのSpacingの値)
        private float widthRate;                                                        // 一秒あたりのゲージの伸び率
        /// <summary>
        /// Elapsed time at which the current attribute segment began; UpdateProgress subtracts it
        /// so each segment's width counts only from its own start.
        /// </summary>
        private float changeTime;


        private const float changeMinSecs = 1;// ダミーゲージの変化時間
        private const float changeMaxSecs = 3.5f;
        private const int defaultGaugeMinRate = 40; //最小1 最大99
        private const int defaultGaugeMaxRate = 60;
        private const int forceEndGaugeMinRate = 75;
        private const int forceEndGaugeMaxRate = 85;


        // 扱うフィールド属性リスト
        public List<FieldAttributeData> FieldAttributeDataList { get { return fieldDataList; } }

        // ジャストタッチの対象がプレイヤースコアならtrue
        public float ScoreRateCondition
        {
            // Returns 1 on a tie; otherwise the target team's score divided by the other team's,
            // e.g. player 300 vs rival 600 with the player targeted gives 0.5. When the divisor is
            // zero or negative the target's raw score is returned instead.
            get
            {
                int playerScore = playerCalculator.ScoreData.ResultScore;
                int rivalScore = rivalCalculator.ScoreData.ResultScore;

                if (playerScore == rivalScore) return 1;// 引き分け    

                if (DanceBattleUtility.DanceBattle.TargetTeamID == TeamID.Player)
                {
                    // プレイヤーが劣勢
                    return (0 >= rivalScore) ? playerScore : playerScore / (float)rivalScore;
                }
                else
                {
                    // ライバルが劣勢
                    return (0 >= playerScore) ? rivalScore : rivalScore / (float)playerScore;
                }
            }
        }

        // UI周り初期化処理
        public void Init(int noteSum)
        {
            // The scene held a gauge and a type sprite an attribute; blank where none were set.
            if (typeSprites.Length == 0) typeSprites = attributeGaugeSprites = new Sprite[Enum.GetValues(typeof(FieldAttribute)).Length];
            // ScoreSetting is initialized with the note count before either calculator receives
            // it, so both share one configured instance.
            scoreSetting = Resources.Load<ScoreSetting>(scoreSettingFileName);
            scoreSetting.Init(noteSum);
            playerCalculator.Init(scoreSetting, TeamID.Player);
            rivalCalculator.Init(scoreSetting, TeamID.Rival);

            // Story battles after the tutorial show a dummy gauge instead of real scores; every
            // other case uses the else branch below.
            if(DanceBattleUtility.DanceBattle.FromStory == true && User.User.IsTutorialEnd)
            {
                // ストーリーの時はゲージの進行状況をダミーで動かす                
                int currentRate = 50;
                float min = 1;
                float max = changeMaxSecs;

                float time = 0;
                int minRate = defaultGaugeMinRate;
                int maxRate = defaultGaugeMaxRate;
                bool forceWin = false;
                // The float Random.Range includes both ends, so each dummy change waits between 1
                // and 3.5 seconds.
                float changeSecs = UnityEngine.Random.Range(min, max);

                // Runs every frame once IsStartRP is true and completes when three seconds or less
                // remain, which freezes the gauge for the ending.
                this.UpdateAsObservable()
                 .Where(_ => DanceBattleUtility.DanceBattle != null && DanceBattleUtility.DanceBattle.IsStartRP.Value)
                 .TakeWhile(_ => (DanceBattleUtility.DanceBattle.LimitTime - DanceBattleUtility.DanceBattle.ElapsedTime) > 3)// 終了三秒前にはもうゲージを動かさない
                 .Subscribe(_ =>
                 {
                     // Time keeps accumulating while paused; the change simply fires on the first
                     // unpaused frame after the interval has passed.
                     time += Time.deltaTime;
                     if(!DanceBattleUtility.DanceBattle.IsPause && time > changeSecs)
                     {
                         changeSecs = UnityEngine.Random.Range(min, max);
                         // Draws a new rate from the current range; any range shift below applies
                         // only from the next change on.
                         DummyGaugeAction(currentRate, minRate, maxRate);
                         time = 0;
                         // Once forceWin is set it stays set, and each change moves the range by 5
                         // toward the winning side. For team 1, starting at 40–60, the range goes
                         // 45–65, 50–70, 55–75, 60–80, 65–85, then settles at 75–85.
                         if(forceWin)
                         {
                             if(DanceBattleUtility.DanceBattle.ForceWinTeamID == 1)
                             {
                                 if(forceEndGaugeMaxRate>maxRate && forceEndGaugeMinRate>minRate)
                                 {
                                     maxRate += 5;
                                     minRate += 5;
                                 }
                                 else
                                 {
                                     maxRate = forceEndGaugeMaxRate;
                                     minRate = forceEndGaugeMinRate;
                                 }
                             }else if(DanceBattleUtility.DanceBattle.ForceWinTeamID == 2)
                             {
                                 // For team 2, starting at 40–60, the range goes 35–55 through
                                 // 15–35, then settles at 15–25, so the gauge leans toward the
                                 // rival.
                                 if (maxRate>25 && minRate>15)
                                 {
                                     maxRate -= 5;
                                     minRate -= 5;
                                 }
                                 else
                                 {
                                     maxRate = 25;
                                     minRate = 15;
                                 }
                             }
                         }                         
                     }                                    


                     if(!forceWin && DanceBattleUtility.DanceBattle.ForceWinTeamID!=0)
                     {
                         // Forced-win mode starts when the forced winner has used its forced
                         // killer trick, or when fewer than 28 seconds remain, provided a
                         // ForceWinTeamID is set.
                         forceWin =
                             (DanceBattleUtility.DanceBattle.IsForcePlayerKillerTrick && (DanceBattleUtility.DanceBattle.PlayerForceKillerTrickData.Used == true && DanceBattleUtility.DanceBattle.ForceWinTeamID == 1))
                             || (DanceBattleUtility.DanceBattle.IsForceRivalKillerTrick && (DanceBattleUtility.DanceBattle.RivalForceKillerTrickData.Used == true && DanceBattleUtility.DanceBattle.ForceWinTeamID == 2))
                             ||(DanceBattleUtility.DanceBattle.LimitTime-DanceBattleUtility.DanceBattle.ElapsedTime<28);                                                                                    
                     }

                 })
                 .AddTo(gameObject);
            }
            else
            {
                // With the UI hidden, no gauge updates are wired up at all.
                if(!DanceBattleMain.ShowUI) return;

                // 現在のスコアを取得
                var playerScoreObservable = this.ObserveEveryValueChanged(_ => playerCalculator.ShowScore);
                var rivalScoreObservable = this.ObserveEveryValueChanged(_ => rivalCalculator.ShowScore);

                this.UpdateAsObservable()
                .Where(_ => DanceBattleUtility.DanceBattle != null && DanceBattleUtility.DanceBattle.IsStartRP.Value)
                .Take(1)// 歌開始直前くらいまで待つ
                .Subscribe(_ =>
                  {
                      // Precomputed reciprocal of the song length; the subscription starts only
                      // after IsStartRP, so LimitTime is read at song start.
                      float timeRate = 1f / DanceBattleUtility.DanceBattle.LimitTime;

                      int weight = 30;
                      int rate = 0;
                      float gaugeRate = 0f;
                      // ゲージの処理

                      playerScoreObservable.CombineLatest(rivalScoreObservable, (playerScore, rivalScore) => playerScore + rivalScore)
                                           .Subscribe(sum =>
                                           {
                                               // A sum of zero or less shows a centred gauge (value
                                               // 0, rate 50), which also avoids dividing by zero.
                                               if (sum > 0)
                                               {
                                                   // 楽曲開始から 「楽曲終了時間/scoreIndicatorAnimの開始位置」の和　をかけているのは
                                                   // 楽曲終了時にゲージが分かりづらくなることを防止するため
                                                   gaugeRate = (DanceBattleUtility.DanceBattle.ElapsedTime + weight) * timeRate;

                                                   if (gaugeRate > 1f) gaugeRate = 1f;

                                                   // The score difference over the total lies in -1..1
                                                   // and is then scaled by gaugeRate. For example,
                                                   // scores 600 and 400 at gaugeRate 0.5 give
                                                   // 200/1000·0.5 = 0.1.
                                                   scoreGauge.GaugeValue = (playerCalculator.ShowScore - rivalCalculator.ShowScore) * gaugeRate / sum;                                                

                                                   // The player's share as a whole percentage, e.g. 600
                                                   // of 1000 gives 60; it drives the animator
                                                   // threshold.
                                                   rate = (int)((float)playerCalculator.ShowScore / (float)sum * 100f);
                                               }
                                               else
                                               {
                                                   scoreGauge.GaugeValue = 0f;
                                                   rate = 50;
                                               }                                               
                                               SetGaugeAnim(rate);
                                           });
                  })
                .AddTo(gameObject);
            }                               

        }



        /// <summary>
        /// The incoming currentRate is replaced by a fresh draw. The int Random.Range excludes max,
        /// so 40–60 yields 40..59.
        /// </summary>
        void DummyGaugeAction(int currentRate,int min,int max)
        {
            currentRate = UnityEngine.Random.Range(min, max);
            SetGaugeAnim(currentRate);
            // Maps 0..100 onto -1..1 around 50: a rate of 75 gives 0.5 and 15 gives -0.7.
            float ratePer = (currentRate / 50f) - 1;//-1~1
            scoreGauge.GaugeValue = ratePer;            
        }
        

        /// <summary>
        /// Writes the same integer to the "threshold" parameter of all four animators, so both
        /// gauge halves and both arrows stay in step.
        /// </summary>
        void SetGaugeAnim(int rate)
        {            
            scoreGaugeAnimRight.SetInteger(scoreGaugeAnimParam, rate);
            scoreGaugeAnimLeft.SetInteger(scoreGaugeAnimParam, rate);
            scoreIndicatorAnimRight.SetInteger(scoreGaugeAnimParam, rate);
            scoreIndicatorAnimLeft.SetInteger(scoreGaugeAnimParam, rate);
        }


        // チームごとのスコアを取得
        public EvaluateCalculator Calculator(TeamID teamID) => teamID == TeamID.Player ? playerCalculator : rivalCalculator;

        // 結果画面に表示するスコア情報
        public Score.ScoreData GetResultData()
        {
            // A tie counts as a player result, since the difference is compared with >= 0.
            bool isResult = playerCalculator.ScoreData.ResultScore - rivalCalculator.ScoreData.ResultScore >= 0;

            // Combo count and evaluation data come only from the player calculator.
            return new Score.ScoreData(isResult, playerCalculator.ScoreData.ResultScore, rivalCalculator.ScoreData.ResultScore,
                                                 playerCalculator.MaxCombCount, playerCalculator.ScoreData.EvaluateData);
        }

        // フィールド属性の設定を行う
        public void ResetFields(FieldAttributeData[] fieldDataArray)
        {
            fieldAttributeDataIndex = 0;
            fieldDataList = new List<FieldAttributeData>(fieldDataArray);
            width = gaugeParent.sizeDelta.x;
            height = gaugeParent.sizeDelta.y;
            totalSecs = DanceBattleUtility.DanceBattle.LimitTime;
            offset = gaugeParent.GetComponent<HorizontalLayoutGroup>().spacing;
            // Pixels of bar per second of song, e.g. a width of 600 over 120 seconds gives 5.
            widthRate = width / totalSecs;
            changeTime = 0f;

            int length = progressGaugeList.Count;
            for (int i = 0; i < length; i++)
            {
                Image image = progressGaugeList[i];
                image.raycastTarget = false;
                image.type = Image.Type.Sliced;
                image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
                image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }
            // Everything downstream uses the first entry, so fieldDataArray must not be empty.
            fieldAttribute = fieldDataArray[fieldAttributeDataIndex].FieldAttribute;
            // An enum's GetHashCode returns its underlying value, so attribute value 1 selects
            // sprite index 0; attribute values are expected to start at 1 in sprite order.
            attributeTypeImage.sprite = typeSprites[fieldAttribute.GetHashCode() - 1];
            progressGaugeList[fieldAttributeDataIndex].sprite = attributeGaugeSprites[fieldAttribute.GetHashCode() - 1];
            progressGaugeList[fieldAttributeDataIndex].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            playerCalculator.SetFieldAttribute(fieldAttribute);
            rivalCalculator.SetFieldAttribute(fieldAttribute);
        }

        public void InitSetFields(FieldAttributeData[] fieldDataArray)
        {
            fieldAttributeDataIndex = 0;
            fieldDataList = new List<FieldAttributeData>(fieldDataArray);
            int length = fieldDataArray.Length;

            // ゲージオブジェクトの枠を用意(必要であれば)
            if (progressGaugeList == null || length > progressGaugeList.Count)
            {
                progressGaugeList = new Dictionary<int, Image>(length);
            }

            width = gaugeParent.sizeDelta.x;
            height = gaugeParent.sizeDelta.y;
            totalSecs = DanceBattleUtility.DanceBattle.LimitTime;
            offset = gaugeParent.GetComponent<HorizontalLayoutGroup>().spacing;
            widthRate = width / totalSecs;

            // ゲージを初期化
            for (int i = 0; i < length; i++)
            {
                // Each image is created at zero width and full height; it grows only when it
                // becomes the current segment and UpdateProgress runs.
                CreateImageObject(i);
            }
            fieldAttribute = fieldDataArray[fieldAttributeDataIndex].FieldAttribute;
            attributeTypeImage.sprite = typeSprites[fieldAttribute.GetHashCode() - 1];
            progressGaugeList[fieldAttributeDataIndex].sprite = attributeGaugeSprites[fieldAttribute.GetHashCode() - 1];
            progressGaugeList[fieldAttributeDataIndex].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

            playerCalculator.SetFieldAttribute(fieldAttribute);
            rivalCalculator.SetFieldAttribute(fieldAttribute);
        }

        // 属性ゲージ表示用のオブジェクトを生成
        private void CreateImageObject(int index)
        {
            // The name gets a two-digit index, e.g. ProgressGauge03. Passing false to SetParent
            // keeps the new object's local layout, so the HorizontalLayoutGroup places it.
            GameObject newObj = new GameObject(string.Format("ProgressGauge{0:D2}", index), typeof(Image));
            newObj.transform.SetParent(gaugeParent.transform, false);
            Image image = newObj.GetComponent<Image>();
            image.raycastTarget = false;
            image.type = Image.Type.Sliced;
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f);
            image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            progressGaugeList[index] = image;
        }

        // 現時点の進捗状況を示す表示の更新
        public void UpdateProgress(float elapsedTime)
        {
            // Once elapsed time passes LimitTime, the width is held at its song-end value. For
            // example, with changeTime 40, elapsed 60, a width rate of 5 and spacing 4, the width
            // is 20·5-4 = 96.
            if (DanceBattleUtility.DanceBattle.LimitTime >= elapsedTime)
                progressGaugeList[fieldAttributeDataIndex].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (elapsedTime - changeTime) * widthRate - offset);
            else
                progressGaugeList[fieldAttributeDataIndex].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (DanceBattleUtility.DanceBattle.LimitTime - changeTime) * widthRate - offset);
        }

        // フィールド属性のセット
        public void SetFieldAttribute(int idx)
        {
            fieldAttributeDataIndex = idx;
            // Reads from fieldDataList, so entries added through InsertFieldAttribute must be in
            // place before the matching index is set here.
            changeTime = fieldDataList[fieldAttributeDataIndex].ChangeTime;
            fieldAttribute = fieldDataList[fieldAttributeDataIndex].FieldAttribute;
            attributeTypeImage.sprite = typeSprites[fieldAttribute.GetHashCode() - 1];

            // 配列を超えたら属性ゲージ表示用オブジェクトを新規生成
            if (fieldAttributeDataIndex > progressGaugeList.Count - 1) CreateImageObject(fieldAttributeDataIndex);

            progressGaugeList[fieldAttributeDataIndex].sprite = attributeGaugeSprites[fieldAttribute.GetHashCode() - 1];
            progressGaugeList[fieldAttributeDataIndex].rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            // フィールド属性をそれぞれのスコアの計算クラスにセット
            playerCalculator.SetFieldAttribute(fieldAttribute);
            rivalCalculator.SetFieldAttribute(fieldAttribute);
        }

        // フィールド属性データのリストに指定した属性データを挿入
        public void InsertFieldAttribute(int idx, FieldAttributeData data) => fieldDataList.Insert(idx, data);

        // スコア計算
        public void Calc(TeamID teamID, Note.EvaluateType evaluateType, Note.NoteLaneType laneType)
        {
            // A TeamID that is neither Player nor Rival updates neither score.
            if (teamID == TeamID.Player) playerCalculator.UpdateScore(evaluateType, laneType);
            if (teamID == TeamID.Rival) rivalCalculator.UpdateScore(evaluateType, laneType);
        }

        // チームごとのスコアをリセット
        public void ResetScore(TeamID teamID)
        {
            if (teamID == TeamID.Player) playerCalculator.ResetScore();
            else rivalCalculator.ResetScore();
        }

        // チームのごとのコンボ数をリセット
        public void ResetCombo(TeamID teamID)
        {
            if (teamID == TeamID.Player) playerCalculator.ResetCombo();
            else rivalCalculator.ResetCombo();
        }

        // リストの初期化
        private void OnDestroy()
        {
            // The null-conditional guard covers a component destroyed before any field data was
            // set.
            fieldDataList?.Clear();
            fieldDataList = null;
        }
    }
}
