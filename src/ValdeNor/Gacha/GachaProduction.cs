/*
 * Plays the gacha reveal for the cards in GachaManager's result list, then hands control back to
 * GachaManager's result state. InitProduction reads the results and clones one hidden card per
 * result. It also picks a random animation number and BGM from the highest rarity, and after asset
 * loading ends it starts the state machine. ChangeState drives everything: it swaps the active
 * Animator, then starts the new state's coroutine, which usually calls ChangeState again when it
 * ends, while taps and the skip button push the state forward early. resultDataList and cardList
 * share indices, and currentCardNum walks both, one card per Card and AfterCardFade pass.
 */
using System.Collections;
using VELBEVEX.AssetBundle;
using CRI.Adx2;
using ValdeNor.Card;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace ValdeNor.Gacha
{
    public class GachaProduction : ValdeNor.Menu.MenuChildScene
    {
        /// <summary>
        /// Steps of the reveal, in playing order. TapEvent's default branch moves to the next step
        /// by adding one to the value, so reordering or inserting members changes where a tap leads
        /// (Stage + 1 is Step, Card + 1 is AfterCardFade).
        /// </summary>
        private enum GachaProductionState : int
        {
            None = 0,   //未演出
            BeforeStageFade,    //演出開始前(真っ暗な画面)
            Stage,  //ステージ演出中
            Step,   //ステップ演出中
            AfterStepFade,  //ステップ演出終了後
            Voice,  //ボイス演出中
            Card, //カード演出中
            AfterCardFade,  //カード演出終了後
            End //演出終了
        }
        /// <summary>
        /// Values equal the star count so a result's int Rarity casts straight to a member; a value
        /// outside 1 to 5 casts to an unnamed member, which the switches here send to their
        /// default, three-star branch.
        /// </summary>
        private enum MaxCardRarity : int
        {
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
        }

        /// <summary>
        /// Number of the chosen production pattern, set once in InitProduction. With the counts
        /// below, 1 is the three-star pattern, 2 to 6 are the four-star ones and 7 to 19 are the
        /// five-star ones. The IsStage/IsStep checks and ActiveThreeStepsEffect branch on these
        /// exact numbers.
        /// </summary>
        private int animID = 1;
        /// <summary>
        /// The three counts split animID into consecutive blocks. Changing one shifts every later
        /// block, so the hard-coded numbers in IsStageAnimOverStarFour, IsStepAnimOverStarFour and
        /// ActiveThreeStepsEffect would have to move with it.
        /// </summary>
        private int rartyThreeNum = 1;  //星３のアニメの数
        private int rartyFourNum = 5;   //星４のアニメの数
        private int rartyFiveNum = 13;   //星5のアニメの数
        /// <summary>
        /// Which of the three step beats ActiveThreeStepsEffect is on; StepTimingAnim resets it to
        /// 1 and each call adds one.
        /// </summary>
        private int stepNum = 1;

        /// <summary>
        /// Index into both resultDataList and cardList; it only grows, by one at the end of each
        /// AfterCardFade.
        /// </summary>
        private int currentCardNum = 0; //現在の見ているカードの位置
        /// <summary>
        /// Handle of the coroutine started for the current state, so TapEvent and OnDestroy can
        /// stop it. Each ChangeState into a timed state overwrites it. Helper coroutines started
        /// inside, the parallel fades and StepTimingAnim, are not stored here and keep running when
        /// it is stopped.
        /// </summary>
        private Coroutine animCoroutine = null;

        [SerializeField]
        private Button skipButton;
        [SerializeField]
        private Button tapButton;

        /// <summary>
        /// Replaced by GachaManager's list in InitProduction; the empty list only serves until
        /// then.
        /// </summary>
        private System.Collections.Generic.List<GetCardInfo> resultDataList = new System.Collections.Generic.List<GetCardInfo>();
        /// <summary>
        /// Filled in the same order as resultDataList, so one index gives a card object and its
        /// result data.
        /// </summary>
        private System.Collections.Generic.List<CardSetting> cardList = new System.Collections.Generic.List<CardSetting>();    //入手したキャラカードのリスト

        [SerializeField]
        private Transform cardParent = null;
        [SerializeField]
        private CardSetting cardL = null;   //表示するカード生成用prefab

        //フェードの処理用のImage
        [SerializeField]
        private Image fadeImage = null;

        //ステージ演出関連
        [Space(10)]
        [SerializeField]
        private Animator stageAnim = null;

        /// <summary>
        /// Four-star-and-up line effects for the stage. When IsStageAnimOverStarFour is true,
        /// ChangeState shows these and audienceManys and hides audienceFews; otherwise it does the
        /// reverse.
        /// </summary>
        [SerializeField]
        private GameObject[] stageFxLineOverStarFour = null;

        [SerializeField]
        private GameObject[] audienceFews = null;

        [SerializeField]
        private GameObject[] audienceManys = null;


        //ステップアップ演出関連
        [Space(10)]
        [SerializeField]
        private Animator stepAnim = null;

        /// <summary>
        /// One foot effect per step level. ActiveThreeStepsEffect shows only the element at level
        /// minus one, so element 0 serves level 1 and element 2 serves level 3.
        /// </summary>
        [SerializeField]
        private GameObject[] stepGrowFoots = new GameObject[3];
        /// <summary>
        /// Matched by index to stepGrowFoots; only the chosen element is activated and played with
        /// its children.
        /// </summary>
        [SerializeField]
        private ParticleSystem[] stepStars = new ParticleSystem[3];
        /// <summary>
        /// Set from IsStepAnimOverStarFour when the step Animator turns on, then on each step beat
        /// whenever the chosen level is above 1.
        /// </summary>
        [SerializeField]
        private GameObject[] stepFxLineOverStarFour = null;


        /// <summary>
        /// The three timings are relative, because each wait starts when the previous beat fires.
        /// With the defaults, the beats fire 1, 1.5 and 2 seconds after StepTimingAnim starts.
        /// </summary>
        [Header("Scene2StepStartが開始してからの時間")]
        [SerializeField]
        private float stepTiming1 = 1f;
        [Header("Step1が開始してからの時間")]
        [SerializeField]
        private float stepTiming2 = 0.5f;
        [Header("Step2が開始してからの時間")]
        [SerializeField]
        private float stepTiming3 = 0.5f;

        //ボイス演出
        [Space(10)]
        [SerializeField]
        private Animator voiceAnim = null;

        /// <summary>
        /// Filled with the current card's appearance words before its voice line plays.
        /// </summary>
        [SerializeField]
        private Text wordsText = null;

        //カード演出(星４、５演出後のカードの見せ方の演出, 星3は演出なし)
        [Space(10)]
        [SerializeField]
        private Animator cardAnim = null;
        /// <summary>
        /// Hidden when each card's Card state starts; CardAnim shows it at its end only for cards
        /// whose CardType is New.
        /// </summary>
        [SerializeField]
        private GameObject newIcon = null;

        //アニメーションステートのハッシュ
        private readonly int hashCard3 = Animator.StringToHash("Scene4Card3Start");
        /// <summary>
        /// Hashes are computed once and passed to Animator.Play in the Card state, chosen by the
        /// current card's rarity.
        /// </summary>
        private readonly int hashCard4 = Animator.StringToHash("Scene4CardStar4Start");
        private readonly int hashCard5 = Animator.StringToHash("Scene4CardStar5Start");

        /// <summary>
        /// Highest rarity among the results, floored at Three because only larger rarities replace
        /// it. It picks animID and the BGM, and StepAnim picks its sound from it.
        /// </summary>
        private MaxCardRarity maxCardRarity = MaxCardRarity.Three;
        /// <summary>
        /// Current step of the reveal; only ChangeState writes it.
        /// </summary>
        private GachaProductionState gachaProductionState = GachaProductionState.None;


        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="initEndEvent"></param>
        public override void Init(System.Action initEndEvent = null)
        {
            // GachaManager moves its own state on before the buttons are wired; AddTo(this) ends
            // both button subscriptions with this component.
            GachaManager.Instance.GachaStateOnNext();
            // The scene joined the skip button (to the end of the production) and the tap button.
            skipButton.OnClickAsObservable().Subscribe(_ => ChangeState(GachaProductionState.End)).AddTo(this);
            tapButton.OnClickAsObservable().Subscribe(_ => TapEvent()).AddTo(this);
            // base.Init runs only after InitProduction has waited for asset loading and started
            // the state machine, so initEndEvent fires with the reveal already under way.
            StartCoroutine(InitProduction(() =>
            {
                base.Init(initEndEvent);                
            }));
        }

        /// <summary>
        /// 初期化後の設定とStepの開始
        /// </summary>
        /// <returns></returns>
        private IEnumerator InitProduction(System.Action initEnd)
        {
            // Every Animator starts hidden; ChangeState turns on only the one for the entered
            // state.
            stageAnim.gameObject.SetActive(false);
            stepAnim.gameObject.SetActive(false);
            voiceAnim.gameObject.SetActive(false);
            cardAnim.gameObject.SetActive(false);

            foreach (var item in stepGrowFoots)
            {
                item.SetActive(false);
            }
            foreach (var item in stepStars)
            {
                item.gameObject.SetActive(false);
            }

            // The template is turned off before CreateCard clones it, so every clone starts
            // inactive until CardAnim shows it.
            cardL.gameObject.SetActive(false);


            resultDataList = GachaManager.Instance.GachaResultDataList;


            //取得したカードからFrameのレアリティ、表示するアニメの決定
            for (int i = 0; i < resultDataList.Count; i++)
            {
                // Rarities 1 and 2 never beat the starting Three, so a pull with only low cards
                // still plays the three-star production; results of rarity 3, 5 and 4 give Five.
                if ((int)maxCardRarity < resultDataList[i].Rarity)
                {
                    maxCardRarity = (MaxCardRarity)resultDataList[i].Rarity;
                }
                CreateCard(resultDataList[i]);
            }

            string bgmLabel = string.Empty;
            // UnityEngine.Random.Range with ints excludes its upper bound. Three gives Range(1,
            // 2), always 1. Four gives Range(2, 7), so 2 to 6. Five gives Range(7, 20), so 7 to
            // 19.
            switch (maxCardRarity)
            {
                case MaxCardRarity.Three:
                    animID = UnityEngine.Random.Range(1, rartyThreeNum + 1);
                    bgmLabel = "BGM_MENU_GACHA_STAR_3";
                    break;
                case MaxCardRarity.Four:
                    animID = UnityEngine.Random.Range(rartyThreeNum + 1, rartyThreeNum + rartyFourNum + 1);
                    bgmLabel = "BGM_MENU_GACHA_STAR_4";
                    break;
                case MaxCardRarity.Five:
                    animID = UnityEngine.Random.Range(rartyThreeNum + rartyFourNum + 1, rartyThreeNum + rartyFourNum + rartyFiveNum + 1);
                    bgmLabel = "BGM_MENU_GACHA_STAR_5";
                    break;
                default:
                    animID = UnityEngine.Random.Range(1, rartyThreeNum +1);
                    bgmLabel = "BGM_MENU_GACHA_STAR_3";
                    break;
            }

            SetBGMLabel(bgmLabel);

            //AssetBundleのロードが終わるまで待機
            yield return new WaitWhile(() => AssetLoader.IsLoading);

            //Productionステートを移行
            ChangeState(GachaProductionState.BeforeStageFade);

            // Called after the first ChangeState, whose BeforeStageFade branch has already moved
            // on to Stage and started StageAnim.
            initEnd();
        }

        /// <summary>
        /// カードの作成
        /// </summary>
        /// <param name="data"></param>
        private void CreateCard(GetCardInfo data)
        {
            // Each clone is parented under cardParent and filled from CardManager's data for the
            // result's card ID.
            ValdeNor.Card.CardSetting c = GameObject.Instantiate<ValdeNor.Card.CardSetting>(cardL, cardParent);
            ValdeNor.Card.CardData cardData = CardManager.Instance.GetCardData(data.CardID);
            c.SetCard(cardData);
            cardList.Add(c);
        }

        /// <summary>
        /// ガチャ演出部の状態遷移
        /// </summary>
        /// <param name="next"></param>
        private void ChangeState(GachaProductionState next)
        {
            //画面演出ごとにAnimatorを切り替え
            switch (gachaProductionState)
            {
                // The first switch hides the Animator of the state being left. Card has no case
                // here, so the card Animator stays visible through AfterCardFade's black fade and
                // is hidden only when AfterCardFade is left.
                case GachaProductionState.Stage:
                    stageAnim.gameObject.SetActive(false);
                    break;
                case GachaProductionState.Step:
                    stepAnim.gameObject.SetActive(false);
                    break;
                case GachaProductionState.Voice:
                    voiceAnim.gameObject.SetActive(false);
                    break;
                case GachaProductionState.AfterCardFade:
                    cardAnim.gameObject.SetActive(false);
                    break;
            }

            gachaProductionState = next;

            //Stateを移行後の演出関連の処理
            switch (gachaProductionState)
            {
                case GachaProductionState.Stage:
                    stageAnim.gameObject.SetActive(true);

                    for (int i = 0; i < stageFxLineOverStarFour.Length; i++)
                    {
                        stageFxLineOverStarFour[i].SetActive(IsStageAnimOverStarFour());
                    }
                    for (int i = 0; i < audienceFews.Length; i++)
                    {
                        audienceFews[i].SetActive(!IsStageAnimOverStarFour());
                    }
                    for (int i = 0; i < audienceManys.Length; i++)
                    {
                        audienceManys[i].SetActive(IsStageAnimOverStarFour());
                    }
                    break;
                case GachaProductionState.Step:
                    stepAnim.gameObject.SetActive(true);

                    for (int i = 0; i < stepFxLineOverStarFour.Length; i++)
                    {
                        stepFxLineOverStarFour[i].SetActive(IsStepAnimOverStarFour());
                    }
                    break;
                case GachaProductionState.Voice:
                    voiceAnim.gameObject.SetActive(true);
                    break;
                case GachaProductionState.Card:
                    cardAnim.gameObject.SetActive(true);
                    newIcon.SetActive(false);
                    // The card animation follows the current card's own rarity, not maxCardRarity;
                    // rarities 1 and 2 fall back to the three-star state.
                    switch ((MaxCardRarity)resultDataList[currentCardNum].Rarity)
                    {
                        case MaxCardRarity.Three:
                            cardAnim.Play(hashCard3);
                            break;
                        case MaxCardRarity.Four:
                            cardAnim.Play(hashCard4);
                            break;
                        case MaxCardRarity.Five:
                            cardAnim.Play(hashCard5);
                            break;
                        default:
                            cardAnim.Play(hashCard3);
                            break;
                    }
                    break;
            }

           

            // The last switch starts the new state's work. Each timed state's coroutine calls
            // ChangeState again when it ends, so the reveal chains itself without an Update loop.
            // CardAnim is the exception: it does not, so each card stays on screen until a tap.
            switch (gachaProductionState)
            {
                // BeforeStageFade only plays the opening sound, chosen by IsStageAnimOverStarFour,
                // and moves straight on to Stage within the same call.
                case GachaProductionState.BeforeStageFade:
                    if (IsStageAnimOverStarFour())
                    {
                        SoundManager.PlaySe("SE_GACHA_FOUR_A");
                    }
                    else
                    {
                        SoundManager.PlaySe("SE_GACHA_THREE_A");
                    }

                    ChangeState(GachaProductionState.Stage);
                    break;

                case GachaProductionState.Stage:
                    animCoroutine = StartCoroutine(StageAnim());
                    break;

                case GachaProductionState.Step:
                    // Sounds left from the stage are stopped before StepAnim plays the step sound.
                    SoundManager.Stop(SoundCategory.SE, -1);
                    animCoroutine = StartCoroutine(StepAnim());
                    break;

                case GachaProductionState.AfterStepFade:
                    animCoroutine = StartCoroutine(AfterStepFade());
                    break;

                case GachaProductionState.Voice:
                    SoundManager.PlaySe("SE_GACHA_FIVE_C");
                    animCoroutine = StartCoroutine(VoiceAnim());
                    break;

                case GachaProductionState.Card:
                    animCoroutine = StartCoroutine(CardAnim());
                    break;

                case GachaProductionState.AfterCardFade:
                    // Fades to black over 0.3 s, then hides the shown card and moves
                    // currentCardNum on. A next card of rarity 5 goes through Voice first, and
                    // other cards go straight to Card. After the last card the state becomes End,
                    // so with three results indexes 0, 1 and 2 are shown and the third fade ends
                    // the reveal.
                    animCoroutine = StartCoroutine(FadeInAnim(false, 0.3f,
                        () =>
                        {
                            cardList[currentCardNum].gameObject.SetActive(false);
                            currentCardNum += 1;
                            if (currentCardNum < cardList.Count)
                            {
                                if (resultDataList[currentCardNum].Rarity == 5)
                                {
                                    ChangeState(GachaProductionState.Voice);
                                }
                                else
                                {
                                    ChangeState(GachaProductionState.Card);
                                }
                            }
                            else
                            {
                                ChangeState(GachaProductionState.End);
                            }
                        }));
                    break;

                case GachaProductionState.End:
                    // Hands control back to GachaManager's result state; End starts no coroutine,
                    // and the skip button jumps here from any state.
                    GachaManager.Instance.ChangeGachaState(GachaStateType.Result);
                    break;
            }
        }

        /// <summary>
        /// 進行ボタンを押したとき
        /// </summary>
        private void TapEvent()
        {
            //演出アニメを途中でキャンセル可能な場合
            if (animCoroutine != null && gachaProductionState != GachaProductionState.AfterCardFade)
            {
                // The running state coroutine is stopped so the tap replaces its ending. In
                // AfterCardFade it is kept, because its callback is what moves on to the next
                // card.
                StopCoroutine(animCoroutine);
                animCoroutine = null;
            }
            switch (gachaProductionState)
            {
                //星4以上は再生中のアニメーションが終わるまでタップで遷移しない
                case GachaProductionState.AfterCardFade:

                    // Taps are ignored during the black fade between cards.
                    break;
                // A tap in Step skips the rest of the step animation. currentCardNum is still 0
                // here, so a five-star first card goes to Voice and any other goes to Card.
                case GachaProductionState.Step:
                    SoundManager.Stop(SoundCategory.SE, 0f);
                    if (resultDataList[currentCardNum].Rarity == 5)
                    {
                        ChangeState(GachaProductionState.Voice);
                    }
                    else if (resultDataList[currentCardNum].Rarity == 5)
                    {
                        ChangeState(GachaProductionState.AfterStepFade);
                    }
                    else
                    {
                        ChangeState(GachaProductionState.Card);
                    }
                    break;
                case GachaProductionState.AfterStepFade:
                    ChangeState(GachaProductionState.Card);
                    break;
                // Taps after End do nothing.
                case GachaProductionState.End:

                    break;
                default:
                    // Other states step to the next enum value: None to BeforeStageFade,
                    // BeforeStageFade to Stage, Stage to Step, Voice to Card, and Card to
                    // AfterCardFade.
                    int nextState = (int)gachaProductionState + 1;
                    ChangeState((GachaProductionState)nextState);
                    break;
            }
        }

        /// <summary>
        /// フェードインアニメ
        /// </summary>
        /// <param name="inDuration"></param>
        /// <param name="endAction"></param>
        /// <returns></returns>
        private IEnumerator FadeInAnim(bool isWhite, float inDuration, System.Action endAction = null, bool isFromColorBlack = false)
        {
            // Raises the overlay's alpha from 0 to 1 over inDuration, covering the screen, and
            // leaves the overlay active and opaque for a later FadeOutAnim to lift.
            fadeImage.gameObject.SetActive(true);

            float t = 0;
            Color from = isWhite ? new Color(1, 1, 1, 0) : new Color(0, 0, 0, 0);
            // isFromColorBlack starts from opaque black instead, so with isWhite the overlay
            // shifts from black to white while staying opaque.
            if (isFromColorBlack)
            {
                from = Color.black;
            }
            Color to = isWhite ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 1);
            fadeImage.color = from;

            // The first change comes one frame later. Color.Lerp clamps t / inDuration at 1, so
            // the last frame lands exactly on the target color; 0.5 s at 60 fps is about 30
            // frames. A duration of 0 or less skips the loop and calls endAction at once.
            while (t < inDuration)
            {
                yield return null;
                t += Time.deltaTime;
                fadeImage.color = Color.Lerp(from, to, t / inDuration);
            }
            endAction?.Invoke();
        }

        /// <summary>
        /// フェードアウトアニメ
        /// </summary>
        /// <param name="outDuration"></param>
        /// <param name="endAction"></param>
        /// <returns></returns>
        private IEnumerator FadeOutAnim(bool isWhite, float outDuration, System.Action endAction = null)
        {
            fadeImage.gameObject.SetActive(true);

            float t = 0;
            Color from = isWhite ? new Color(1, 1, 1, 0) : new Color(0, 0, 0, 0);
            Color to = isWhite ? new Color(1, 1, 1, 1) : new Color(0, 0, 0, 1);
            // Starts fully opaque in the chosen color and lerps to transparent, then deactivates
            // the overlay before endAction; both fade methods reactivate it at their start.
            fadeImage.color = to;

            while(t < outDuration)
            {
                yield return null;
                t += Time.deltaTime;
                fadeImage.color = Color.Lerp(to, from, t / outDuration);
            }
            fadeImage.gameObject.SetActive(false);
            endAction?.Invoke();
        }


        /// <summary>
        /// ステージ演出部の演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator StageAnim()
        {

            //フェードインスタート
            StartCoroutine(FadeOutAnim(false, 0.5f, null));

            // Waits the stage clip's length minus the 1 s white fade below, so the fade ends with
            // the clip: a 4 s clip gives 3 s of waiting plus 1 s of fade. The black fade-out above
            // runs alongside as its own coroutine.
            yield return new WaitForSeconds(stageAnim.GetCurrentAnimatorStateInfo(0).length - 1f);

            //白の幕が被る演出
            yield return FadeInAnim(true, 1f);

            ChangeState(GachaProductionState.Step);
        }

        /// <summary>
        /// ステップ演出部の演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator StepAnim()
        {
            // The step sound follows maxCardRarity, while the branch after the wait looks only at
            // the first card's rarity.
            if (maxCardRarity == MaxCardRarity.Four)
            {
                SoundManager.PlaySe("SE_GACHA_FOUR_B");
            }
            else if (maxCardRarity == MaxCardRarity.Five)
            {
                SoundManager.PlaySe("SE_GACHA_FIVE_B");
            }
            else
            {
                SoundManager.PlaySe("SE_GACHA_THREE_B");
            }

            //フェードアウト開始
            StartCoroutine(FadeOutAnim(true, 0.5f, null));

            //1アニメーション終了のタイミング
            StartCoroutine(StepTimingAnim());
            // StepTimingAnim runs beside this wait as a separate coroutine not stored in
            // animCoroutine, and the white fade-out lifts the white left by StageAnim.
            yield return new WaitForSeconds(stepAnim.GetCurrentAnimatorStateInfo(0).length);


            // currentCardNum is still 0 here, so the first result decides whether the voice scene
            // plays.
            if (resultDataList[currentCardNum].Rarity == 5)
            {
                ChangeState(GachaProductionState.Voice);
            }
            else if (resultDataList[currentCardNum].Rarity == 5)
            {
                ChangeState(GachaProductionState.AfterStepFade);
            }
            else
            {
                ChangeState(GachaProductionState.Card);
            }
        }

        /// <summary>
        /// 芝が生える演出のタイミング計算(ステップ演出部)
        /// </summary>
        /// <returns></returns>
        private IEnumerator StepTimingAnim()
        {
            stepNum = 1;
            yield return new WaitForSeconds(stepTiming1);
            ActiveThreeStepsEffect();

            yield return new WaitForSeconds(stepTiming2);
            ActiveThreeStepsEffect();

            yield return new WaitForSeconds(stepTiming3);
            ActiveThreeStepsEffect();
        }

        /// <summary>
        /// ステップ演出終了後フェードインしてカード演出へ
        /// </summary>
        /// <returns></returns>
        private IEnumerator AfterStepFade()
        {
            //フェードインスタート
            yield return FadeInAnim(true, 0.5f, null, true);

            ChangeState(GachaProductionState.Card);
        }

        /// <summary>
        /// ボイス演出部の演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator VoiceAnim()
        {
            //フェードインスタート
            StartCoroutine(FadeOutAnim(true, 0.3f, null));

            // Text and voice use the same index, so both belong to the card about to be shown.
            wordsText.text = resultDataList[currentCardNum].AppearanceProductionWords;


            // CharacterID is zero-padded to three digits, so 7 becomes VO_GACHA_FIVE_C007_001.
            string voiceFormat = string.Format("VO_GACHA_FIVE_C{0:D3}_001", cardList[currentCardNum].CardData.CharacterID);
            SoundManager.PlaySe(voiceFormat);

            // Waits out the voice clip, then covers it with a 0.5 s white fade that the next
            // card's FadeOutAnim lifts.
            yield return new WaitForSeconds(voiceAnim.GetCurrentAnimatorStateInfo(0).length);

            //フェードインスタート
            yield return FadeInAnim(true, 0.5f);

            ChangeState(GachaProductionState.Card);
        }

        /// <summary>
        /// カード演出
        /// </summary>
        /// <returns></returns>
        private IEnumerator CardAnim()
        {            
            // The card clone was created inactive and is shown here, under the overlay until the
            // fade-out below lifts it.
            cardList[currentCardNum].gameObject.SetActive(true);

            // Four- and five-star cards fade out of white over 1 s; every other rarity fades out
            // of black over 0.5 s.
            if (resultDataList[currentCardNum].Rarity == 5)
            {
                StartCoroutine(FadeOutAnim(true, 1f));
                SoundManager.PlaySe("SE_GACHA_FIVE_D");
            }
            else if (resultDataList[currentCardNum].Rarity == 4)
            {
                StartCoroutine(FadeOutAnim(true, 1f));
                SoundManager.PlaySe("SE_GACHA_FOUR_C");
            }
            else
            {
                StartCoroutine(FadeOutAnim(false, 0.5f));
                SoundManager.PlaySe("SE_GACHA_THREE_C");
            }

            // The one-frame yield lets the Animator apply the state passed to Play in ChangeState;
            // read in the same frame, the state info would still describe the state before.
            yield return null;
            yield return new WaitForSeconds(cardAnim.GetCurrentAnimatorStateInfo(0).length);

            // CardAnim ends without changing state; the card stays until a tap moves on to
            // AfterCardFade.
            newIcon.SetActive(resultDataList[currentCardNum].CardType == CardType.New);
        }

        /// <summary>
        /// その場面の演出後Star4以上の時、表示する星が5以上のエフェクトの場合にtrueを返す
        /// switch文を入れてStep演出時の演出パターンの数が変わっても演出の分岐を変えなくていいようにしてる
        /// </summary>
        /// <returns></returns>
        private bool IsStageAnimOverStarFour()
        {
            // True for animID 6, the last four-star pattern, and 16 to 19, the last five-star
            // patterns.
            switch (animID)
            {
                case 6:
                    #region 16〜19
                case 16:
                case 17:
                case 18:
                case 19:
                    #endregion

                    return true;
            }
            return false;
        }

        /// <summary>
        /// その場面の演出の中で、星4以上のアニメになっている時trueを返す
        /// switch文を入れてStep演出時の演出パターンの数が変わっても演出の分岐を変えなくていいようにしてる
        /// 振り分けは別の処理(ActiveThreeStepsEffect())
        /// </summary>
        /// <returns></returns>
        private bool IsStepAnimOverStarFour()
        {
            // True for 5 and 6 of the four-star block and 13 to 19 of the five-star block; it sets
            // only the line effects when the step Animator turns on.
            switch (animID)
            {
                #region 5〜6
                case 5:
                case 6:
                    #endregion

                #region 13〜19
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                case 19:
                    #endregion

                    return true;
            }
            return false;
        }

        /// <summary>
        /// StepAnim３段階の演出を振り分ける
        /// </summary>
        private void ActiveThreeStepsEffect()
        {
            // Chooses a level 1 to 3 for the current beat from animID and stepNum; a stepNum above
            // 3 keeps the default 1. With animID 7, beat 1 gives 1 (range 7 to 9), beat 2 gives 1
            // (the 7 case) and beat 3 gives 3 (else). animID 5 gives 2 on every beat, and animID 1
            // gives 1 on every beat.
            int activeStepFootIndex = 1;//デフォルトは星3

            //stepNum == 1 初めの演出処理
            //stepNum == 2 初めと最後の演出処理
            //stepNum == 3 最後だけの演出処理
            {
                if (stepNum == 1)
                {
                    #region StepNum1 : Star3

                    //デフォルトの数値が星3なので星３のアニメと仕様別ステージの演出がかぶってない時、星３→星３を表示する
                    #region A_STAR_3〜19
                    #region A_STAR_6_1
                    if ((animID >= 1 && animID <= 3) || (animID >= 7 && animID <= 9))
                    {
                        //星3のステージ演出で表示してない時1段階表示
                        //①
                        activeStepFootIndex = 1;
                    }
                    #endregion
                    //仕様が星４以上の時段階表示（演出１段階目の処理のみの時）
                    #region A_STAR_6_2
                    else if ((animID >= 4 && animID <= 6)    ||
                             (animID >= 10 && animID <= 11)  ||
                             (animID >= 13 && animID <= 14)  ||
                             (animID >= 16 && animID <= 17)  ||
                             (animID == 19))
                    {
                        //②
                        activeStepFootIndex = 2;
                    }
                    #endregion
                    else
                    #region B_STAR_3
                    {
                        //星５なら No1 No2 存在しない時
                        activeStepFootIndex = 3;
                    }
                    #endregion
                    #endregion
                    #endregion
                }
                else if (stepNum == 2)
                {
                    //2回目切り替え
                    if ((animID >= 1 && animID <= 2)  ||
                        (animID == 7)                ||
                        (animID == 19))
                    {
                        #region 星３演出パターン
                        activeStepFootIndex = 1;
                        #endregion
                    }
                    else if ((animID >= 3 && animID <= 6)||
                             (animID == 8)               ||
                             (animID == 10)              ||
                             (animID == 13)              ||
                             (animID == 16))
                    {
                        #region 星４演出パターン
                        activeStepFootIndex = 2;
                        #endregion
                    }
                    else
                    #region 星５〜演出パターン
                    {
                        //B_STAR_5 2回目
                        activeStepFootIndex = 3;
                    }
                    #endregion
                }
                else if (stepNum == 3)
                {
                    if (animID == 1)
                    {
                        #region 星３演出パターン
                        activeStepFootIndex = 1;
                        #endregion
                    }
                    else if (animID >= 2 && animID <= 6)
                    {
                        #region 星４演出パターン
                        activeStepFootIndex = 2;
                        #endregion
                    }
                    else
                    #region 星５〜演出パターン
                    {
                        activeStepFootIndex = 3;
                    }
                    #endregion
                }
            }

            // Only the element at level minus one is active: level 2 turns on element 1 and turns
            // off 0 and 2. A level beyond the array length leaves all of them off.
            for (int i = 0; i < stepGrowFoots.Length; i++)
            {
                stepGrowFoots[i].SetActive(i == (activeStepFootIndex - 1));
            }


            for (int i = 0; i < stepStars.Length; i++)
            {
                stepStars[i].gameObject.SetActive(i == (activeStepFootIndex - 1));

                if (i == (activeStepFootIndex - 1))
                {
                    // Play(true) also plays child particle systems, restarting the effect on each
                    // beat its element is chosen.
                    stepStars[i].Play(true);
                }
            }

            for (int i = 0; i < stepFxLineOverStarFour.Length; i++)
            {
                stepFxLineOverStarFour[i].SetActive(activeStepFootIndex > 1);
            }

            // Moves to the next beat for StepTimingAnim's next call.
            stepNum += 1;
        }


        private void OnDestroy()
        {
            // Stops the sound effects, halts the state coroutine, and destroys every card clone
            // made by CreateCard before dropping the list.
            SoundManager.Stop(SoundCategory.SE, 0.3f);
            if (animCoroutine != null)
            {
                StopCoroutine(animCoroutine);
            }
            animCoroutine = null;

            if (cardList.Count > 0)
            {
                for (int i = 0; i < cardList.Count; i++)
                {
                    GameObject.Destroy(cardList[i].gameObject);
                }
            }
            cardList.Clear();
            cardList = null;
        }
    }
}
