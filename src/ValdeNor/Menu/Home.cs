/*
 * Drives the home menu scene. One HomeIndex request fills the notice badges, the login bonus and
 * news caches, the banner carousel, the errand and event state, and the favourite team. Only when
 * that request completes are the banners and the three-slot 3D team built. Once every character is
 * placed, base.Init receives the caller's callback chained with a step that hands homeDefaultEvent
 * to ShowFirstTransit. That event either unlocks taps and starts pickup news or the centre voice,
 * or it locks taps while the login bonus popups and forced news run in sequence. Banner rotation,
 * the errand countdown and the button subscriptions are bound to this object through AddTo.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using CRI.Adx2;
using DG.Tweening;
using VELBEVEX;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;
using VELBEVEX.Network.CommonNews;
using ValdeNor.Item;
using ValdeNor.LocalizeText;
using ValdeNor.Scenario;
using ValdeNor.UI;
using ValdeNor.User;
using ValdeNor.Team;
using ValdeNor.Card;
using ValdeNor.Tutorial;
using SceneManage.Scene;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Require;
using NormalLoginBonusData = VELBEVEX.Network.HomeIndex.ResponseBody.BasicData.NormalLoginBonusData;
using SpecialLoginBonusData = VELBEVEX.Network.HomeIndex.ResponseBody.BasicData.SpecialLoginBonusData;
using TotalBonusData = VELBEVEX.Network.HomeIndex.ResponseBody.BasicData.TotalBonusData;
using VoiceMessageData = VELBEVEX.Network.HomeIndex.ResponseBody.BasicData.VoiceMessageData;
using ErrandStatusData = VELBEVEX.Network.HomeIndex.ResponseBody.BasicData.ErrandStatusData;

namespace ValdeNor.Menu
{
    public class Home : MenuChildScene, IScenarioMessageView
    {
        /// <summary>
        /// Login voice cue label. Character 3 with voice 7 gives VO_LOGIN_C003_007, which plays
        /// once the normal login bonus popup has initialized.
        /// </summary>
        private const string voiceFormat = "VO_LOGIN_C{0:D3}_{1:D3}";
        private const string charaIDTemplete = "c{0:D3}";
        private const string defaultPose = "adv100001";
		/// <summary>
		/// Home scenario file name built in ScenarioHomeDataPlayback. A character number of 5 and
		/// voice 12 give vo_home_c005_012.
		/// </summary>
		private const string scenarioVoiceDataFormat = "vo_home_c{0:D3}_{1:D3}";
		private const string actorAnimationDataPath = "Scenario/ScenarioActorAnimationData";
        /// <summary>
        /// Divisors that SetErrandStatus uses to split a remaining-seconds value into hours,
        /// minutes and seconds.
        /// </summary>
        private const int minToSec = 60;
        private const int hourToSec = 3600;
        /// <summary>
        /// Rich-text wrapper for each countdown number, padded to at least two digits, so 7 becomes
        /// &lt;size=18&gt;07&lt;/size&gt;.
        /// </summary>
        private const string sizeFormat = "<size=18>{0:D2}</size>";

		[SerializeField] private Button teamSelectButton;
		[SerializeField] private Button storySelectButton;
		[SerializeField] private Button dancerTopButton;
		[SerializeField] private Button unitMakeTopButton;
		[SerializeField] private Button cardListTopButton;
		[SerializeField] private Button gachaButton;
		[SerializeField] private Button errandButton;
		[SerializeField] private Image errandFinishImage;
		[SerializeField] private CircularScroll scrollBanner;
        [SerializeField] private GameObject pageCtrl;
        [SerializeField] private Image imgCarousel;
        [SerializeField] private Button leftArrowButton;
        [SerializeField] private Button rightArrowButton;
        [SerializeField] private GameObject unreadStoryNotice;
        [SerializeField] private GameObject bannerParent;
        [SerializeField] private RectTransform content;
        [SerializeField] private Image imgBanner;
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private GameObject bannerCanvas;

        /// <summary>
        /// Built from the HomeIndex banner list. It is left unassigned when the server sends no
        /// banners, and in that case the carousel coroutine never starts.
        /// </summary>
        private BannerData[] bannerDataArray;
        private List<Image> carouselsList = new List<Image>();
        /// <summary>
        /// Seconds left before the carousel auto-advances. It is reset to the shown banner's
        /// DisplayTime after each slide or settled drag, and it only counts down while positive and
        /// while isAutoChange is true.
        /// </summary>
        private float bannerTimer = 5.0f;
        /// <summary>
        /// Index of the banner marked in the carousel dots. The wrap-around in SlideBanners keeps
        /// it within 0 to bannerDataArray.Length - 1.
        /// </summary>
        private int currentBannerID;
        /// <summary>
        /// Cleared when a drag or an arrow slide starts, which pauses the countdown in
        /// SetBannerShow. It is set again when the slide or scroll finishes.
        /// </summary>
        private bool isAutoChange = true;

        [SerializeField] private Scenario3d view3d;

        [SerializeField] private CanvasGroup windowImg;
        [SerializeField] private Text messageText;
        [SerializeField] private Text nameCharacterText;

        [SerializeField] private Button newsButton;
        [SerializeField] private NewsPopup newsPopupPrefab;
        [SerializeField] private PickUpNewsPopup pickUpNewsPopupPrefab;
        [SerializeField] private GameObject unreadNewsNotice;
        [SerializeField] private Button presentButton;
        [SerializeField] private PresentBoxPopup presentBoxPopupPrefab;
        [SerializeField] private GameObject existPresentNotice;
        [SerializeField] private Button missionButton;
        [SerializeField] private GameObject missionNotice;
        [SerializeField] private NormalLoginBonusPopup normalLoginBonusPopupPrefab;
        [SerializeField] private SpecialLoginBonusPopup specialLoginBonusPopupPrefab;
        [SerializeField] private TotalLoginBonusPopup totalLoginBonusPopupPrefab;

        [SerializeField] private Button uiHideButton;
        [SerializeField] private Button uiShowButton;
        [SerializeField] private GameObject uiObject;

        [SerializeField] private Text remainingTimeText;
        [SerializeField] private ErrandRewardPopup errandRewardPopupPrefab;

        [SerializeField] private GameObject errandRunningObj;
        [SerializeField] private GameObject errandFinishObj;

        [SerializeField] private Text gachaNoticeText;
        [SerializeField] private GameObject gachaNoticeTextObj;

        [SerializeField] private Color carouselSelectColor;
        [SerializeField] private Color carouselDefaultColor;

        /// <summary>
        /// True while the login bonus and forced news sequence runs. It is cleared at the point
        /// where the home voice may start.
        /// </summary>
        public bool IsTapLock { get; private set; }

        [SerializeField] private Button eventButton;

        [SerializeField] private GameObject adrenalineBurstObj;

        /// <summary>
        /// Frame of the last accepted playback request. ScenarioHomeDataPlayback ignores any
        /// further call made within that same frame.
        /// </summary>
        [HideInInspector] public int lastTapFrame;
        public bool IsScenarioPlayback { get; private set; }
        private ScenarioPlayer scenarioPlayer;
        private TeamDeck HomeTeamDeck;
        private PlayInfo playInfo;
        /// <summary>
        /// Click handlers of the placed characters, indexed by slot, where 0 is the centre.
        /// CharacterPosChange re-sorts the array by PositionID after each swap.
        /// </summary>
        private ModelClickHandler[] charaClickList;
        /// <summary>
        /// These three bonus fields stay null when the response carries no bonus. homeDefaultEvent
        /// treats all three being null as the signal to skip the login sequence.
        /// </summary>
        private NormalLoginBonusData normalLoginBonus;
        private SpecialLoginBonusData[] specialLoginBonus;
        private TotalBonusData[] totalLoginBonus;
        private VoiceMessageData[] voiceMessageData;
        /// <summary>
        /// Pickup news for this session. It is null when the response has no news, and it is
        /// cleared when the news list popup opens.
        /// </summary>
        private NewsData[] newsData;
        private bool isNewsAdded;
        private bool isForcedDisplayNews;
        /// <summary>
        /// Errand status as an int, compared against ErandStatusEnum. It switches to Finished
        /// locally when the countdown runs out.
        /// </summary>
        private int errandStatusType;
        /// <summary>
        /// Seconds until the running errand completes, decremented by unscaled frame time.
        /// </summary>
        private float remainingTime;

        /// <summary>
        /// The slot argument is ignored: every message goes to the single text box, whose window
        /// then fades to full alpha over 0.3 seconds.
        /// </summary>
        public void ShowMessage(string message, int slot)
        {
            messageText.text = message;
            SetTextWindow(1, 0.3f);
        }

        /// <summary>
        /// Does nothing, so the last message stays until ShowMessage or SetTextMessage replaces it.
        /// </summary>
        public void ClearMessage()
        {
            return;
        }

        [SerializeField] private TutorialCompleteRewardPopup tutorialCompleteRewardPrefab;

        private int eventId;

        /// <summary>
        /// Sends the home request first, because banner and character setup happen in its
        /// completion callback. The banner ID reset and the handlers below are therefore in place
        /// before any banner exists.
        /// </summary>
        public override void Init (Action initEndEvent = null)
        {
            RequestHomeIndex(initEndEvent);
            SetCurrentBannerID(0);
            // Runs when the circular scroll settles. The settled item's BannerIndex becomes the
            // marked dot, the arrows come back, and the timer restarts with that banner's
            // DisplayTime.
            scrollBanner.OnCompleteSequence = items =>
            {
                var data = scrollBanner.TargetItem.GetComponent<HomeBannerSetting>();
                SetCurrentBannerID(data.BannerIndex);
                leftArrowButton.interactable = true;
                rightArrowButton.interactable = true;
                isAutoChange = true;
                bannerTimer = data.DisplayTime;
            };
			// A drag takes over from the arrows and the timer until OnCompleteSequence fires.
			scrollRect.OnBeginDragAsObservable().Subscribe(_ =>
			{
                leftArrowButton.interactable = false;
                rightArrowButton.interactable = false;
                isAutoChange = false;
            }).AddTo(gameObject);

			SingletonMonoBehaviour<CardManager>.Instance.RemoveAllResourceData();

			teamSelectButton.OnClickAsObservable().Subscribe(_ => ChangeChildScene(Scenes.TeamSelect)).AddTo(gameObject);
			storySelectButton.OnClickAsObservable().Subscribe(_ => ChangeChildScene(Scenes.StorySelect)).AddTo(gameObject);
			dancerTopButton.OnClickAsObservable().Subscribe(_ => ChangeChildScene(Scenes.DancerTop)).AddTo(gameObject);
			unitMakeTopButton.OnClickAsObservable().Subscribe(_ => ChangeChildScene(Scenes.TeamFormation)).AddTo(gameObject);
			cardListTopButton.OnClickAsObservable().Subscribe(_ => ChangeChildScene(Scenes.CardList)).AddTo(gameObject);
			gachaButton.OnClickAsObservable().Subscribe(_ => ChangeChildScene(Scenes.Gacha)).AddTo(gameObject);
			errandButton.OnClickAsObservable().Subscribe(_ => SetErrand()).AddTo(gameObject);
			newsButton.OnClickAsObservable().Subscribe(_ => CreateNewsPopup()).AddTo(gameObject);
			presentButton.OnClickAsObservable().Subscribe(_ => CreatePresentBoxPopup()).AddTo(gameObject);
			missionButton.OnClickAsObservable().Subscribe(_ => ChangeChildScene(Scenes.Mission)).AddTo(gameObject);
			// The event scene receives the eventId from the home response, with Home as the scene
			// to return to.
			eventButton.OnClickAsObservable().Subscribe(_ => ChangeChildScene(Scenes.EventTop, new EventSceneData(eventId, Scenes.Home))).AddTo(gameObject);
			uiHideButton.OnClickAsObservable().Subscribe(_ => ShowUI(false)).AddTo(gameObject);
			uiShowButton.OnClickAsObservable().Subscribe(_ => ShowUI(true)).AddTo(gameObject);
			leftArrowButton.OnClickAsObservable().Subscribe(_ => SlideBanners(true)).AddTo(gameObject);
			rightArrowButton.OnClickAsObservable().Subscribe(_ => SlideBanners(false)).AddTo(gameObject);
		}

        /// <summary>ホームのUIの表示を切り替える（非表示の間は表示ボタンだけが出る）.</summary>
        private void ShowUI(bool isShow)
        {
            uiObject.SetActive(isShow);
            uiHideButton.gameObject.SetActive(isShow);
            uiShowButton.gameObject.SetActive(!isShow);
        }

        /// <summary>プレゼントボックスを開く.</summary>
        private void CreatePresentBoxPopup()
        {
            // The popup loads its data with Init before opening. The dialog object is destroyed
            // once that chain completes, and AddTo(this) disposes the subscription if this
            // component is destroyed first.
            var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(presentBoxPopupPrefab);
            var presentBox = (PresentBoxPopup)popup.Popup;
            presentBox.Init().ContinueWith(_ => presentBox.Open()).Subscribe(x =>
            {
            }, () =>
            {
                Destroy(popup.gameObject);
            }).AddTo(this);
        }

        /// <summary>
        /// Sets the marked banner and recolours every dot. An ID outside the dot list leaves all
        /// dots in the default colour.
        /// </summary>
        void SetCurrentBannerID (int ID)
        {
            currentBannerID = ID;
            for (int i = 0; i < carouselsList.Count; i++)
            {
                carouselsList[i].color = (i == currentBannerID) ? carouselSelectColor : carouselDefaultColor;
            }
        }

        /// <summary>
        /// Callback from the circular scroll. It fills a banner item from bannerDataArray[index]
        /// and gives it TapBannerButton as its tap handler.
        /// </summary>
        private void SetBannerItem (Transform trans, int index)
        {
            var data = trans.GetComponent<HomeBannerSetting>();
            data.SetBanner(index, bannerDataArray[index].LinkType, bannerDataArray[index].LinkName, bannerDataArray[index].BannerSprite, bannerDataArray[index].DisplayTime,TapBannerButton);
		}

        /// <summary>
        /// The left arrow moves the content right by one banner width and selects the previous
        /// banner; the right arrow does the reverse. The arrows and dragging stay disabled for the
        /// 0.5 second tween.
        /// </summary>
        void SlideBanners(bool leftFlag)
        {
            isAutoChange = false;
            var pos = leftFlag ? 1 : -1;

            leftArrowButton.interactable = false;
            rightArrowButton.interactable = false;

            scrollRect.enabled = false;

            content.DOAnchorPosX(imgBanner.rectTransform.sizeDelta.x * pos, 0.5f).SetRelative().OnComplete(() =>
            {
                leftArrowButton.interactable = true;
                rightArrowButton.interactable = true;
				scrollRect.enabled = true;
            });
			
			// Wrap-around example with 3 banners: left from ID 0 gives -1, which wraps to 2. Right
			// from ID 2 gives 3, which wraps to 0.
			currentBannerID -= pos;
			if (currentBannerID > bannerDataArray.Length - 1) currentBannerID = 0;
			else if (currentBannerID < 0) currentBannerID = bannerDataArray.Length - 1;
			
			SetCurrentBannerID(currentBannerID);
            // The next auto-advance waits for the new banner's own DisplayTime.
            bannerTimer = bannerDataArray[currentBannerID].DisplayTime;
            isAutoChange = true;
        }

        /// <summary>
        /// Link type 1 opens the news entry named by linkName, type 2 opens linkName as a URL, and
        /// type 3 parses it as a Scenes member and changes scene. Any other type does nothing.
        /// </summary>
        private void TapBannerButton(string linkName, int linkType)
        {
            if (linkType == 1)
            {
                var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(newsPopupPrefab);
                var nextNews = (NewsPopup)popup.Popup;
                nextNews.Initialize(linkName).Open().Subscribe(x =>
                {
                }, () =>
                {
                    Destroy(popup.gameObject);
                }).AddTo(this);
            }
            else if (linkType == 2)
            {
                Application.OpenURL(linkName);
            }
            else if (linkType == 3)
            {
                // A name that is not a Scenes member makes Enum.Parse throw.
                ChangeChildScene((Scenes)Enum.Parse(typeof(Scenes), linkName));
            }
        }

        private void RequestHomeIndex(Action initEndEvent = null)
        {
            var request = new HomeIndex();
            // Written in the OnNext handler and read in the completion handler below.
            var bannerShow = false;
            // The error handler is empty. Under Rx rules a failed sequence never reaches the
            // completion handler, so banners and characters are set up only after a successful
            // response.
            request.OnRequestAsObservable<HomeIndex>().Subscribe(
                (HomeIndex nwData) =>
                {
                    bgImageName = nwData.ResponseData.BackgroundImageName;
                    eventId = nwData.ResponseData.EventId;
                    unreadStoryNotice.SetActive(nwData.ResponseData.StoryUnreadCount > 0);
                    unreadNewsNotice.SetActive(nwData.ResponseData.IsNewsAdded);
                    existPresentNotice.SetActive(nwData.ResponseData.PresentCount > 0);
                    missionNotice.SetActive(nwData.ResponseData.IsMissionFlag);
                    gachaNoticeTextObj.SetActive(!string.IsNullOrEmpty(nwData.ResponseData.GachaNoticeText));
                    gachaNoticeText.text = nwData.ResponseData.GachaNoticeText;

                    // The normal bonus is stored only when flagged, and the special and total
                    // lists only when they are non-empty, copied into new arrays. Leaving them
                    // null is what tells homeDefaultEvent there is no bonus to show.
                    if (nwData.ResponseData.HasNormalLoginBonus)
                    {
                        normalLoginBonus = nwData.ResponseData.NormalLoginBonus;
                    }

                    if (nwData.ResponseData.SpecialLoginBonusList != null && nwData.ResponseData.SpecialLoginBonusList.Length > 0)
                    {
                        specialLoginBonus = new SpecialLoginBonusData[nwData.ResponseData.SpecialLoginBonusList.Length];
                        nwData.ResponseData.SpecialLoginBonusList.CopyTo(specialLoginBonus,0);
                    }

                    if (nwData.ResponseData.TotalBonusList != null && nwData.ResponseData.TotalBonusList.Length > 0)
                    {
                        totalLoginBonus = new TotalBonusData[nwData.ResponseData.TotalBonusList.Length];
                        nwData.ResponseData.TotalBonusList.CopyTo(totalLoginBonus,0);
                    }

                    isNewsAdded = nwData.ResponseData.IsNewsAdded;

                    // An empty or missing list is stored as null, so ShowForcedNews and
                    // homeDefaultEvent skip pickup news.
                    if (nwData.ResponseData.NewsList != null && nwData.ResponseData.NewsList.Length > 0)
                    {
                        newsData = new NewsData[nwData.ResponseData.NewsList.Length];
                        nwData.ResponseData.NewsList.CopyTo(newsData,0);
                    }
                    else
                    {
                        newsData = null;
                    }

                    UserMaster.SetActionValue(nwData.ResponseData.UserData);

                    var bannerList = nwData.ResponseData.BannerList;
                    if (nwData.ResponseData.BannerList != null && nwData.ResponseData.BannerList.Length > 0)
                    {
                        // Each BannerData starts loading its sprite in its constructor.
                        // SetBannerShow waits for the texture loader before it reads them.
                        bannerDataArray = new BannerData[bannerList.Length];
                        for (var i = 0; i < bannerList.Length; i++)
                        {
                            bannerDataArray[i] = new BannerData(bannerList[i].BannerPath, 
                                                                bannerList[i].LinkType, 
                                                                bannerList[i].LinkName, 
                                                                bannerList[i].DisplayTime);
                        }
                        bannerShow = true;
                    }
                    else
                    {
                        bannerShow = false;
                    }

                    SetErrandStatus(nwData.ResponseData.ErrandStatus);
                    SetEventStatus();

                    adrenalineBurstObj.SetActive(nwData.ResponseData.IsAdrenalineBurst);

                    voiceMessageData = nwData.ResponseData.VoiceMessageList;
                    
                    // The favourite team is stored and then read back as HomeTeamDeck. Its dancer
                    // list decides which characters SetHomeCharacter places.
                    SingletonMonoBehaviour<TeamManager>.Instance.SetFavoriteTeamID(nwData.ResponseData.FavoriteTeamId);
                    HomeTeamDeck = SingletonMonoBehaviour<TeamManager>.Instance.GetFavoriteTeam();
                        
                }, (Exception ex) =>
                {
                }, () =>
                {
                    // The banner area stays hidden until SetBannerShow has built the carousel.
                    bannerParent.SetActive(false);
                    if (bannerShow) StartCoroutine(SetBannerShow(bannerShow));

                    // Runs after the OnNext handler, so HomeTeamDeck, voiceMessageData and the
                    // bonus fields are already filled.
                    SetHomeCharacter(initEndEvent: initEndEvent);
                });
        }

        /// <summary>
        /// Started from RequestHomeIndex only when bannerShow is true, so the area is shown at the
        /// end.
        /// </summary>
        private IEnumerator SetBannerShow(bool bannerShow)
        {
            // Waits until the texture loader is idle, so the sprites requested by BannerData exist
            // before the items are built.
            while (TextureLoader.IsLoading)
            {
                yield return null;
            }
                    
            // Carousel
            scrollBanner.Initialize(bannerDataArray.Length, SetBannerItem);
            // Creates one dot per banner, cloned from the template image under pageCtrl.
            for (int i = 0; i < bannerDataArray.Length; i++)
            {
                var carousel = Instantiate(imgCarousel.gameObject, pageCtrl.transform);
                carousel.SetActive(true);
                carouselsList.Add(carousel.GetComponent<Image>());
            }
            SetCurrentBannerID(currentBannerID);

            // Counts down each frame, and when the timer drops below zero the carousel slides to
            // the next banner, which resets the timer. A DisplayTime of zero or less stops the
            // Where filter from passing, so that banner stays until the user moves it.
            this.UpdateAsObservable().Where(_ => isAutoChange && bannerTimer > 0.0f).Subscribe(_ =>
            {
                bannerTimer -= Time.deltaTime;
                if (bannerTimer < 0.0f)
                {
                    SlideBanners(false);
                }
            }).AddTo(this);

            bannerParent.SetActive(bannerShow);
        }

        /// <summary>
        /// Sets the message and the speaker name without touching the window alpha, unlike
        /// ShowMessage.
        /// </summary>
        public void SetTextMessage(string message, string charaText)
        {
            messageText.text = message;
            nameCharacterText.text = charaText;
        }

        /// <summary>
        /// Fades the message window's canvas group to the given alpha over duration seconds using
        /// DOTween.
        /// </summary>
        public void SetTextWindow(float alpha, float duration)
        {
            windowImg.DOFade(alpha, duration);
        }

        /// <summary>
        /// Three slot positions, with 0 the centre slot used for the speaking character. Any posId
        /// of 3 or more yields Vector3.zero.
        /// </summary>
        private Vector3 CharacterPosition(int posId)
        {
            var pos = new [] { new Vector3(-0.295f, -0.275f, -41.47f), new Vector3(0.24f, -0.275f, 8.6266f), new Vector3(0.94f, -0.275f, 8.6266f) };
            return pos.Length <= posId ? Vector3.zero : pos[posId];
        }
		
        /// <summary>
        /// Chains a step onto the caller's initEndEvent. Delegates combine in order, so the
        /// caller's action runs first and then homeDefaultEvent is handed to ShowFirstTransit.
        /// </summary>
        private void SetHomeCharacter(Action initEndEvent = null)
        {
            Action homeDefaultEvent = null;
			// The lambda captures the homeDefaultEvent variable, not its current null value.
			// ShowFirstTransit therefore receives the event assigned after all the characters have
			// loaded.
			initEndEvent += () =>
			{
                ShowFirstTransit(homeDefaultEvent);
                SetFirstTransitButton(true);
            };

            scenarioPlayer = base.GetComponent<ScenarioPlayer>();
            scenarioPlayer.Scenario3d = view3d;
			
			ScenarioActorAnimationData.LoadAsObservable().Subscribe(__asset =>
			{
				view3d.AnimationClips = __asset.animations;

				var list = new List<IObservable<UniRx.Unit>>();

				// One handler per dancer. Later code indexes slots 0 to 2, so the team needs at
				// least three dancers, and voiceMessageData needs an entry for each dancer.
				charaClickList = new ModelClickHandler[HomeTeamDeck.DancerDataList.Count];

				for(var i = 0; i < HomeTeamDeck.DancerDataList.Count; ++i)
				{
					// The character enum is built from the numeric hash of the card's character
					// ID.
					var charaId = (CharaId)Enum.ToObject(typeof(CharaId), HomeTeamDeck.DancerDataList[i].GetCharacterData().CharacterID.GetHashCode());
					// Copy of the loop index. The Do callback runs after the loop has moved on, so
					// capturing i directly would give every callback its final value.
					var requestIdx = i;
					// Each SetChara stream places one dancer in slot i. Its Do step attaches the
					// click handler with that slot's voice data, rotates the actor by
					// SetActorRotation and sets face 1.
					list.Add(view3d.SetChara(charaId, CharacterPosition(i), HomeTeamDeck.DancerDataList[i].CostumeID, defaultPose, true).Do(_ =>
					{
						var c = view3d.GetActor(charaId).gameObject.AddComponent<ModelClickHandler>();
						c.VoiceData = voiceMessageData[requestIdx];

						c.Initialize(this, charaId, requestIdx);
						charaClickList[requestIdx] = c;
						view3d.GetActor(charaId).transform.rotation = SetActorRotation(requestIdx);
						scenarioPlayer.ChangeFace(charaClickList[requestIdx].CharaID, 1).Subscribe();
					}));
				}

				// Continues only after every character has been placed, so charaClickList is fully
				// populated below.
				list.WhenAll().Subscribe(_ =>
				{
					homeDefaultEvent = () =>
					{
						// When there is no bonus of any kind, taps unlock immediately. Either the
						// pickup news opens, and closing it plays the centre voice, or the centre
						// character's home voice plays directly.
						if (normalLoginBonus == null && specialLoginBonus == null && totalLoginBonus == null)
						{
							IsTapLock = false;
                            if (newsData != null && newsData.Length > 0)
                            {
                                ShowPickUpNews(true);
                            }
                            else
                            {
                                ScenarioHomeDataPlayback(charaClickList[0].CharaID, charaClickList[0].GetVoiceID());
                            }
						}
						else
						{
							// When there is a bonus, taps stay locked until LoginUpdated has shown
							// every bonus popup and any forced news.
							IsTapLock = true;
							StartCoroutine(LoginUpdated());
						}
					};

					// Below rank 5 the errand button is greyed, matching the rank check in
					// SetErrand.
					if (UserMaster.UserData.Rank < 5)
					{
						errandButton.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
					}
					
					// The two side characters face each other, and the centre character is left as
					// placed.
					SetHomeCharaLookAt(charaClickList[1].CharaID, (LookAtTarget) charaClickList[2].CharaID).Subscribe();
					SetHomeCharaLookAt(charaClickList[2].CharaID, (LookAtTarget) charaClickList[1].CharaID).Subscribe();
                    
					base.Init(initEndEvent);
				}).AddTo(gameObject);
				
			});
        }

        /// <summary>
        /// Swaps the centre character with the one at posId. Example with slots A, B, C and posId
        /// 2: CharaList keeps only B, so A and B turn to each other. C turns to the front and moves
        /// to the centre with its own costume, A moves to slot 2, and A's voice is stopped.
        /// </summary>
        public void CharacterPosChange(int posId) {
            var CharaList = charaClickList.ToList(); 

            CharaList.Remove(charaClickList[0]);
            CharaList.Remove(charaClickList[posId]);

            SetHomeCharaLookAt(charaClickList[0].CharaID, (LookAtTarget)CharaList[0].CharaID).Subscribe();
            SetHomeCharaLookAt(CharaList[0].CharaID, (LookAtTarget)charaClickList[0].CharaID).Subscribe();
            SetHomeCharaLookAt(charaClickList[posId].CharaID, LookAtTarget.Front).Subscribe();

            // Slots hold handlers rather than dancers, so each costume is found by matching the
            // character ID in the team deck.
            var center_change_costume_id = HomeTeamDeck.DancerDataList.FirstOrDefault(d => (int)d.GetCharacterID() == (int)charaClickList[posId].CharaID).CostumeID;
            view3d.SetChara(charaClickList[posId].CharaID, CharacterPosition(0), center_change_costume_id, defaultPose, true).Subscribe();

            var sub_change_costume_id = HomeTeamDeck.DancerDataList.FirstOrDefault(d => (int)d.GetCharacterID() == (int)charaClickList[0].CharaID).CostumeID;
            view3d.SetChara(charaClickList[0].CharaID, CharacterPosition(posId), sub_change_costume_id, defaultPose, true).Subscribe();

			scenarioPlayer.ChangeFace(charaClickList[0].CharaID, 1).Subscribe();

			// Stops the old centre character's lip-sync voice if it is still playing.
			var ch_info = charaClickList[0].actor.LipSync.CurrPlayInfo;
            if (SoundManager.IsPlaying(ch_info))
            {
                SoundManager.Stop(ch_info);
            }

			// Runs on the next LateUpdate, after charaClickList has been re-sorted below. At that
			// point index 0 is already the new centre and posId the old one, so each gets the
			// rotation for its new slot and has its spring reset.
			this.LateUpdateAsObservable().Take(1).Subscribe(_ =>
            {
                charaClickList[0].transform.rotation = SetActorRotation(0);
                charaClickList[posId].transform.rotation = SetActorRotation(posId);
                charaClickList[0].actor.Spring.Reset();
                charaClickList[posId].actor.Spring.Reset();
            });
			
			// Swaps the two position IDs, then sorts the array by them, so the array index follows
			// the new slots again.
			charaClickList[0].SetPositionID(posId);
            charaClickList[posId].SetPositionID(0);

            charaClickList = charaClickList.OrderBy(s => s.PositionID).ToArray();
        }

        /// <summary>
        /// Every caller here subscribes straight away to the returned look-at stream.
        /// </summary>
        private IObservable<UniRx.Unit> SetHomeCharaLookAt(CharaId id, LookAtTarget target)
		{
			return scenarioPlayer.LookAt(id, target);
        }

        public void ScenarioHomeDataPlayback(CharaId charaID, int voiceID)
        {
            // Accepts at most one request per frame; a second call within the same frame is
            // dropped.
            var currentFrame = Time.frameCount;

            if (lastTapFrame < currentFrame)
            {
                lastTapFrame = currentFrame;

                var fileName = string.Format(scenarioVoiceDataFormat, charaID.GetHashCode(), voiceID);
                // The character's enum name is shown as the speaker name.
                nameCharacterText.text = charaID.ToString();
                
                // IsScenarioPlayback is cleared only on a Finsished result. Any other result leaves
                // it true.
                IsScenarioPlayback = true;
                // Initializes the player with the scenario file and the VOICE_MENU cue sheet, then
                // plays that file.
                scenarioPlayer.Initialize (fileName, voiceCueSheetNames: new[]{ "VOICE_MENU" }).ContinueWith(_ =>
                {
                    return scenarioPlayer.Play (fileName);
                }).Subscribe(result =>
                {
                    switch (result.ResultType)
                    {
                        case ScenarioPlayerResult.Type.Finsished:
                            IsScenarioPlayback = false;
                            break;
                    }
                }).AddTo (this);
            }
        }

        public void ScenarioHomeDataSkip()
        {
            scenarioPlayer.Skip();
        }

        public void ScenarioFastForward()
        {
            scenarioPlayer.FastForward();
        }

        /// <summary>
        /// Shows the bonus popups first, then the forced news and the home voice, each step waiting
        /// for the previous one to finish.
        /// </summary>
        private IEnumerator LoginUpdated()
        {
            yield return ShowLoginBonus();
            yield return ShowForcedNews();
        }

        /// <summary>
        /// Shows each special bonus in order, then the normal bonus, then each total bonus. Every
        /// popup is awaited to completion and destroyed before the next one is created.
        /// </summary>
        private IEnumerator ShowLoginBonus()
        {
            if (specialLoginBonus != null && specialLoginBonus.Length > 0)
            {
                for (int i = 0; i < specialLoginBonus.Length; i++)
                {
                    var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(specialLoginBonusPopupPrefab);
                    var specialBonus = (SpecialLoginBonusPopup)popup.Popup;
                    yield return specialBonus.Initialize(specialLoginBonus[i]).ContinueWith(_ => specialBonus.Open()).ToYieldInstruction().AddTo(this);
                    Destroy(popup.gameObject);
                }
            }

            // A CharacterId of 0 shows no normal bonus popup, even when the bonus was stored.
            if (normalLoginBonus != null && normalLoginBonus.CharacterId != 0)
            {
                var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(normalLoginBonusPopupPrefab);
                var normalBonus = (NormalLoginBonusPopup)popup.Popup;
                var label = string.Format(voiceFormat,normalLoginBonus.CharacterId,normalLoginBonus.VoiceId);
                // The login voice starts once the popup has initialized. Its playInfo is what
                // ShowForcedNews waits on.
                yield return normalBonus.Initialize(normalLoginBonus).Do(_ =>
                {
                    playInfo = SoundUtility.PlayVoice(label);
                }).ContinueWith(_ => normalBonus.Open()).ToYieldInstruction().AddTo(this);
                Destroy(popup.gameObject);
            }

            if (totalLoginBonus != null && totalLoginBonus.Length > 0)
            {
                for (int i = 0; i < totalLoginBonus.Length; i++)
                {
                    var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(totalLoginBonusPopupPrefab);
                    var totalBonus = (TotalLoginBonusPopup)popup.Popup;
                    yield return totalBonus.Initialize(totalLoginBonus[i].TotalDay,
                                                            totalLoginBonus[i].Reward.AddCount,
                                                            totalLoginBonus[i].Reward.ItemName,
                                                            totalLoginBonus[i].Reward.ItemId,
                                                            (ItemType)totalLoginBonus[i].Reward.ItemType).Open().ToYieldInstruction().AddTo(this);
                    Destroy(popup.gameObject);
                }
            }
        }

        private IEnumerator ShowForcedNews()
        {
            if (newsData != null && newsData.Length > 0)
            {
                // Set before the popup opens, and cleared by ShowPickUpNews in its close callback.
                // The call passes no flag, so the popup does not play the voice itself; the voice
                // plays after the wait below.
                isForcedDisplayNews = true;
                ShowPickUpNews();
            }

            // Holds the tap lock until the forced pickup news is closed. When a login voice was
            // started, it also waits until that playback's status reads Removed. Only after that
            // does the centre character's home voice play.
            while (isForcedDisplayNews || (playInfo != null && SoundManager.GetStatus(playInfo) != CriAtomExPlayback.Status.Removed))
            {
                yield return null;
            }
            IsTapLock = false;
            ScenarioHomeDataPlayback(charaClickList[0].CharaID, charaClickList[0].GetVoiceID());
        }

        /// <summary>
        /// Clears the cached pickup news and the unread badge before opening. The list popup is
        /// therefore initialized with null news and the true flag, and any later pickup news check
        /// finds nothing.
        /// </summary>
        private void CreateNewsPopup(bool isLogin = false)
        {
            newsData = null;
            unreadNewsNotice.SetActive(false);

            var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(newsPopupPrefab);
            var nextNews = (NewsPopup)popup.Popup;
            nextNews.Initialize(newsData, true).Open().Subscribe(x =>
            {
            }, () =>
            {
                Destroy(popup.gameObject);
                isNewsAdded = false;
            }).AddTo(this);
        }

        /// <summary>
        /// Start leaves the errand openable with no status art. Running disables the button,
        /// registers a local completion notification and starts a countdown. Finished enables the
        /// button with the finish art. Any other status value changes nothing.
        /// </summary>
        private void SetErrandStatus(ErrandStatusData statusData)
        {
            errandStatusType = statusData.StatusType;

            if (errandStatusType == (int)Errand.ErrandController.ErandStatusEnum.Start)
            {
                errandButton.interactable = true;
                errandRunningObj.SetActive(false);
                errandFinishObj.SetActive(false);
            }
            else if (errandStatusType == (int)Errand.ErrandController.ErandStatusEnum.Running)
            {
                errandRunningObj.SetActive(true);
                errandButton.interactable = false;
                remainingTime = statusData.RemainingTime;

                Game.Require.DontDestroy<LocalNotificationManager>.Instance.RegisterErrandCompletedNotification(statusData.RemainingTime);

                int hour, minutes, seconds;
                string timeText = string.Empty;
                remainingTimeText.text = timeText;

                // Each LateUpdate renders the remaining time, then subtracts unscaled frame time;
                // the stream ends once remainingTime goes negative. Example: 3725 seconds is 1
                // hour, 2 minutes and 5 seconds, so the hour-minute text is used. At 59.5 seconds
                // hour and minutes are 0, and the seconds text shows 59.
                Observable.EveryLateUpdate().TakeWhile(_ => remainingTime >= 0).Subscribe(_ =>
                {
                    hour = (int)(remainingTime / hourToSec);
                    minutes = (int)(remainingTime % hourToSec / minToSec);
                    seconds = (int)(remainingTime % hourToSec % minToSec);

                    if (hour > 0)
                    {
                        timeText = LocalizeTextManager.GetText(TextType.Errand.HourMinutes);
                        remainingTimeText.text = string.Format(timeText, sizeChanger(hour), sizeChanger(minutes));
                    }
                    else if (minutes > 0)
                    {
                        timeText = LocalizeTextManager.GetText(TextType.Errand.MinutesSeconds);
                        remainingTimeText.text = string.Format(timeText, sizeChanger(minutes), sizeChanger(seconds));
                    }
                    else if (seconds >= 0)
                    {
                        timeText = LocalizeTextManager.GetText(TextType.Errand.Seconds);
                        remainingTimeText.text = string.Format(timeText, sizeChanger(seconds));
                    }
                    remainingTime -= Time.unscaledDeltaTime;
                }, () =>
                {
                    // When the countdown ends, the button switches to the finished state locally,
                    // with no new request.
                    errandStatusType = (int)Errand.ErrandController.ErandStatusEnum.Finished;
                    errandButton.interactable = true;
                    errandRunningObj.SetActive(false);
                    errandFinishObj.SetActive(true);
                    // Selectable.image sets the button's target graphic, so the finish image takes
                    // over the state tinting.
                    errandButton.image = errandFinishImage;
                }).AddTo(this);
            }
            else if (errandStatusType == (int)Errand.ErrandController.ErandStatusEnum.Finished)
            {
                errandButton.interactable = true;
                errandFinishObj.SetActive(true);
                errandButton.image = errandFinishImage;
            }
        }

        string sizeChanger(int time)
        {
            return string.Format(sizeFormat, time);
        }

        /// <summary>
        /// Below rank 5 only an explanation dialog opens. Otherwise the errand scene opens for
        /// Start or Finished status, and a tap during a running errand does nothing.
        /// </summary>
        private void SetErrand()
        {
            if (UserMaster.UserData.Rank < 5)
            {
                var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                popup.Open(LocalizeTextManager.GetText(TextType.Errand.AboutErrand),
                           LocalizeTextManager.GetText(TextType.Errand.ErrandRestriction),
                           LocalizeTextManager.GetText(TextType.Common.OK),
                           true)
                     .Subscribe(_ => { });
            }
            else
            {
                if (errandStatusType == (int)Errand.ErrandController.ErandStatusEnum.Start ||
                    errandStatusType == (int)Errand.ErrandController.ErandStatusEnum.Finished)
                {
                    ChangeChildScene(Scenes.Errand);
                }
            }
        }

        /// <summary>
        /// Y angles of 180, 150 and 210 for slots 0, 1 and 2. Any index outside 0 to 2 throws.
        /// </summary>
        private Quaternion SetActorRotation(int index)
        {
            var rot = new [] { new Vector3(0f, 180f, 0f), new Vector3(0f, 150f, 0f), new Vector3(0f, 210f, 0f) };
            var rotation = new Quaternion();
            rotation.eulerAngles = rot[index];

            return rotation;
        }

        /// <summary>
        /// Called with true from homeDefaultEvent, where closing the popup starts the centre voice.
        /// ShowForcedNews calls it without the flag and plays the voice itself after its wait.
        /// </summary>
        private void ShowPickUpNews(bool isSecondForcedDisplayed = false)
        {
            unreadNewsNotice.SetActive(false);

            var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(pickUpNewsPopupPrefab);
            var pickUp = (PickUpNewsPopup)popup.Popup;
            pickUp.Initialize(newsData).ContinueWith(_ => pickUp.Open()).Subscribe(x =>
            {
            }, () =>
            {
                Destroy(popup.gameObject);
                isNewsAdded = false;
                // Clearing this releases the wait loop in ShowForcedNews.
                isForcedDisplayNews = false;
                if(isSecondForcedDisplayed){
                    ScenarioHomeDataPlayback(charaClickList[0].CharaID, charaClickList[0].GetVoiceID());
                }
            }).AddTo(this);
        }

        private void SetEventStatus()
        {
            //イベントステータス設定（eventIdはRequestHomeIndexで取得済み）
            eventButton.gameObject.SetActive(eventId != 0);

            //eventが開催中 AND bundle及びAssetDataのロードが成功したらSpriteをセット
            if (eventId != 0)
            {
                // Both the bundle path and the asset path are derived from eventId.
                AssetLoader.LoadAsObservable<EventAssetData>(AssetPath.EventAssetBundlePath(eventId),
                                                             AssetPath.EventAssetDataPath(eventId)).Subscribe(data =>
                {
                    eventButton.image.sprite = data.HomeEventSprite;
                }, ex =>
                {
                    // A failed load leaves the button shown but with no sprite.
                    eventButton.image.sprite = null;
                })
                .AddTo(this);
            }
        }

        /// <summary>
        /// Drops the references to the data cached from the home response.
        /// </summary>
        private void OnDestory()
        {
            HomeTeamDeck = null;
            playInfo = null;
            normalLoginBonus = null;
            specialLoginBonus = null;
            totalLoginBonus = null;
            voiceMessageData = null;
            newsData = null;
        }

        /// <summary>
        /// Banner entry built from the server list. Its sprite arrives asynchronously from the
        /// texture cache, keyed by the file name of the path.
        /// </summary>
        private class BannerData
		{
            public string BannerPath { get; private set; }
			public int LinkType { get; private set; }
			public string LinkName { get; private set; }
            public float DisplayTime { get; private set; }
			public Sprite BannerSprite { get; private set; }

            public BannerData(string path, int type, string linkName, float time)
            {
                BannerPath = path;
                LinkType = type;
				LinkName = linkName;
                DisplayTime = time;

                if (!string.IsNullOrEmpty(BannerPath))
                {
                    string key = Path.GetFileName(BannerPath);
                    // The sprite is assigned in the callback, so BannerSprite stays null until the
                    // load finishes; this is why SetBannerShow waits on the loader.
                    TextureLoader.LoadSpriteOnCache(BannerPath, key, null, sprite => { BannerSprite = sprite; });
                }
                else
                {
                    // A banner without a path keeps a null sprite.
                    BannerSprite = null;
                }
            }
        }
    }
}
