/*
 * Shows one gacha banner. Set takes a server entry and clears the earlier state. It builds cost
 * buttons from a template and hides each star button whose matching ticket button can be used. It
 * also keeps the card list for the line-up popup, collects shuffled preview movie IDs and starts
 * loading the banner image. After Set, PlayGachaMovie starts a coroutine that cycles through those
 * movies while a loading movie fills the gap; StopGachaMovie and OnDestroy stop it. FadeIn and
 * FadeOut slide the content on tab changes, sharing one DOTween sequence and a tap-blocking
 * object.
 */
using DG.Tweening;
using Game;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;
using ValdeNor.Download;
using ValdeNor.Item;
using ValdeNor.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Gacha
{
    public class GachaContent : MonoBehaviour
    {
        [SerializeField]
        private GameObject durationObj = default;
        [SerializeField]
        private Text durationText = default;
        [SerializeField]
        private Text descriptionText = default;
        [SerializeField]
        private Button rateButton = default;
        [SerializeField]
        private Button CardInfoButton = default;
        [SerializeField]
        private Image gachaTutorialImage = default;
        [SerializeField]
        private Image gachaTitleImage = default;
        [SerializeField]
        private Transform gachaButtonStarParent = default;
        /// <summary>
        /// Template for the cost buttons; it is switched on only while Set clones it, so the clones
        /// start active, and is hidden afterwards.
        /// </summary>
        [SerializeField]
        private GachaButton gachaButton = default;
        [SerializeField]
        private GameObject gachaField = default;
        [SerializeField]
        private DownloadMovie gachaMovie = default;
        [SerializeField]
        private Transform loadingMovieParent = default;
        [SerializeField]
        private CanvasGroup canvasGroup = default;
        [SerializeField]
        private float loadingWaitTime = 1f;
        [SerializeField]
        private float fadeLength = 200f;
        [SerializeField]
        private float duration = 0.3f;
        [SerializeField]
        private GachaRatePopup gachaRatePopupPrefab = default;
        [SerializeField]
        private GachaCardDetailsPopup gachaCardDetailsPopupPrefab = default;
        [SerializeField]
        private Image bgContentImage = default;
        /// <summary>
        /// Indexed by GachaType minus one in Set; a type with no matching index leaves the
        /// background sprite unchanged.
        /// </summary>
        [SerializeField]
        private Sprite[] tabBGSprites = new Sprite[4];
        /// <summary>
        /// Active while a fade runs so the content takes no taps mid-slide; both fade completion
        /// callbacks turn it off.
        /// </summary>
        [SerializeField]
        private GameObject tapPreventionObj = default;

        public GachaType GachaType { get; private set; }

        private RectTransform rectTransform = null;
        /// <summary>
        /// Shared by FadeIn and FadeOut; each kills the previous sequence before building its own.
        /// </summary>
        private Sequence sequence;
        private List<GachaButton> gachaButtonList = new List<GachaButton>();
        private List<CardInfoData> cardInfoDataList = new List<CardInfoData>();

        /// <summary>
        /// Cards of this rarity that have a killer trick or a costume each add a preview movie ID.
        /// </summary>
        private const int movieCardRarity = 5;

        private string gachaTitle = string.Empty;
        private int gachaID;

        /// <summary>
        /// Card IDs whose movies are played, shuffled by Set; movieIndex walks through the list and
        /// wraps back to 0.
        /// </summary>
        private List<int> gachaMovieIDList = new List<int>();
        private int movieIndex;

        /// <summary>
        /// Handle of the running PlayMovieList pass; each pass stores the next one here, so
        /// StopGachaMovie stops the current pass.
        /// </summary>
        private Coroutine moviePlayCoroutine;

        public int GachaID { get { return gachaID; } }
        public Transform LoadingParent { get { return loadingMovieParent; } }

        /// <summary>
        /// Rebuilds the whole view from one server entry. Calling it again replaces the buttons, the
        /// card list and the preview movies.
        /// </summary>
        public void Set(GachaList.ResponseBody.BasicData.GachaData data)
        {
            // Destroys the buttons and empties the lists left by an earlier call; gachaID,
            // GachaType and gachaTitle are overwritten below rather than cleared.
            Clear();

            gachaID = data.GachaId;

            GachaType = (GachaType)data.GachaType;
            gachaTitle = data.GachaTitle;

            if (data.GachaType == (int)GachaType.SuperFesCharacter)
            {
                // 超ガチャの場合は不要だが限定ガチャと共通のPrefabを使っているため表示しないように
                durationObj.SetActive(false);
            }
            else
            {
                durationObj.SetActive(true);
                durationText.text = data.Duration;
            }

            descriptionText.text = data.GachaDescription;

            // Switched on so that Instantiate produces active clones, then switched off again once
            // every cost entry is handled.
            gachaButton.gameObject.SetActive(true);
            foreach (var gacha in data.CostList)
            {
                // Star costs always get a button. Ticket costs get one only when GachaManager's
                // ticket list holds at least one of that ticket. Other cost types get no button.
                switch ((CostType)gacha.CostType)
                {
                    case CostType.Star:
                        CreateGachaButton(gacha, gachaID, data.GachaType, data.BonusType, data.GachaTitle);
                        break;
                    case CostType.Ticket:
                        var ticket = GachaManager.Instance.TicketList.FirstOrDefault(t => t.ItemID == gacha.TicketId);
                        if (ticket != null && ticket.ItemCount > 0)
                        {
                            CreateGachaButton(gacha, gachaID, data.GachaType,data.BonusType, data.GachaTitle);
                        }
                        break;
                }
            }

            gachaButton.gameObject.SetActive(false);

            // Second pass pairs each ticket button with the star button of the same count type, so
            // only one button of the pair stays visible.
            foreach (var gacha in gachaButtonList)
            {
                switch (gacha.GachaInfoData.CostType)
                {
                    case CostType.Ticket:
                        var starButton = gachaButtonList.FirstOrDefault(c =>
                            c.GachaInfoData.CostType == CostType.Star
                            && c.GachaInfoData.GachaCountType == gacha.GachaInfoData.GachaCountType);

                        if (starButton != null)
                        {
                            var ticket = GachaManager.Instance.TicketList.FirstOrDefault(t => t.ItemID == gacha.GachaInfoData.TicketID);
                            
                            if (ticket != null && ticket.ItemCount > 0)
                            {
                                // 消費チケットを持っていたら、チケットボタンを表示かつ、星ボタンを非表示に
                                starButton.gameObject.SetActive(false);
                                // Puts the ticket button at the star button's position among its
                                // siblings, so the layout order of the buttons stays the same.
                                gacha.transform.SetSiblingIndex(starButton.transform.GetSiblingIndex());
                            }
                            else
                            {
                                // With no usable ticket, the ticket button is hidden and the star
                                // button stays in view.
                                gacha.gameObject.SetActive(false);
                            }
                        }
                        break;
                }
            }

            foreach (var card in data.CardInfoList)
            {
                CardInfoData cardInfoData = new CardInfoData(card);

                cardInfoDataList.Add(cardInfoData);
            }

            // With no cards the line-up button is hidden and no preview movies are collected.
            if (cardInfoDataList.Count == 0)
            {
                CardInfoButton.gameObject.SetActive(false);
            }
            else
            {
                for (int i = 0; i < cardInfoDataList.Count; i++)
                {
                    if (cardInfoDataList[i].Rarity == movieCardRarity)
                    {
                        if (cardInfoDataList[i].HaveKillerTrick || cardInfoDataList[i].HaveClothes)
                        {
                            gachaMovieIDList.Add(cardInfoDataList[i].CardID);
                        }
                    }
                }

                if (gachaMovieIDList.Count > 0)
                {
                    // Sorting by fresh GUIDs shuffles the order, so each Set can start the cycle
                    // on a different card.
                    gachaMovieIDList = gachaMovieIDList.OrderBy(a => Guid.NewGuid()).ToList();
                }
            }

            // Picks the background for this type. For example, GachaType 3 uses tabBGSprites[2]. A
            // type of 0 or one above the array length matches no index.
            for (int i = 0; i < tabBGSprites.Length; i++)
            {
                if (i == data.GachaType - 1)
                {
                    bgContentImage.sprite = tabBGSprites[i];
                    break;
                }
            }

            LoadGachaSprite(gachaID);
        }

        /// <summary>
        /// The tutorial banner and the regular title are exclusive. The visible image is made
        /// transparent until its sprite arrives, so its old sprite is not shown in the meantime.
        /// </summary>
        private void LoadGachaSprite(int gachaID)
        {
            if (!User.User.IsTutorialEnd)
            {
                gachaTutorialImage.gameObject.SetActive(true);
                gachaTitleImage.gameObject.SetActive(false);
                gachaField.gameObject.SetActive(false);

                gachaTutorialImage.color = Color.clear;
            }
            else
            {
                gachaTutorialImage.gameObject.SetActive(false);
                gachaTitleImage.gameObject.SetActive(true);
                gachaField.gameObject.SetActive(true);

                gachaTitleImage.color = Color.clear;
            }

            // Loader errors are handed to ignore(). Any error that still reaches the subscriber
            // calls OnFinishLoad(null). AddTo ends the subscription when this object is destroyed.
            AssetLoader.LoadAsObservable<Sprite>(AssetPath.GachaImage(gachaID), true, (ex, retry, critical, ignore) =>
                       {
                           ignore();
                       })
                       .Subscribe(data =>
                       {
                           OnFinishLoad(data);
                       }, ex =>
                       {
                           OnFinishLoad(null);
                       }).AddTo(this);
        }

        /// <summary>
        /// On null, both images become opaque again and keep whatever sprite they already had. The
        /// tutorial state is read again here to choose which image gets the loaded sprite.
        /// </summary>
        private void OnFinishLoad(Sprite sp)
        {
            if (sp == null)
            {
                Debug.LogErrorFormat("can not load sprite");
                gachaTutorialImage.color = Color.white;
                gachaTitleImage.color = Color.white;
                return;
            }

            if (!User.User.IsTutorialEnd)
            {
                gachaTutorialImage.sprite = sp;
                gachaTutorialImage.color = Color.white;
            }
            else
            {
                gachaTitleImage.sprite = sp;
                gachaTitleImage.color = Color.white;
            }
        }

        /// <summary>
        /// Clones the template under gachaButtonStarParent, fills it from the cost entry and
        /// records it so that Clear can destroy it later.
        /// </summary>
        private void CreateGachaButton(CommonGacha.CostData data, int gachaID, int gachaType, int bonus, string gachaTitle)
        {
            GachaButton gachaButton = Instantiate(this.gachaButton, gachaButtonStarParent);
            gachaButton.Set(data, gachaID, gachaType, bonus, gachaTitle);
            // The scene's button carried the tutorial's "GachaButton" mark, which the tutorial highlights.
            if (!User.User.IsTutorialEnd) { gachaButton.name = "GachaButton"; gachaButton.gameObject.AddComponent<Tutorial.TutorialUI>(); }
            gachaButtonList.Add(gachaButton);
        }

        /// <summary>
        /// Reparents the shared loading movie under this content even when nothing will play; the
        /// cycle starts only if Set found preview movies.
        /// </summary>
        public void PlayGachaMovie(DownloadMovie loadingMovie)
        {
            loadingMovie.gameObject.transform.SetParent(loadingMovieParent, Vector3.zero);

            if (gachaMovieIDList.Count > 0)
            {
                moviePlayCoroutine = StartCoroutine(PlayMovieList(loadingMovie));
            }
        }

        /// <summary>
        /// One pass plays the movie at movieIndex and, when there are several, starts the next pass
        /// after the clip ends. For example, with three IDs the passes use indexes 0, 1, 2, 0 and
        /// so on while this object stays active.
        /// </summary>
        private IEnumerator PlayMovieList(DownloadMovie loadingMovie)
        {
            loadingMovie.gameObject.SetActive(true);
            // The loading movie is shown only if it is already prepared; otherwise it stays hidden
            // for this pass.
            if (loadingMovie.IsPrepareCompleted)
            {
                loadingMovie.PlayMovie();
            }
            else
            {
                loadingMovie.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(loadingWaitTime);

            // A single movie loops in the player and this pass ends after loading it. With several
            // movies looping is off, so the end of each clip can be detected.
            gachaMovie.SetLoop(gachaMovieIDList.Count <= 1);

            gachaMovie.LoadMovie(AssetPath.GachaMovie(gachaMovieIDList[movieIndex]), () =>
                {
                    // If the content was hidden while the movie loaded, nothing plays and the
                    // cycle is stopped.
                    if (this.gameObject.activeSelf)
                    {
                        gachaMovie.PlayMovie();

                        // Pauses and hides the loading movie 0.1 s after the preview has started.
                        StartCoroutine(StopLoadingMovie(loadingMovie));
                    }
                    else
                    {
                        if (moviePlayCoroutine != null)
                        {
                            StopCoroutine(moviePlayCoroutine);
                        }
                        moviePlayCoroutine = null;
                    }
                },() =>
                {
                    // A load failure ends the cycle; the loading movie is left in whatever state
                    // it had.
                    if (moviePlayCoroutine != null)
                    {
                        StopCoroutine(moviePlayCoroutine);
                    }
                    moviePlayCoroutine = null;
                }, false, true);

            if (gachaMovieIDList.Count <= 1)
            {
                yield break;
            }

            //初回は動画の再生ではなく事前に動画を生成する処理が呼ばれる
            yield return new WaitWhile(() => !gachaMovie.IsPrepareCompleted || !gachaMovie.IsPlaying);

            // With looping off, IsPlaying turning false marks the end of the clip.
            yield return new WaitWhile(() => gachaMovie.IsPlaying);

            gachaMovie.StopMovie();

            // Advance and wrap. For example, with 2 IDs index 1 becomes 2 and is reset to 0.
            movieIndex++;
            if (movieIndex >= gachaMovieIDList.Count)
            {
                movieIndex = 0;
            }

            // The next pass runs as a new coroutine and is stored for StopGachaMovie; a hidden
            // object ends the cycle here.
            if (this.gameObject.activeSelf)
            {
                moviePlayCoroutine = StartCoroutine(PlayMovieList(loadingMovie));
            }
        }


        private IEnumerator StopLoadingMovie(DownloadMovie loadingMovie)
        {
            yield return new WaitForSeconds(0.1f);
            loadingMovie.PauseMovie();
            loadingMovie.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stops the player and the stored pass. movieIndex is kept, so a later PlayGachaMovie
        /// resumes at that index.
        /// </summary>
        public void StopGachaMovie()
        {
            gachaMovie.StopMovie();

            if (moviePlayCoroutine != null)
            {
                StopCoroutine(moviePlayCoroutine);
            }
            moviePlayCoroutine = null;
        }

        /// <summary>
        /// Only the clones are in gachaButtonList, so the template survives. movieIndex returns to
        /// 0 for the new movie list.
        /// </summary>
        private void Clear()
        {
            for (int i = 0; i < gachaButtonList.Count; i++)
            {
                Destroy(gachaButtonList[i].gameObject);
            }

            gachaButtonList.Clear();
            cardInfoDataList.Clear();
            gachaMovieIDList.Clear();
            movieIndex = 0;
        }

        private void Start()
        {
            // The scene joined the rates and line-up buttons.
            rateButton.OnClickAsObservable().Subscribe(OnTapRate).AddTo(this);
            CardInfoButton.OnClickAsObservable().Subscribe(OnTapCardInfo).AddTo(this);
        }

        /// <summary>
        /// Stops any running movie pass and drops the lists as the component is torn down.
        /// </summary>
        private void OnDestroy()
        {
            gachaButtonList.Clear();
            cardInfoDataList.Clear();
            sequence = null;

            if (moviePlayCoroutine != null)
            {
                StopCoroutine(moviePlayCoroutine);
            }
            moviePlayCoroutine = null;

            gachaMovieIDList.Clear();
            gachaMovieIDList = null;
        }

        /// <summary>
        /// Requests the rates for the current gachaID on each tap. The popup opens only when the
        /// response arrives and is destroyed when its Open stream completes.
        /// </summary>
        private void OnTapRate(Unit _)
        {
            var request = new GachaRate(gachaID);
            request.OnRequestAsObservable<GachaRate>().Subscribe(nwData =>
            {
                var popupAnimator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(gachaRatePopupPrefab);
                var popup = popupAnimator.Popup as GachaRatePopup;

                popup
                .Initialize(nwData.ResponseData, gachaTitle, this.GachaType)
                .Open(false)
                .Subscribe(__ =>
                {
                    // do nothing
                }, () =>
                {
                    Destroy(popupAnimator.gameObject);
                }
                ).AddTo(this);
            }
            ).AddTo(this);
        }

        /// <summary>
        /// Unlike the rates popup, the line-up popup uses cardInfoDataList from the last Set, with
        /// no request.
        /// </summary>
        private void OnTapCardInfo(Unit _)
        {
            var popupAnimator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(gachaCardDetailsPopupPrefab);
            var popup = popupAnimator.Popup as GachaCardDetailsPopup;

            popup
            .Initialize(cardInfoDataList)
            .Open(false)
            .Subscribe(__ =>
            {
                // do nothing
            }, () =>
            {
                Destroy(popupAnimator.gameObject);
            }
            ).AddTo(this);
        }

        /// <summary>
        /// Slides in from the side the change comes from (left when isLeft) while fading in; taps
        /// are blocked until it ends. A running fade on this content is cut short.
        /// </summary>
        public void FadeIn(bool isLeft)
        {
            // Fetched on first use, so the fades also work before any other setup. With fadeLength
            // 200 and isLeft true, the content starts at x = -200 and slides to 0 over duration
            // seconds while alpha goes from 0 to 1.
            if (rectTransform == null)
                rectTransform = GetComponent<RectTransform>();
            // Kill does not run the old sequence's OnComplete, so the tap blocker is set again
            // explicitly below.
            if (sequence != null)
                sequence.Kill();

            gameObject.SetActive(true);
            tapPreventionObj.SetActive(true);
            rectTransform.anchoredPosition = new Vector2(isLeft ? -fadeLength : fadeLength, rectTransform.anchoredPosition.y);
            canvasGroup.alpha = 0f;
            sequence = DOTween.Sequence()
                .Append(rectTransform.DOAnchorPosX(0f, duration))
                .Join(canvasGroup.DOFade(1f, duration))
                .OnComplete(CallTapPreventionObject);
        }

        /// <summary>
        /// Slides out toward the other side (right when isLeft) while fading out, then hides.
        /// </summary>
        public void FadeOut(bool isLeft)
        {
            if (rectTransform == null)
                rectTransform = GetComponent<RectTransform>();
            if (sequence != null)
                sequence.Kill();

            tapPreventionObj.SetActive(true);
            // With fadeLength 200 and isLeft true, the content moves from its current x to +200
            // and fades to alpha 0; completion then hides the object.
            sequence = DOTween.Sequence()
                .Append(rectTransform.DOAnchorPosX(isLeft ? fadeLength : -fadeLength, duration))
                .Join(canvasGroup.DOFade(0f, duration))
                .OnComplete(CallCloseGachaHistoryController);
        }

        private void CallTapPreventionObject()
        {
            tapPreventionObj.SetActive(false);
        }

        /// <summary>
        /// Ends a fade-out. Deactivating the object also stops any coroutines running on it,
        /// including a movie pass.
        /// </summary>
        private void CallCloseGachaHistoryController()
        {
            tapPreventionObj.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
