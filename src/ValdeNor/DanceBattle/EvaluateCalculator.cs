/*
 * Keeps one team's score and combo and drives the score and combo display. Init is called once;
 * SetFieldAttribute is called on each field change; UpdateScore is called for each judged note. In
 * UpdateScore, skill hooks may rewrite the judgement, the combo is counted, and a base value from
 * baseCalcDict is multiplied by several rates. During a killer trick, points go into a separate
 * killerTrickScore, which AddKillerTrickScoreToScore later moves into the main score, either at
 * once or in timed steps with an animation. Skill behaviour is injected through optional delegate
 * properties.
 */
using ValdeNor.DanceBattle.KillerTrick;
using ValdeNor.DanceBattle.Note;
using ValdeNor.DanceBattle.Score;
using ValdeNor.User;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// 判定時の演出や計算をコントロールするクラスです
    /// </summary>
    public class EvaluateCalculator : MonoBehaviour
    {
        [SerializeField]
        private Image handSign = default;
        [SerializeField]
        private NumberSpriteController scoreNumber = default;
        [SerializeField]
        private NumberSpriteController comboNumber = default;
        [SerializeField]
        private Animator comboAnim = default;
        [SerializeField]
        private Animator killerTrickScoreAnim = default;
        [SerializeField]
        private NumberSpriteController killerTrickScoreNumber = default;
        [SerializeField]
        private ParticleSystem particle = default;

        /// <summary>
        /// Combo state names are hashed in Init and played directly; countAnim is an Animator bool
        /// parameter that is switched on and off during the killer-trick tally.
        /// </summary>
        private const string comboInAnim = "Combo_in";
        private const string comboOutAnim = "Combo_out";
        private const string countAnim = "KTscoreAccounting";

        private ScoreSetting scoreSetting = null;
        /// <summary>
        /// The three rates start at 1 so they leave the score unchanged until a stage level or
        /// killer trick sets them.
        /// </summary>
        private float musicLevelRate = 1f;
        private float killerTrickRate = 1f;
        private float attributeMatchRate = 1f;
        /// <summary>
        /// A 1.3 multiplier applied to killer-trick score outside Fever, and again when the killer
        /// trick's attribute matches the field's attribute.
        /// </summary>
        private const float defaultKillerTrickRate = 1.3f;
        private const float defaultAttributeMatchRate = 1.3f;
        private GameScore scoreData = new GameScore();

        private FieldAttribute fieldAttribute = FieldAttribute.Active;

        [SerializeField]
        private float countUpSpeed = 0.15f;

        /// <summary>
        /// Base points looked up by field attribute and then lane; InitSetBaseScore picks the
        /// player or rival table by team.
        /// </summary>
        private Dictionary<FieldAttribute, Dictionary<NoteLaneType, float>> baseCalcDict;

        /// <summary>
        /// Points earned during a killer trick are held here, not in scoreData.Score, until
        /// AddKillerTrickScoreToScore moves them over.
        /// </summary>
        private float killerTrickScore;
        private string killerAfterLoop = "SE_DANCE_KILLER_AFTER_LOOP";

        public TeamID TeamID { get; private set; }
        public GameScore ScoreData => scoreData;
        /// <summary>
        /// Value currently shown by the counting number, which can lag behind scoreData while it
        /// counts up.
        /// </summary>
        public int ShowScore => scoreNumber.CurrentValue;
        public int MaxCombCount { get; private set; }
        public int ComboCount { get; private set; }

        /// <summary>
        /// Each team reads its own killer-trick flag, so the score of one side is diverted only
        /// while that side's own trick runs.
        /// </summary>
        private bool IsKillerTrick
        {
            get
            {
                if (TeamID == TeamID.Player)
                {
                    return DanceBattleMain.IsPlayerKillerTrick;
                }
                else
                {
                    return DanceBattleMain.IsRivalKillerTrick;
                }
            }
        }

        /// <summary>
        /// Activate hooks check whether a skill triggers, and InEffect hooks apply its effect; a
        /// null hook is skipped, and Release clears all six.
        /// </summary>
        public Action<int> ActivateInComboSkill { private get; set; } = null;
        public Action<EvaluateType> ActivateInChangeEvaluateSkill { private get; set; } = null;
        public Action ActivateInChangeAudienceSkill { private get; set; } = null;
        public Action<int> InEffectComboSkill { private get; set; } = null;
        public Func<EvaluateType, EvaluateType> InEffectChangeEvaluateSkill { private get; set; } = null;
        public Action<EvaluateType> InEffectNoteEvaluateBonus { private get; set; } = null;
        /// <summary>
        /// Recomputed from the combo count on every UpdateScore.
        /// </summary>
        private float currentComboBonusRate = 1f;

        /// <summary>
        /// 初期化 ゲームシーンの初めに一度呼ぶ
        /// </summary>
        public void Init(ScoreSetting scoreSetting, TeamID teamID)
        {
            TeamID = teamID;
            this.scoreSetting = scoreSetting;
            // Must come after TeamID is set, because InitSetBaseScore chooses the score table by
            // team.
            InitSetBaseScore();
            scoreNumber.SetCountUpSecond(countUpSpeed);

            // In a story battle after the tutorial, the hand sign and score number are hidden and
            // no score display subscription is made.
            if (DanceBattleUtility.DanceBattle.FromStory && User.User.IsTutorialEnd)
            {
                handSign.gameObject.SetActive(false);
                scoreNumber.gameObject.SetActive(false);
            }
            else
            {
                // Whenever Score changes, the display counts up to scoreData.ResultScore rather
                // than to Score itself.
                this.ObserveEveryValueChanged(_ => scoreData.Score)
                    .Subscribe(_ =>
                    {
                        scoreNumber.CountUp((int)scoreData.ResultScore);
                    });
            }

            if (TeamID == TeamID.Player)
            {
                if (!DanceBattleUtility.DanceBattle.FromStory || !User.User.IsTutorialEnd)
                {
                    int inHash = Animator.StringToHash(comboInAnim);
                    int outHash = Animator.StringToHash(comboOutAnim);

                    // show makes the combo-in animation play once per streak, while combo-out
                    // plays on every count of 1 or less, including the initial 0.
                    bool show = false;

                    comboNumber.Parent.SetActive(true);
                    this.ObserveEveryValueChanged(_ => ComboCount)
                        .Subscribe(cnt =>
                        {
                            // A combo of 1 shows nothing; at 2 the number appears and combo-in
                            // plays; at 3, 4 and above only the number updates; a miss that drops
                            // the count to 0 plays combo-out.
                            if (cnt > 1)
                            {
                                comboNumber.SetSprite(cnt, false, false);
                                if (!show)
                                {
                                    comboAnim.Play(inHash);
                                    show = true;
                                }
                            }
                            else
                            {
                                comboAnim.Play(outHash);
                                show = false;
                            }
                        })
                        .AddTo(gameObject);
                }
                else
                {
                    comboNumber.Parent.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 計算に使うステータスの初期化
        /// </summary>
        private void InitSetBaseScore()
        {
            var stageLevel = DanceBattleUtility.DanceBattle.StageData.MusicLevel; // ステージの難易度を取得
            // Converts the stage's music level into a multiplier that applies to every note's
            // score.
            musicLevelRate = scoreSetting.GetMusicLevelRate(stageLevel); // ステージ難易度

            switch (TeamID)
            {
                case TeamID.Player:
                    baseCalcDict = DanceBattleUtility.DanceBattle.StageData.PlayerBaseCalcDict;//辞書の初期化                                
                    break;
                // Any team other than the player uses the rival table.
                default:
                    baseCalcDict = DanceBattleUtility.DanceBattle.StageData.RivalBaseCalcDict;//辞書の初期化                    
                    break;
            }
        }

        /// <summary>
        /// フィールドに掛かっている属性を判定する
        /// フィールドにチェンジしたタイミング時に呼ばれる。
        /// </summary>
        public void SetFieldAttribute(FieldAttribute attribute)
        {
            fieldAttribute = attribute;

            //オーディエンスのアビリティ発動判定
            OnCheckActivateChangeAudienceSkill();

            //属性の一致判定。属性が一致した時はボーナスが入る

            var killerTrick = TeamID == TeamID.Player ? DanceBattleUtility.DanceBattle.KillerTrick : DanceBattleUtility.DanceBattle.RivalKillerTrick;

            
            if (killerTrick != null)
            {
                

                // The two enums are compared by their integer values, so matching attributes must
                // share the same number in both.
                if ((int)killerTrick.KillerTrickAttribute == (int)fieldAttribute)
                {
                    attributeMatchRate = defaultAttributeMatchRate;
                }
                else
                {
                    attributeMatchRate = 1f;
                }

                // フィーバーの時は、キラートリックの補正がかからない
                if (fieldAttribute != FieldAttribute.Fever)
                {
                    // キラートリック補正係数。キラートリック中はスコアの計算で補正が入る
                    killerTrickRate = defaultKillerTrickRate;
                }
                else
                {                    
                    killerTrickRate = 1f;
                }
            }
            else
            {
                attributeMatchRate = 1f;
            }
        }

        /// <summary>
        /// スコアの更新
        /// </summary>
        public void UpdateScore(EvaluateType evaluateType, NoteLaneType laneType)
        {
            //評価アビリティの発動チェック
            OnCheckActivateEvaluateSkill(evaluateType);

            //評価アビリティの判定有効化
            evaluateType = OnEffectiveEvaluateSkill(evaluateType);

            //コンボのカウントと判定有効アビリティの適応
            CountCombo(evaluateType);

            //コンボボーナス
            currentComboBonusRate = scoreSetting.GetComboBonusRate(ComboCount);
            //評価補正わり
            var noteRate = scoreSetting.GetEvaluateNoteRate(evaluateType);

            // キラートリック中はスコアに乗る（キラートリック中はキラートリック中の値で計算し、加強レンジ表示の計算に使う）
            if (IsKillerTrick)
            {
                // Recomputes the same rates as SetFieldAttribute on each killer-trick note, so a
                // field change during a trick is picked up.
                var killerTrick = TeamID == TeamID.Player ? DanceBattleUtility.DanceBattle.KillerTrick : DanceBattleUtility.DanceBattle.RivalKillerTrick;

                if (killerTrick != null && (int)killerTrick.KillerTrickAttribute == (int)fieldAttribute)
                {
                    attributeMatchRate = defaultAttributeMatchRate;
                }
                else
                {
                    attributeMatchRate = 1f;
                }

                // フィーバーの時は、キラートリックの補正がかからない
                if (fieldAttribute != FieldAttribute.Fever)
                {
                    // キラートリック補正係数。キラートリック中はスコアの計算で補正が入る
                    killerTrickRate = defaultKillerTrickRate;
                }
                else
                {
                    killerTrickRate = 1f;
                }

                //スコアの上昇処理                
                AddScore(baseCalcDict[fieldAttribute][laneType] * musicLevelRate * noteRate * currentComboBonusRate * killerTrickRate * attributeMatchRate);
            }
            else
            {
                // Outside a killer trick the same example gives 100 × 1.2 × 1 × 1.1 = 132, added
                // straight to the score.
                AddScore(baseCalcDict[fieldAttribute][laneType] * musicLevelRate * noteRate * currentComboBonusRate);
            }

            //スコア上昇ボーナスアビリティの有効化
            OnEffectiveScoreBonusSkill(evaluateType);

            //判定のカウント
            if (TeamID == TeamID.Player)
            {
                // Only the player's judgements are cached, after any skill has rewritten them.
                scoreData.EvaluateData.CacheEvaluate(evaluateType);
            }
        }

        /// <summary>
        /// コンボをカウントする
        /// </summary>
        private void CountCombo(EvaluateType evaluateType)
        {
            //ミスした時はコンボに反映させない
            if (evaluateType != EvaluateType.Miss)
            {
                // Counted before the combo bonus is looked up, so the first hit of a streak is
                // scored with count 1; combo skill hooks run only on hits that are not misses.
                ComboCount++;

                if (ComboCount > MaxCombCount)
                {
                    MaxCombCount = ComboCount;
                }

                //コンボを起動条件に持つアビリティの発動判定
                OnCheckActivateComboSkill(ComboCount);

                //コンボ有効アビリティの有効化
                OnEffectiveComboSkill(ComboCount);
            }
            else
            {
                ComboCount = 0;
            }
        }

        /// <summary>
        /// スコアを加算する
        /// </summary>
        public void AddScore(float value)
        {
            // Decided when the call is made: during the team's own killer trick the points are
            // held back, and otherwise they go straight into the score.
            if (IsKillerTrick)
            {
                AddKillerTrickScore(value);
            }
            else
            {
                scoreData.Score += value;
            }
        }

        /// <summary>
        /// スコアを初期化する
        /// </summary>
        public void ResetScore()
        {
            // Clears only the main score; killerTrickScore and the combo are left as they are.
            scoreData.Score = 0;
        }

        /// <summary>
        /// コンボを初期化する
        /// </summary>
        public void ResetCombo()
        {
            ComboCount = 0;
        }

        /// <summary>
        /// キラートリック中に加算されたスコアをキラートリック終了時にスコアに加算する
        /// </summary>
        public void AddKillerTrickScoreToScore()
        {
            // Returns without moving anything when the UI is hidden or the battle comes from
            // story, so killerTrickScore stays held.
            if (!DanceBattleMain.ShowUI || DanceBattleUtility.DanceBattle.FromStory)
            {
                return;
            }

            //プレイヤーのキラーであればスコアを即時に足す。そうでなければ演出
            if (DanceBattleUtility.DanceBattle.IsShowPlayerKillerTrick)
            {
                // When the player's killer trick is the one shown, the held points are added at
                // once.
                scoreData.Score += killerTrickScore;
                killerTrickScore = 0;
            }
            else
            {
                float temp = killerTrickScore;

                // The step is fixed at 20% of the starting amount, so 1000 is paid out as 200
                // every 0.4 s over five steps.
                float rate = temp * 0.2f;//一回で加算されるスコアの割合

                //スコア演出に必要なオブジェクトを有効化とセット
                killerTrickScoreNumber.SetSprite((int)killerTrickScore);
                killerTrickScoreAnim.gameObject.SetActive(true);
                killerTrickScoreAnim.SetBool(countAnim, true);
                particle.gameObject.SetActive(true);

                // time and startTime are shared by three chained stages, and next1 and next2 open
                // the second and third stages.
                float time = 0f;
                float startTime = DanceBattleUtility.DanceBattle.ElapsedTime;
                bool next1 = false;
                bool next2 = false;

                int currentHash = 0;
                float pauseTime = 0f;

                // The loop sound starts with the tally and is stopped in the second stage.
                var loopSeInfo = CRI.Adx2.SoundManager.PlaySe(killerAfterLoop);

                //0.4秒定期に20%ずつ加算する
                this.UpdateAsObservable()
                    .TakeWhile(_ => temp > 0f)
                    .Do(_ =>
                    {
                        time = DanceBattleUtility.DanceBattle.ElapsedTime - startTime;

                        if (time > 0.4f)
                        {
                            // Float subtraction can leave a tiny positive remainder, which costs
                            // one extra step; each step is capped at the amount still held.
                            float step = Mathf.Min(rate, temp);
                            temp -= step;
                            scoreData.Score += step;

                            time = 0f;
                            startTime = DanceBattleUtility.DanceBattle.ElapsedTime;
                            // The display shows the amount still held, truncated to an integer.
                            killerTrickScoreNumber.CountUp(temp > 0f ? (int)temp : 0);

                            particle.Play(true);
                        }

                        // While paused, each frame saves the animator state and pauses the
                        // particles and sound; after unpausing, a still-paused particle system is
                        // the signal to resume everything from the saved point.
                        if (DanceBattleUtility.DanceBattle.IsPause)
                        {
                            var state = killerTrickScoreAnim.GetCurrentAnimatorStateInfo(0);

                            currentHash = state.fullPathHash;
                            pauseTime = state.normalizedTime;
                            killerTrickScoreAnim.StopPlayback();

                            particle.Pause(true);
                            CRI.Adx2.SoundManager.Pause(loopSeInfo);
                        }
                        else if (!DanceBattleUtility.DanceBattle.IsPause && particle.isPaused)
                        {
                            particle.Play();
                            killerTrickScoreAnim.Play(currentHash, 0, pauseTime);
                            CRI.Adx2.SoundManager.Resume(loopSeInfo);
                        }
                    },
                    () =>
                    {
                        // Runs once the held amount reaches zero: shows 0, restarts the timer, and
                        // opens the second stage.
                        time = 0f;
                        killerTrickScoreNumber.CountUp(0);
                        startTime = DanceBattleUtility.DanceBattle.ElapsedTime;
                        next1 = true;
                    })
                    .ContinueWith(_ =>
                    {
                        // The second stage lasts until 0.4 s of battle time has passed since the
                        // tally finished.
                        return this.UpdateAsObservable()
                                    .Where(__ => next1)
                                    .TakeWhile(__ => .4f > time);
                    })
                    //0.4秒後にループSEを止める
                    .Do(_ =>
                    {
                        time = DanceBattleUtility.DanceBattle.ElapsedTime - startTime;
                    },
                    () =>
                    {
                        // Stops the loop sound 0.4 s after the tally ends and opens the third
                        // stage.
                        time = 0f;
                        startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                        CRI.Adx2.SoundManager.Stop(loopSeInfo);
                        next2 = true;
                    })
                    .ContinueWith(_ =>
                    {
                        return this.UpdateAsObservable()
                                    .Where(__ => next2)
                                    .TakeWhile(__ => .4f > time);
                    })
                    //0.4秒後にアニメーションと演出用パーティクルを止める
                    .Subscribe(_ =>
                    {
                        time = DanceBattleUtility.DanceBattle.ElapsedTime - startTime;
                    },
                    () =>
                    {
                        // After another 0.4 s the animation flag is cleared, the particles are
                        // hidden and the held score is zeroed; the score object itself disappears
                        // 0.3 s later.
                        time = 0f;
                        killerTrickScoreAnim.SetBool(countAnim, false);
                        particle.gameObject.SetActive(false);
                        killerTrickScore = 0f;
                        //0.3秒後に消す
                        Observable.Timer(TimeSpan.FromSeconds(.3f))
                        .Subscribe(__ =>
                        {
                            killerTrickScoreAnim.gameObject.SetActive(false);
                        });
                    })
                    .AddTo(gameObject);
            }
        }

        /// <summary>
        /// 加算スコアは、キラートリック中加算される
        /// </summary>
        public void AddKillerTrickScore(float addScore)
        {
            // Only accumulates; nothing reaches the main score until AddKillerTrickScoreToScore
            // runs.
            killerTrickScore += addScore;
        }

        /// <summary>
        /// 評価を起点に発動するアビリティの発動チェック
        /// </summary>
        private void OnCheckActivateEvaluateSkill(EvaluateType evaluateType)
        {
            if (ActivateInChangeEvaluateSkill != null)
            {
                ActivateInChangeEvaluateSkill.Invoke(evaluateType);
            }
        }

        /// <summary>
        /// 評価を起点に発動するアビリティの評価の変更処理の適応
        /// </summary>
        private EvaluateType OnEffectiveEvaluateSkill(EvaluateType evaluateType)
        {
            if (InEffectChangeEvaluateSkill != null)
            {
                // The value returned by the hook replaces the judgement for the rest of
                // UpdateScore.
                return InEffectChangeEvaluateSkill.Invoke(evaluateType);
            }

            return evaluateType;
        }

        /// <summary>
        /// コンボ数を起点に発動するアビリティの発動チェック
        /// </summary>
        private void OnCheckActivateComboSkill(int comboCount)
        {
            if (ActivateInComboSkill != null)
            {
                // Passes the ComboCount property, which at both call sites equals the argument.
                ActivateInComboSkill.Invoke(ComboCount);
            }
        }

        /// <summary>
        /// コンボ数を起点に発動するアビリティの有効化
        /// </summary>
        private void OnEffectiveComboSkill(int comboCount)
        {
            if (InEffectComboSkill != null)
            {
                InEffectComboSkill.Invoke(ComboCount);
            }
        }

        /// <summary>
        /// オーディエンスを起点に発動するアビリティの発動チェック
        /// </summary>
        private void OnCheckActivateChangeAudienceSkill()
        {
            if (ActivateInChangeAudienceSkill != null)
            {
                ActivateInChangeAudienceSkill.Invoke();
            }
        }

        /// <summary>
        /// スコア上昇ボーナスを起点に発動するアビリティの有効化
        /// </summary>
        private void OnEffectiveScoreBonusSkill(EvaluateType evaluateType)
        {
            if (InEffectNoteEvaluateBonus != null)
            {
                InEffectNoteEvaluateBonus.Invoke(evaluateType);
            }
        }

        /// <summary>
        /// 判定処理リリース
        /// </summary>
        public void Release()
        {
            // After this, ScoreData returns null and all skill hooks are gone.
            scoreSetting = null;
            scoreData = null;
            baseCalcDict = null;

            ActivateInChangeEvaluateSkill = null;
            ActivateInComboSkill = null;
            ActivateInChangeAudienceSkill = null;

            InEffectComboSkill = null;
            InEffectChangeEvaluateSkill = null;
            InEffectNoteEvaluateBonus = null;
        }

        private void OnDestroy()
        {
            // Destroying the object releases its data and hooks through Release.
            Release();
        }
    }
}
