/*
 * Runs the killer-trick partner selection cut-in in a dance battle. Init loads cut-in sprites for
 * the player actors and, when the stage has a rival killer trick, for three rival faces, setting
 * IsInit once all load callbacks have reported. Set picks the two candidate partners, registers a
 * default actor set and hooks tap handlers. PlayCutinAnimation then chains UniRx per-frame streams
 * that scrub the Animator by battle time through the In, countdown and decide stages, then the
 * common or rival-booking stages. The shared fields startTime, currentTimeRate and currentState
 * carry timing between stages, so each stage resets them before playing its next state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using CRI.Adx2;
using System;
using ValdeNor.User;
using ValdeNor.Card;
using VELBEVEX.AssetBundle;
using CommonEnums;

namespace ValdeNor.DanceBattle.KillerTrick
{
    /// <summary>
    /// キラートリック相方選択UI
    /// </summary>
    public class KillerTrickSelectPartner : MonoBehaviour
    {
        /// <summary>
        /// キラートリック相方選択できる時間
        /// </summary>
        private const int killerTrickSelectTime = 3;

        /// <summary>Animator</summary>
        [SerializeField] private Animator animator;

        /// <summary>選ばれた画像(invoker)</summary>
        [SerializeField] private KillerTrickSpriteSetter[] faces = new KillerTrickSpriteSetter[3];

        /// <summary>キラートリック名前</summary>
        [SerializeField] private Text killerTrickName;

        /// <summary>相手画像</summary>
        [SerializeField] private KillerTrickSpriteSetter[] rivalFaces = new KillerTrickSpriteSetter[3];

        /// <summary>Player属性アイコン</summary>
        [SerializeField] private Image playerAttrIcon;

        /// <summary>Player属性背景</summary>
        [SerializeField] private Image playerAttrBG;

        /// <summary>相手属性アイコン</summary>
        [SerializeField] private Image rivalAttrIcon;

        /// <summary>相手属性背景</summary>
        [SerializeField] private Image rivalAttrBG;

        /// <summary>属性アイコン画像</summary>
        [SerializeField] private Sprite[] attrIconSprites = new Sprite[3];

        /// <summary>属性背景画像</summary>
        [SerializeField] private Sprite[] attrBGSprites = new Sprite[3];

        /// <summary>カウント数字</summary>
        [SerializeField] private Image countImage;

        /// <summary>カウント数字画像</summary>
        [SerializeField] private Sprite[] countSprites = new Sprite[killerTrickSelectTime];

        /// <summary>選択したキラートリックID</summary>
        private int selectKillerTrickID = -1;

        /// <summary>アクター</summary>
        private DanceBattleActor[] actors;

        /// <summary>使っているポジションの画像</summary>
        private Sprite[] positionSprites;

        /// <summary>デフォルトのインデックス</summary>
        private int[] defaultIndexes;

        /// <summary>IdleアニメーションHash</summary>
        private int idleAnimHash = -1;

        /// <summary>In(ShortHash)</summary>
        private int inAnimShortHash = -1;

        /// <summary>1人目の方をタッチしてる</summary>
        private int tapAnimAHash = -1;

        /// <summary>2人目の方をタッチしてる</summary>
        private int tapAnimBHash = -1;

        /// <summary>1人目の方を決定した</summary>
        private int decideAnimAHash = -1;

        /// <summary>2人目の方を決定した</summary>
        private int decideAnimBHash = -1;

        /// <summary>2人Aパターン変身AnimationHash</summary>
        private int transDuoAHash = -1;

        /// <summary>3人Aパターン変身AnimationHash</summary>
        private int transTrioAHash = -1;

        /// <summary>2人Bパターン変身AnimationHash</summary>
        private int transDuoBHash = -1;

        /// <summary>3人Bパターン変身AnimationHash</summary>
        private int transTrioBHash = -1;

        /// <summary>Waitアニメーションハッシュ</summary>
        private int waitRivalHash = -1;

        /// <summary>相手が登場アニメーションハッシュ</summary>
        private int appearRivalDuoAHash = -1;
        /// <summary>相手が登場アニメーションハッシュ</summary>
        private int appearRivalTrioAHash = -1;
        /// <summary>相手が登場アニメーションハッシュ</summary>
        private int appearRivalDuoBHash = -1;
        /// <summary>相手が登場アニメーションハッシュ</summary>
        private int appearRivalTrioBHash = -1;

        /// <summary>属性で勝ったのハッシュ</summary>
        private int judgeAttrWinHash = -1;

        /// <summary>属性で勝ち負けなしのハッシュ</summary>
        private int judgeAttrDrawHash = -1;

        /// <summary>属性で負けたのハッシュ</summary>
        private int judgeAttrLoseHash = -1;

        /// <summary>キラートリック名がIN</summary>
        private int ktNameInHash = -1;

        /// <summary>キラートリック名がPlayingに移行したアニメーションハッシュ</summary>
        private int playingAnimHash = -1;

        /// <summary>凱旋演出ハッシュ</summary>
        private int resultAnimHash = -1;

        /// <summary>決定アニメーション</summary>
        private int decideAnimHash = -1;

        /// <summary>現在のステート</summary>
        private AnimatorStateInfo currentState;

        /// <summary>開始時間</summary>
        private float startTime = 0f;

        /// <summary>現在の時間の割合</summary>
        private float currentTimeRate = -1f;

        /// <summary>現在の全体時間</summary>
        private float currentFullTime = 0f;

        /// <summary>終わったイベント</summary>
        Action endEvent;

        /// <summary>InAnimationが終わったかどうか</summary>
        bool isInAnimEnd = false;

        /// <summary>選択変わったか</summary>
        bool selectChange = false;

        /// <summary>Aが選ばれたのか</summary>
        bool isSelectA = false;

        /// <summary>Bが選ばれたのか</summary>
        bool isSelectB = false;

        /// <summary>状態購読</summary>
        IDisposable stateDisposable;

        /// <summary>キラートリック決定SE</summary>
        private const string selectSELabel = "SE_DANCE_KILLER_PARTNER_TOUCH";

        /// <summary>決定したのか</summary>
        public bool IsDecide { get; private set; }

        //初期化したのか
        public bool IsInit { get; private set; }

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Init(DanceBattleActor[] actors)
        {
            //スプライト配列が無い場合作成する
            if (positionSprites == null || positionSprites.Length == 0)
                this.positionSprites = new Sprite[actors.Length];

            // Keeps a reference to the caller's array, not a copy, so the element clearing in
            // OnDestroy writes into that same array.
            this.actors = actors;

            //ハッシュ計算
            idleAnimHash = Animator.StringToHash("Idle");
            // These are hashes of short state names, which is what the stream filters compare
            // against AnimatorStateInfo.shortNameHash.
            inAnimShortHash = Animator.StringToHash("In");
            tapAnimAHash = Animator.StringToHash("TapOnCutInA");
            tapAnimBHash = Animator.StringToHash("TapOnCutInB");
            decideAnimAHash = Animator.StringToHash("DecideOnCutIn_A");
            decideAnimBHash = Animator.StringToHash("DecideOnCutIn_B");
            transDuoAHash = Animator.StringToHash("TransForm_DuoA");
            transTrioAHash = Animator.StringToHash("TransForm_TrioA");
            transDuoBHash = Animator.StringToHash("TransForm_DuoB");
            transTrioBHash = Animator.StringToHash("TransForm_TrioB");
            waitRivalHash = Animator.StringToHash("WaitRival");
            appearRivalDuoAHash = Animator.StringToHash("AppearRival_DuoA");
            appearRivalTrioAHash = Animator.StringToHash("AppearRival_TrioA");
            appearRivalDuoBHash = Animator.StringToHash("AppearRival_DuoB");
            appearRivalTrioBHash = Animator.StringToHash("AppearRival_TrioB");
            judgeAttrWinHash = Animator.StringToHash("JudgeAttrWin");
            judgeAttrDrawHash = Animator.StringToHash("JudgeAttrDraw");
            judgeAttrLoseHash = Animator.StringToHash("JudgeAttrLose");
            ktNameInHash = Animator.StringToHash("KtNameIn");
            playingAnimHash = Animator.StringToHash("Playing");
            resultAnimHash = Animator.StringToHash("Result");

            // Counts finished sprite loads across all the callbacks below. The closures share this
            // local, and the watcher at the end of Init compares it with the expected total.
            int loadNum = 0;

            // The loop bound is positionSprites.Length, which keeps its size from the first Init
            // because the array is only allocated when missing or empty. Each iteration requests
            // the actor's default cut-in resource.
            for (var i = 0; i < positionSprites.Length; i++)
            {
                // Copies the loop variable so each callback, which can run after the loop has
                // moved on, writes its own slot rather than the last value of i.
                int index = i;

                //スプライトを取得
                CardManager.Instance.GetCardResourceData(this.actors[i].CardData.CardID,
                                                         CardResourceType.Default,
                                                         this.actors[i].CardData.IsIllustChanged,
                                                         (data) =>
                                                         {
                                                             // The slot index matches the actor's position, which
                                                             // Set later reads by generator and receiver index.
                                                             positionSprites[index] = data.SpriteCutin;

                                                             // Each load adds one, so a load that never calls
                                                             // back leaves IsInit false.
                                                             ++loadNum;
                                                         });
            }

            //リバルキラートリックがあるかどうか
            bool useRivalKillerTrick = DanceBattleUtility.DanceBattle.StageData.UseRivalKillerTrick;

            // With a rival killer trick, exactly three more loads start: the generator and partner
            // faces, then the face of the remaining member. These fill rivalFaces 0, 1 and 2 in
            // that order.
            if (useRivalKillerTrick)
            {
                //対戦相手データ
                DanceBattleTeamDeck teamDeck = DanceBattleUtility.DanceBattle.StageData.RivalTeamDeck;

                //リバルキラートリック
                RivalKillerTrick rivalKillerTrick = KillerTrickMaster.GetRivalKillerTrick();

                #region リバルキラートリック成立者と相方
                //リバルキラートリック成立者
                DanceBattleActor rivalGeneratorCharacter = teamDeck.Actors.First(actor => actor.CharacterID == rivalKillerTrick.GeneratorID);

                // Before the tutorial ends, the generator and partner faces come from the tutorial
                // asset bundle instead of card data. Both paths add one to loadNum per face, so
                // the expected total stays the same.
                if (ValdeNor.User.User.IsTutorialEnd)
                {
                    //スプライトを取得
                    CardManager.Instance.GetCardResourceData(rivalGeneratorCharacter.CardData.CardID,
                                                         CardResourceType.Default,
                                                         rivalGeneratorCharacter.CardData.IsIllustChanged,
                                                         (data) =>
                                                         {
                                                             rivalFaces[0].SetSprite(data.SpriteCutin);

                                                             ++loadNum;
                                                         });

                    //リバルキラートリック相方
                    DanceBattleActor rivalMainPartnerCharacter = teamDeck.Actors.First(actor => actor.CharacterID == rivalKillerTrick.PartnerID);

                    //スプライトを取得
                    CardManager.Instance.GetCardResourceData(rivalMainPartnerCharacter.CardData.CardID,
                                                         CardResourceType.Default,
                                                         rivalMainPartnerCharacter.CardData.IsIllustChanged,
                                                         (data) =>
                                                         {
                                                             // Slot 1 is the rival's partner, and slot 0 above is
                                                             // the rival generator.
                                                             rivalFaces[1].SetSprite(data.SpriteCutin);

                                                             ++loadNum;
                                                         });
                }
                else
                {
                    //スプライトを取得
                    AssetLoader.LoadAsObservable<Sprite>("tutorial/tutorialbattle", "tucutin_ch97")
                              .Subscribe((sprite) =>
                              {
                                  // These are fixed tutorial sprites for slots 0 and 1. Each load
                                  // counts like the card path does.
                                  rivalFaces[0].SetSprite(sprite);

                                  ++loadNum;
                              });

                    //スプライトを取得
                    AssetLoader.LoadAsObservable<Sprite>("tutorial/tutorialbattle", "tucutin_ch98")
                              .Subscribe((sprite) =>
                              {
                                  rivalFaces[1].SetSprite(sprite);

                                  ++loadNum;
                              });
                }
                #endregion

                #region リバルキラートリック悪ノリ
                //リバルキラートリック悪ノリ
                DanceBattleActor rivalAkunoriCharacter = teamDeck.Actors.First(actor => actor.CharacterID != rivalKillerTrick.GeneratorID &&
                                                                                        actor.CharacterID != rivalKillerTrick.PartnerID);

                //スプライトを取得
                CardManager.Instance.GetCardResourceData(rivalAkunoriCharacter.CardData.CardID,
                                                     CardResourceType.Default,
                                                     rivalAkunoriCharacter.CardData.IsIllustChanged,
                                                     (data) =>
                                                     {
                                                         // Slot 2 takes the first rival actor that is neither
                                                         // the generator nor the partner. First throws if no
                                                         // such actor exists, so this branch needs a third
                                                         // rival character.
                                                         rivalFaces[2].SetSprite(data.SpriteCutin);

                                                         ++loadNum;
                                                     });
                #endregion
            }

            // Polls loadNum every frame and fires once when it reaches the expected total. With a
            // rival trick that total is the actor slots plus rivalFaces.Length; otherwise it is
            // the actor slots alone. Example: three actors with a rival trick need 3 + 3 = 6
            // callbacks before IsInit turns true. AddTo ties the watcher's lifetime to this
            // GameObject.
            this.ObserveEveryValueChanged(_ => loadNum)
                .Where(_ => (useRivalKillerTrick && loadNum == (positionSprites.Length + rivalFaces.Length) ||
                            (!useRivalKillerTrick && loadNum == positionSprites.Length)))
                .Take(1)
                .Subscribe(_ =>
                {
                    // IsInit is only set here, after every counted load has arrived.
                    IsInit = true;

                }).AddTo(gameObject);
        }

        /// <summary>
        /// キラートリックの選択
        /// </summary>
        /// <param name="killerTrickID">キラートリックID</param>
        /// <param name="generatorIndex">キラートリック成立者</param>
        /// <param name="mainPartnerIndex">メインパートナー(登場させる人)</param>
        public void Set(int killerTrickID, int generatorIndex, int mainPartnerIndex = -1)
        {
            // Stored for Decide, which recomputes the actor count for this same trick when a
            // partner is tapped.
            this.selectKillerTrickID = killerTrickID;

            // IsDecide and isInAnimEnd are reset so the countdown and tap guards start fresh for
            // this selection. Taps are ignored until the In animation ends.
            IsDecide = false;

            isInAnimEnd = false;

            // The receivers are the two positions other than the generator, and receiver1 is
            // always the lower one: 0 gives (1, 2), 1 gives (0, 2) and 2 gives (0, 1). Any other
            // index leaves both at -1.
            int receiver1 = -1;
            int receiver2 = -1;

            #region 受け手決定
            if (generatorIndex == 0)
            {
                receiver1 = 1;
                receiver2 = 2;
            }
            else if (generatorIndex == 1)
            {
                receiver1 = 0;
                receiver2 = 2;
            }
            else if (generatorIndex == 2)
            {
                receiver1 = 0;
                receiver2 = 1;
            }
            #endregion

            // The number of actors this trick uses for the player team, which sizes the index
            // array that SetActorIndexes fills.
            int num = KillerTrickMaster.ActorNum(this.selectKillerTrickID, TeamID.Player, CommonEnums.CharacterID.Sora);

            defaultIndexes = new int[num];

            //メインパートナー
            int main;

            #region メインパートナー決定
            // A main partner passed in by the caller is used as is; otherwise one of the two
            // receivers is chosen at random.
            if (mainPartnerIndex != -1)
            {
                main = mainPartnerIndex;
            }
            else
            {
                // The int overload of Random.Range excludes 9999, so values run from 0 to 9998.
                // Even picks receiver1 and odd picks receiver2, which gives odds of 5000 to 4999.
                main = UnityEngine.Random.Range(0, 9999) % 2 == 0 ? receiver1 : receiver2;
            }
            #endregion

            // Fills defaultIndexes through ref from the generator and the main partner. The set is
            // registered at once, so the battle has an actor set even if no partner is ever
            // tapped, as in auto play or when time runs out.
            KillerTrickMaster.SetActorIndexes(ref defaultIndexes, num, generatorIndex, main);

            //キラートリック成立者のキャラクターID
            CharacterID characterID = DanceBattleUtility.DanceBattle.StageData.PlayerTeamDeck.GetCharacterID(generatorIndex);

            // This call also passes the trick ID and the generator's character ID. After it, the
            // decide animation defaults to A when main is receiver1, the lower index, which
            // matches what PatternA treats as pattern A.
            DanceBattleUtility.DanceBattle.KillerTrick.Set(this.selectKillerTrickID, TeamID.Player, defaultIndexes, characterID);

            //どういうパターンになるかを調べる
            if (main == receiver1)
                this.decideAnimHash = this.decideAnimAHash;
            else
                this.decideAnimHash = this.decideAnimBHash;

            // The generator face gets no tap handler, so only the two partner faces can be chosen.
            this.faces[0].Set(positionSprites[generatorIndex], null);

            // Auto play gets no tap handlers, so the default set registered above stands. In
            // manual play a tap only changes the selection, because IsDecide is set when the
            // countdown runs out, not by a tap.
            if (!DanceBattleUtility.DanceBattle.StageData.IsAutoPlay)
            {
                isSelectA = false;
                isSelectB = false;

                // Taps are ignored after the decision, before the In animation ends, or on the
                // face already selected. A tap on the other face re-runs Decide, which
                // re-registers the indexes, and raises selectChange so the update stream plays the
                // matching tap animation.
                this.faces[1].Set(positionSprites[receiver1], () =>
                {
                    if (this.IsDecide || !isInAnimEnd || isSelectA)
                        return;

                    // decideAnimHash follows the latest tap, so the animation played at time-up
                    // matches the last chosen face.
                    this.decideAnimHash = this.decideAnimAHash;
                    Decide(generatorIndex, receiver1);
                    selectChange = true;
                    isSelectA = true;
                    isSelectB = false;
                }, true);

                // Mirrors the first handler, using receiver2 and the B animations.
                this.faces[2].Set(positionSprites[receiver2], () =>
                {
                    if (this.IsDecide || !isInAnimEnd || isSelectB)
                        return;

                    this.decideAnimHash = this.decideAnimBHash;
                    Decide(generatorIndex, receiver2);
                    selectChange = true;
                    isSelectA = false;
                    isSelectB = true;
                }, true);
            }
            else
            {
                this.faces[1].Set(positionSprites[receiver1], null);
                this.faces[2].Set(positionSprites[receiver2], null);
            }

            // With ShowUI off the object stays inactive, and PlayCutinAnimation then skips the
            // cut-in entirely.
            if (DanceBattleMain.ShowUI)
                this.gameObject.SetActive(true);

            killerTrickName.text = KillerTrickMaster.GetKillerTrickName(this.selectKillerTrickID);
        }

        /// <summary>
        /// カットインアニメーション再生
        /// </summary>
        public void PlayCutinAnimation(Action playVoice)
        {
            //UIを出さなくてよい時はそのタイミングにいく
            if (!DanceBattleMain.ShowUI)
            {
                // No streams are built on this path, so isInAnimEnd stays false and the tap
                // handlers never get past their guard. The battle goes straight to the player
                // killer-trick state.
                DanceBattleUtility.DanceBattle.ChangeState(DanceBattleState.PlayerKillerTrick);
                return;
            }

            // Reads the attribute of the trick registered by Set or Decide.
            SetAttrSprite(TeamID.Player, DanceBattleUtility.DanceBattle.KillerTrick.KillerTrickAttribute);

            // startTime and currentTimeRate are the base for PlayAnimByCurrentTime: the animator
            // is scrubbed by battle elapsed time instead of running on its own clock. A rate of -1
            // forces the next call to read the new state's length.
            startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

            PlayAnim(inAnimShortHash, 0f);

            // Read once here so the first frame's filters have a value; the LateUpdate
            // subscription below refreshes it every frame after that.
            currentState = animator.GetCurrentAnimatorStateInfo(0);

            currentFullTime = 0f;

            currentTimeRate = -1f;

            // Kept in stateDisposable so the final cleanup and OnDestroy can stop the per-frame
            // refresh. AddTo also ends it with the GameObject.
            stateDisposable = this.LateUpdateAsObservable()
                                  .Subscribe(_ =>
                                  {
                                      currentState = animator.GetCurrentAnimatorStateInfo(0);
                                  }).AddTo(this.gameObject);

            //オートプレイかどうか
            var autoPlay = DanceBattleUtility.DanceBattle.StageData.IsAutoPlay;

            // Under auto play the countdown image is hidden and its sound muted, but the timer
            // below still runs and ends the selection.
            countImage.gameObject.SetActive(!autoPlay);

            // limitTime - 1 is the last sprite index, which is 2 when killerTrickSelectTime is 3,
            // so countSprites needs one entry per second.
            countImage.sprite = countSprites[killerTrickSelectTime - 1];

            //選択開始時間
            float startSelectOnTime = DanceBattleUtility.DanceBattle.ElapsedTime;

            //時間
            float time = 0f;

            //制限時間
            int limitTime = killerTrickSelectTime;

            //カウント
            int count = 0;

            // Scrubs the In state each frame. Where drops frames in other states, so the stream
            // completes only when In reaches normalizedTime 1, that is, once battle time has moved
            // on by the state's length since startTime.
            this.UpdateAsObservable()
                .Where(_ => currentState.shortNameHash == inAnimShortHash)
                .TakeWhile(_ => 1.0f > currentState.normalizedTime)
                .Subscribe(_ =>
                {
                    PlayAnimByCurrentTime(currentState.shortNameHash);
                },
                () =>
                {
                    //In終わり
                    isInAnimEnd = true;

                    //選択開始時間
                    startSelectOnTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                    // Selection time is measured from here, so the In animation does not use up
                    // the selection seconds.
                    countImage.sprite = countSprites[limitTime - 1];

                }).AddTo(this.gameObject);

            countImage.sprite = countSprites[limitTime - 1];

            //カウントする
            DanceBattleUtility.DanceBattle.ElapsedTimeRP
                .Where(_ => isInAnimEnd)
                .TakeWhile(_ => !IsDecide && limitTime > time)
                .Subscribe(_ =>
                {
                    //１秒経過したならカウント取得
                    if ((time - count) > 0)
                    {
                        //オートプレイならSEならさない
                        if(!autoPlay)
                            SoundManager.PlaySe("SE_DANCE_KILLER_COUNTDOWN");

                        // The check sees time from the previous emission, so it lags one tick.
                        // With a limit of 3, count becomes 1 as soon as time is above 0 (sprite
                        // index 2, the same as the initial one), 2 after 1 s (index 1) and 3 after
                        // 2 s (index 0). TakeWhile keeps time below the limit at each step, so the
                        // index never drops below 0. Count grows by at most one per emission.
                        count++;

                        countImage.sprite = countSprites[limitTime - count];
                    }

                    // Updated after the check, so this tick's elapsed time is first seen by the
                    // next emission's check and TakeWhile. When the stream ends, IsDecide is set,
                    // and that finishes the selection stream below and starts the decide
                    // animation.
                    time = DanceBattleUtility.DanceBattle.ElapsedTime - startSelectOnTime;
                },
                () =>
                {
                    //時間を超えたなら自動
                    IsDecide = true;

                    //非表示
                    DanceBattleUtility.DanceBattle.SelectPartnerTimeUp();
                }).AddTo(this.gameObject);

            // Clears any leftover flag so the selection stream does not replay a tap animation
            // from an earlier run.
            selectChange = false;

            //Updateで状態変化監視
            this.UpdateAsObservable()
                .Where(_ => isInAnimEnd)
                .TakeWhile(_ => !IsDecide)
                .Subscribe(_ =>
                {
                    // Keeps scrubbing whatever state is current, either the state after In or the
                    // latest tap animation.
                    PlayAnimByCurrentTime(currentState.shortNameHash);

                    if (selectChange)
                    {
                        // A tap restarts timing: the rate is re-read and startTime is rebased, so
                        // the tap animation plays from 0.
                        currentTimeRate = -1f;
                        startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                        if (isSelectA && !isSelectB)
                            PlayAnim(tapAnimAHash, 0f);
                        else if (!isSelectA && isSelectB)
                            PlayAnim(tapAnimBHash, 0f);

                        currentState = animator.GetCurrentAnimatorStateInfo(0);

                        selectChange = false;
                    }
                },
                () =>
                {
                    //非表示
                    countImage.gameObject.SetActive(false);

                    // Runs on the first frame after IsDecide turns true. It hides the countdown,
                    // rebases timing and starts the decide animation chosen by the last tap or by
                    // Set, then lets the caller play its voice.
                    currentTimeRate = -1f;
                    startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                    PlayAnim(decideAnimHash, 0f);

                    playVoice?.Invoke();

                }).AddTo(this.gameObject);

            //Updateで状態変化監視
            this.UpdateAsObservable()
                .Where(_ => currentState.shortNameHash == this.decideAnimHash)
                .TakeWhile(_ => 1.0f >= currentState.normalizedTime)
                .Subscribe(_ =>
                {
                    // This stream is filtered to the decide state, so it stays idle through In and
                    // selection and ends once decide passes normalizedTime 1. The >= lets the
                    // frame at exactly 1 still be scrubbed.
                    PlayAnimByCurrentTime(currentState.shortNameHash);
                },
                () =>
                {
                    currentTimeRate = -1f;
                    startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                    // Outside the two booking-prepare states, the common cut-in runs on its own.
                    // Inside them, the rival booking sequence plays first and the common cut-in
                    // follows.
                    if ((DanceBattleMain.CurrentState != DanceBattleState.BookingPlayerKillerTrickPrepare && DanceBattleMain.CurrentState != DanceBattleState.BookingRivalKillerTrickPrepare))
                    {
                        // Its first stage passes frames while the current state is not KtNameIn,
                        // so it waits for the KtNameIn started below to finish instead of
                        // completing at once.
                        PlayCommonCutIn().Subscribe(_ =>
                        {
                            // onNext only arrives from the final result-wait stage, since
                            // ContinueWith forwards just the continuation's values. Idle is
                            // scrubbed while waiting for the result state.
                            PlayAnimByCurrentTime(idleAnimHash);
                        },
                        () =>
                        {
                            //選択したあと前の処理に渡す
                            endEvent?.Invoke();

                            // Cleanup after the whole cut-in: the object hides and IsDecide is
                            // cleared for the next selection. decideAnimHash is marked empty until
                            // the next Set, and the state refresh stops.
                            Hide();

                            //演出終了後にフラグを落とす
                            IsDecide = false;

                            this.decideAnimHash = -1;

                            //購読していたら終了
                            if (stateDisposable != null)
                            {
                                stateDisposable.Dispose();
                                stateDisposable = null;
                            }
                        }).AddTo(this.gameObject);

                        PlayAnim(ktNameInHash, 0f);
                    }                        
                    else
                    {
                        // The rival's attribute is shown only in the booking branch, where both
                        // tricks face each other.
                        SetAttrSprite(TeamID.Rival, DanceBattleUtility.DanceBattle.RivalKillerTrick.KillerTrickAttribute);

                        KillerTrickGenerateData playerKillerTrick = DanceBattleUtility.DanceBattle.KillerTrick;
                        KillerTrickGenerateData rivalKillerTrick = DanceBattleUtility.DanceBattle.RivalKillerTrick;

                        // isTrio and the pattern choose one of four transform states: trio A, trio
                        // B, duo A or duo B.
                        bool isTrio = playerKillerTrick.IsTrio;

                        // Pattern A means the main partner is the lower-index receiver, as
                        // PatternA shows.
                        bool pattern = PatternA(playerKillerTrick.Indexes[0], playerKillerTrick.Indexes[1]);

                        //変身のアニメーションハッシュ(こちら側)
                        int transAnimHash = isTrio ? pattern ? transTrioAHash : transTrioBHash : pattern ? transDuoAHash : transDuoBHash;

                        //キラートリックの時間が同時かどうか
                        DanceBattleUtility.DanceBattle.IsEndSameTiming = (playerKillerTrick.IsLong == rivalKillerTrick.IsLong);

                        // The booking stages run first, and ContinueWith moves to the common
                        // cut-in once they complete. IsEndSameTiming, set just above, is true when
                        // both tricks are long or both are short.
                        PlayBookingCutInAnim(transAnimHash).ContinueWith(PlayCommonCutIn()).Subscribe(_ =>
                        {
                            PlayAnimByCurrentTime(idleAnimHash);
                        },
                        () =>
                        {
                            //選択したあと前の処理に渡す
                            endEvent?.Invoke();

                            // Same cleanup as in the common branch.
                            Hide();

                            //演出終了後にフラグを落とす
                            IsDecide = false;

                            this.decideAnimHash = -1;

                            //購読していたら終了
                            if (stateDisposable != null)
                            {
                                stateDisposable.Dispose();
                                stateDisposable = null;
                            }

                        }).AddTo(this.gameObject);

                        // Started after subscribing, because the first booking stage waits on this
                        // transform state.
                        PlayAnim(transAnimHash, 0f);
                    }
                });
        }

        /// <summary>
        /// 通常のカットイン(予約でないとき)
        /// </summary>
        /// <returns>カットイン終了検知</returns>
        private IObservable<Unit> PlayCommonCutIn()
        {
            // Three stages run in turn. First KtNameIn is scrubbed to its end; then Playing is
            // scrubbed on each battle-time change while the player's killer trick is active; then
            // the stream waits for the result state. The first stage passes frames while another
            // state is current, so it relies on the caller having started KtNameIn.
            return this.UpdateAsObservable()
                                     .TakeWhile(_ => currentState.shortNameHash != ktNameInHash ||
                                                    (currentState.shortNameHash == ktNameInHash && 1.0f >= currentState.normalizedTime))
                                                    .Do(_ =>
                                                    {
                                                        // Called on every frame of this stage, not just
                                                        // once.
                                                        DanceBattleUtility.DanceBattle.OnSelectKillerTrickPartner();

                                                        PlayAnimByCurrentTime(ktNameInHash);
                                                    },
                                                    () =>
                                                    {
                                                        // Completion picks the next battle state:
                                                        // BookingKillerTrick in a booking-prepare state,
                                                        // PlayerKillerTrick otherwise. It then starts
                                                        // Playing.
                                                        if (DanceBattleMain.CurrentState != DanceBattleState.BookingPlayerKillerTrickPrepare && DanceBattleMain.CurrentState != DanceBattleState.BookingRivalKillerTrickPrepare)
                                                            DanceBattleUtility.DanceBattle.ChangeState(DanceBattleState.PlayerKillerTrick);
                                                        else 
                                                            DanceBattleUtility.DanceBattle.ChangeState(DanceBattleState.BookingKillerTrick);
                                                        
                                                        currentTimeRate = -1f;
                                                        startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                                                        //ターンがきたら
                                                        PlayAnim(this.playingAnimHash, 0f);
                                                    })
                                     .ContinueWith(_ => DanceBattleUtility.DanceBattle.ElapsedTimeRP)
                                     .TakeWhile(_ => DanceBattleMain.IsPlayerKillerTrick)
                                                    .Do(_ =>
                                                    {
                                                        // This stage follows ElapsedTimeRP rather than
                                                        // Update, and ends on the first change after
                                                        // IsPlayerKillerTrick turns false.
                                                        PlayAnimByCurrentTime(this.playingAnimHash);
                                                    },
                                                    () =>
                                                    {
                                                        // Idle is played unless the battle comes from a
                                                        // story with the tutorial finished. In that case
                                                        // ResultAsObservable also completes on its first
                                                        // frame.
                                                        if (!DanceBattleUtility.DanceBattle.FromStory || !ValdeNor.User.User.IsTutorialEnd)
                                                        {
                                                            currentTimeRate = -1f;
                                                            startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                                                            PlayAnim(idleAnimHash, 0f);
                                                        }
                                                    })
                                     .ContinueWith(_ => ResultAsObservable());
        }

        /// <summary>
        /// 予約時のカットイン
        /// </summary>
        /// <returns>カットイン終了検知</returns>
        private IObservable<Unit> PlayBookingCutInAnim(int transAnimHash)
        {
            //変身
            KillerTrickGenerateData playerKillerTrick = DanceBattleUtility.DanceBattle.KillerTrick;
            // Everything below is worked out up front. The rival's appear state comes from its
            // trio flag and from PatternA of its first two indexes. Example: player Stylish
            // against rival Active gives IsAdvance -1, so OverwriteAttribute takes the rival's
            // attribute and JudgeAttrLose plays. A draw keeps the battle's current attribute.
            KillerTrickGenerateData rivalKillerTrick = DanceBattleUtility.DanceBattle.RivalKillerTrick;

            // The wait-rival stage only runs while isRivalWait is true. The transform stage's
            // completion sets it, and the later closure sees the change because it captures this
            // local.
            bool isRivalWait = (DanceBattleMain.CurrentState == DanceBattleState.BookingPlayerKillerTrickPrepare);

            //リバル待機のが終わったならリバルが出てくる速報アニメーションをさせる
            bool isRivalTrio = rivalKillerTrick.IsTrio;

            //変身のアニメーションハッシュ
            bool pattern = PatternA(rivalKillerTrick.Indexes[0], rivalKillerTrick.Indexes[1]);

            //相手が登場するアニメーションハッシュ
            int appearRivalAnimHash = isRivalTrio ? pattern ? appearRivalTrioAHash : appearRivalTrioBHash : pattern ? appearRivalDuoAHash : appearRivalDuoBHash;

            //自分が勝ったら(1)引き分け(0)負けたら(-1)
            int result = IsAdvance(playerKillerTrick.KillerTrickAttribute, rivalKillerTrick.KillerTrickAttribute);

            //属性上書きする
            RhythmGameManager.OverwriteAttribute = result > 0
                ? (FieldAttribute)playerKillerTrick.KillerTrickAttribute
                    :result == 0
                    ? (FieldAttribute)DanceBattleUtility.DanceBattle.CurrentAttribute
                        : (FieldAttribute)rivalKillerTrick.KillerTrickAttribute;

            //何かしらの状態になるアニメーションハッシュ
            int judgeAnimHash = result > 0 ? judgeAttrWinHash : result == 0 ? judgeAttrDrawHash : judgeAttrLoseHash;

            // Four stages chain here: the player's transform, WaitRival, the rival's appear state,
            // then the attribute judge. Each scrubs its state until normalizedTime passes 1; on
            // completion it rebases timing and starts the next state.
            return this.UpdateAsObservable()
                            .TakeWhile(_ => currentState.shortNameHash != transAnimHash || (currentState.shortNameHash == transAnimHash && 1.0f >= currentState.normalizedTime))
                            .Do(_ =>
                            {
                                // As in the common cut-in, the battle is notified on every frame
                                // of the transform stage.
                                DanceBattleUtility.DanceBattle.OnSelectKillerTrickPartner();

                                PlayAnimByCurrentTime(transAnimHash);
                            },
                            () =>
                            {
                                currentTimeRate = -1f;
                                startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                                PlayAnim(waitRivalHash, 0f);

                                isRivalWait = true;
                            })
                       .ContinueWith(_ => this.UpdateAsObservable().TakeWhile(__ => isRivalWait && (currentState.shortNameHash != waitRivalHash ||
                                                                    (currentState.shortNameHash == waitRivalHash && 1.0f >= currentState.normalizedTime))))
                                     .Do(_ =>
                                     {
                                         PlayAnimByCurrentTime(waitRivalHash);
                                     },
                                     () =>
                                     {
                                         currentTimeRate = -1f;
                                         startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                                         PlayAnim(appearRivalAnimHash, 0f);

                                         // The rival's booking voice starts together with the
                                         // rival's appear animation.
                                         DanceBattleUtility.PlayKillerTrickBookingVoice(TeamID.Rival);

                                     })
                                     .ContinueWith(_ => this.UpdateAsObservable().TakeWhile(__ => currentState.shortNameHash != appearRivalAnimHash ||
                                                                    (currentState.shortNameHash == appearRivalAnimHash && 1.0f >= currentState.normalizedTime)))
                                                   .Do(_ =>
                                                   {
                                                       PlayAnimByCurrentTime(appearRivalAnimHash);
                                                   },
                                                   () =>
                                                   {
                                                       currentTimeRate = -1f;
                                                       startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                                                       PlayAnim(judgeAnimHash, 0f);
                                                   })
                                                   .ContinueWith(_ => this.UpdateAsObservable().TakeWhile(__ => currentState.shortNameHash != judgeAnimHash ||
                                                                                            (currentState.shortNameHash == judgeAnimHash && 1.0f >= currentState.normalizedTime)))
                                                                  .Do(_ =>
                                                                  {
                                                                      PlayAnimByCurrentTime(judgeAnimHash);
                                                                  },
                                                                  () =>
                                                                  {
                                                                      currentTimeRate = -1f;
                                                                      startTime = DanceBattleUtility.DanceBattle.ElapsedTime;

                                                                      // Ending on KtNameIn hands over to the common cut-in
                                                                      // chained after this sequence, whose first stage
                                                                      // waits for this state to finish.
                                                                      PlayAnim(ktNameInHash, 0f);
                                                                  })
                                                                  .AsUnitObservable();
        }

        /// <summary>
        /// 凱旋演出が始まるまで待つ処理
        /// </summary>
        /// <returns></returns>
        private IObservable<Unit> ResultAsObservable()
        {
            // Emits each frame until the result state has played through normalizedTime 1. Frames
            // in other states keep it running, so it waits for Result to be started elsewhere.
            // When the battle comes from a story with the tutorial finished, it completes on the
            // first frame.
            return this.UpdateAsObservable()
                       .TakeWhile(_ => (!DanceBattleUtility.DanceBattle.FromStory || !ValdeNor.User.User.IsTutorialEnd) && (currentState.shortNameHash != resultAnimHash ||
                                 (currentState.shortNameHash == resultAnimHash && 1.0f >= currentState.normalizedTime)));
        }

        /// <summary>
        /// 指定時間からアニメーション再生する
        /// </summary>
        private void PlayAnim(int animHash, float normalizedTime)
        {
            // Jumps layer 0 to the given normalized time; calling this every frame scrubs the
            // state by hand.
            animator.Play(animHash, 0, normalizedTime);
        }

        /// <summary>
        /// 現在時間でアニメーション再生する
        /// </summary>
        private void PlayAnimByCurrentTime(int stateHash)
        {
            // The rate is computed once per stage. A negative value, set whenever a stage rebases
            // startTime, makes the next call read the length of currentState at that moment.
            if(currentTimeRate < 0f)
            {
                //全体時間の取得
                currentFullTime = currentState.length;

                currentTimeRate = 1f / currentFullTime;
            }

            // Normalized time is the battle time elapsed since startTime multiplied by 1/length.
            // Example: with a length of 2 s, 0.5 s after startTime gives 0.25, and after 2 s it
            // reaches 1, which ends the stage streams that check normalizedTime.
            PlayAnim(stateHash, (DanceBattleUtility.DanceBattle.ElapsedTime - startTime) * currentTimeRate);
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        private void Hide()
        {
            // Only deactivates the object; sprites and indexes stay for the next Set.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 属性のスプライトをセット
        /// </summary>
        /// <param name="team"></param>
        /// <param name="attr"></param>
        private void SetAttrSprite(TeamID team, CardAttribute attr)
        {
            if (team == TeamID.Player)
            {
                // For an int-based enum, GetHashCode yields its underlying value, so attributes
                // with values 1 to 3 map to sprite indexes 0 to 2.
                playerAttrIcon.sprite = attrIconSprites[attr.GetHashCode() - 1];
                playerAttrBG.sprite = attrBGSprites[attr.GetHashCode() - 1];
            }
            else
            {
                rivalAttrIcon.sprite = attrIconSprites[attr.GetHashCode() - 1];
                rivalAttrBG.sprite = attrBGSprites[attr.GetHashCode() - 1];
            }
        }

        /// <summary>
        /// 決定を下す
        /// </summary>
        /// <param name="invoker">起動者</param>
        /// <param name="mainPartner">パートナー</param>
        private void Decide(int invoker, int mainPartner)
        {
            // Plays the touch sound, then rebuilds the actor indexes for the tapped partner the
            // same way Set built the defaults.
            SoundManager.PlaySe(selectSELabel);

            int num = KillerTrickMaster.ActorNum(selectKillerTrickID, TeamID.Player, CommonEnums.CharacterID.Sora);
            int[] indexes = new int[num];

            KillerTrickMaster.SetActorIndexes(ref indexes, num, invoker, mainPartner);

            // Unlike the call in Set, no trick ID is passed here; only the team, indexes and the
            // invoker's character ID are passed.
            DanceBattleUtility.DanceBattle.KillerTrick.Set(TeamID.Player, indexes, DanceBattleUtility.DanceBattle.StageData.PlayerTeamDeck.GetCharacterID(invoker));
        }

        /// <summary>
        /// Aパターンとは何かを決定する
        /// </summary>
        private bool PatternA(int generator, int mainPartner)
        {
            // Pattern A is when the main partner is the lower-index receiver: (0,1), (1,0) and
            // (2,0) give true, while (0,2), (1,2) and (2,1) give false. Set's receiver1 is that
            // lower index, so this agrees with Set's A/B choice of decide animation.
            if (generator == 0)
            {
                if (mainPartner == 1)
                    return true;
            }
            else
            {
                if (mainPartner == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 有利なのか判断する
        /// </summary>
        /// <param name="left">左の属性</param>
        /// <param name="right">右の属性</param>
        /// <returns>有利なら1、同等なら0、不利なら-1</returns>
        private int IsAdvance(CardAttribute left, CardAttribute right)
        {
            // Three-way cycle: Active beats Stylish, Stylish beats any other attribute, and any
            // other attribute beats Active. Example: left Active with right Stylish returns 1;
            // left Stylish with right Active returns -1.
            if (left == CardAttribute.Active)
            {
                if (right == CardAttribute.Active)
                    return 0;

                if (right == CardAttribute.Stylish)
                    return 1;

                return -1;
            }
            else if (left == CardAttribute.Stylish)
            {
                if (right == CardAttribute.Active)
                    return -1;

                if (right == CardAttribute.Stylish)
                    return 0;

                return 1;
            }
            else
            {
                if (right == CardAttribute.Active)
                    return 1;

                if (right == CardAttribute.Stylish)
                    return -1;
            }

            // Reached when left and right are both neither Active nor Stylish, which counts as a
            // draw.
            return 0;
        }

        /// <summary>
        /// 削除する
        /// </summary>
        void OnDestroy()
        {
            // Subscriptions added with AddTo end with the GameObject; the state refresh is also
            // disposed here explicitly.
            endEvent = null;

            //購読していたら終了
            if (stateDisposable != null)
            {
                stateDisposable.Dispose();
                stateDisposable = null;
            }

            defaultIndexes = null;

            // Clears the entries of the shared actor array and the sprite slots, so the destroyed
            // selector holds no references to them.
            if (actors != null)
            {
                for (var i = 0; i < actors.Length; i++)
                    actors[i] = null;
            }

            if (positionSprites != null)
            {
                for (var i = 0; i < positionSprites.Length; i++)
                    positionSprites[i] = null;
            }
        }
    }
}
