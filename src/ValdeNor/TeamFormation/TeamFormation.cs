/*
 * Runs the team-formation menu screen. It shows one team deck at a time and lets the player page
 * between decks, swap members by drag and drop, rename the team, mark it as favorite, change a
 * member's killer trick or illustration, or take a recommended line-up. Each edit sends a network
 * request; the response is written into TeamManager's current team, and the screen is then redrawn
 * through SetTeamUI and, when portraits change, Createcharacter. The screen keeps its own 1-based
 * deck number in currentID, and ChangeTeam copies it to TeamManager.CurrentTeamID before
 * redrawing, so later requests read the ID from the manager. Costume sprites are cached by
 * character and costume, so paging back to a deck reuses images that are already loaded.
 */
using Cysharp.Text;
using DG.Tweening;
using Game;
using Game.FlickTrigger;
using Game.UIEventTrigger;
using VELBEVEX;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;
using ValdeNor.Card;
using ValdeNor.Character;
using ValdeNor.Menu;
using ValdeNor.SoulLink;
using ValdeNor.Team;
using ValdeNor.UI;
using SceneManage;
using SceneManage.Scene;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.TeamFormation {
	public class TeamFormation : MenuChildScene {

		[SerializeField]
		[Header("選択されたカルーセルの色")]
		Color carouselSelectColor = Color.red;

		[SerializeField]
		[Header("デフォルトでのカルーセルの色")]
		Color carouselDefaultColor = Color.white;

		[SerializeField]
		Button leftBtton;
		[SerializeField]
		Button rightBtton;
		[SerializeField]
		Button teamNameButton;
		[SerializeField]
		Button soulLinkButton;
		[SerializeField]
		Button switchingButton;
		[SerializeField]
		Button recommendButton;
		[SerializeField]
		Button favoriteButton;

		[SerializeField]
		GameObject favoriteOn;
		[SerializeField]
		GameObject favoriteOff;

		[SerializeField]
		Text teamName;
		[SerializeField]
		Text centerSkill;
		[SerializeField]
		Text CenterSkillDescription;
		[SerializeField]
		Text overAllActive;
		[SerializeField]
		Text overAllStylish;
		[SerializeField]
		Text overAllElegant;

		[SerializeField]
		FlickTrigger flickTrigger;
		[SerializeField]
		UIEventTrigger[] dancerDragAndDrop;
		[SerializeField]
		SelectDancerController[] selectDancerControllers;

		[SerializeField]
		SoulLinkTriangle soulLinkTriangle;
		[SerializeField]
		Button soulLickOffTrigger;

		[SerializeField]
		Transform carouselTrans;
		[SerializeField]
		GameObject carousel;

		[SerializeField]
		TeamNamePopup teamNamePopupPrefab;

		[SerializeField]
		KillerTrickListPopup killerTrickListPopupPrefab;

		[SerializeField]
		RecommendPopup recommendPopupPrefab;

		[SerializeField]
		Button UIOffButton;

		[SerializeField]
		Canvas[] UIOffCanvasList;

		[SerializeField]
		Button UIOnOffTrigger;

		private TeamDeck currentTeam;

		/// <summary>
		/// The 1-based deck number on show, kept between 1 and TeamLimitNum by the wrap in
		/// ChangeDeck.
		/// </summary>
		private int currentID = 1;

		/// <summary>
		/// The paging step (-1, +1 or a flick value). ChangeDeck adds it and then resets it to 0.
		/// </summary>
		private int direction;

		/// <summary>
		/// The 0-based member slot last tapped. Requests send it as currentDancer + 1.
		/// </summary>
		private int currentDancer;

		/// <summary>
		/// Set true while Createcharacter is loading portraits and false once every member's sprite
		/// has arrived.
		/// </summary>
		private bool isChangeActor;

		/// <summary>
		/// Toggled between Status and Card by the switching button, then pushed to every member
		/// controller.
		/// </summary>
		private DisplaySwitchingView displaySwitchingView;

		private Image[] carousels;

		private Image[] characterImages;

		/// <summary>
		/// Keyed by the (character ID, costume ID) pair, so each costume icon is loaded at most
		/// once while this screen lives, apart from concurrent first loads.
		/// </summary>
		private Dictionary<KeyValuePair<int, int>, Sprite> costumeSpriteDict = new Dictionary<KeyValuePair<int, int>, Sprite>();

		/// <summary>
		/// 初期化: the current team shown with its carousel, the dancers' taps and the buttons joined.
		/// </summary>
		public override void Init(Action initEndEvent = null) {
			// Opens on the manager's current team rather than the field's default of 1.
			currentID = TeamManager.Instance.CurrentTeamID;
			// The scene held one slot a member; where none were set they are made here, as children of the screen.
			if (dancerDragAndDrop.Length == 0) dancerDragAndDrop = Slots<UIEventTrigger>();
			if (selectDancerControllers.Length == 0) selectDancerControllers = Slots<SelectDancerController>();
			// One carousel marker per deck, so marker i stands for deck i + 1.
			CreateCarousels(TeamManager.Instance.TeamLimitNum);
			InitDancerTapEvent();
			for (int i = 0; i < selectDancerControllers.Length; i++) {
				// The slot index set here comes back as PostID in OnClickDancerAction.
				selectDancerControllers[i].SetPostID(i);
				selectDancerControllers[i].SetButtonAction(OnClickDancerAction);
			}
			// Flick and arrow buttons share one path: set direction, let ChangeDeck wrap
			// currentID, then redraw. ChangeDeck must run first, or ChangeTeam would show the old
			// deck.
			flickTrigger.FlickAction = dir => { direction = dir; ChangeDeck(); ChangeTeam(); };
			leftBtton.OnClickAsObservable().Subscribe(_ => { direction = -1; ChangeDeck(); ChangeTeam(); }).AddTo(this);
			rightBtton.OnClickAsObservable().Subscribe(_ => { direction = 1; ChangeDeck(); ChangeTeam(); }).AddTo(this);
			teamNameButton.OnClickAsObservable().Subscribe(_ => OnClickTeamName()).AddTo(this);
			recommendButton.OnClickAsObservable().Subscribe(_ => OnClickRecommend()).AddTo(this);
			favoriteButton.OnClickAsObservable().Subscribe(_ => OnClickFavorite()).AddTo(this);
			switchingButton.OnClickAsObservable().Subscribe(_ => {
				displaySwitchingView = displaySwitchingView == DisplaySwitchingView.Status ? DisplaySwitchingView.Card : DisplaySwitchingView.Status;
				foreach (var controller in selectDancerControllers) controller.ShowSwithingView(displaySwitchingView);
			}).AddTo(this);
			soulLinkButton.OnClickAsObservable().Subscribe(_ => { soulLinkTriangle.gameObject.SetActive(true); soulLickOffTrigger.gameObject.SetActive(true); }).AddTo(this);
			soulLickOffTrigger.OnClickAsObservable().Subscribe(_ => { soulLinkTriangle.gameObject.SetActive(false); soulLickOffTrigger.gameObject.SetActive(false); }).AddTo(this);
			UIOffButton.OnClickAsObservable().Subscribe(_ => OnClickOnOffUI(false)).AddTo(this);
			UIOnOffTrigger.OnClickAsObservable().Subscribe(_ => OnClickOnOffUI(true)).AddTo(this);
			// Hidden at start. OnClickOnOffUI(false) shows it so the player can bring the hidden
			// UI back.
			UIOnOffTrigger.gameObject.SetActive(false);
			// First draw. It needs the carousels and characterImages built above, because
			// ChangeTeam colours one and fills the other.
			ChangeTeam();
			base.Init(initEndEvent);
		}

		/// <summary>メンバー数の枠を、画面の子として作る</summary>
		private T[] Slots<T>() where T : Component {
			// One slot per team member, i.e. TeamManager.MemberNum.
			var slots = new T[TeamManager.MemberNum];
			for (int i = 0; i < slots.Length; i++) slots[i] = Instantiate(carousel, transform).GetComponent<T>();
			return slots;
		}

		private void InitDancerTapEvent() {
			characterImages = new Image[dancerDragAndDrop.Length];

			for (int i = 0; i < dancerDragAndDrop.Length; i++) {
				characterImages[i] = dancerDragAndDrop[i].GetComponent<Image>();
				// Copied into a local so each closure keeps its own slot index instead of the
				// loop's final value.
				int currentIndex = i;
				dancerDragAndDrop[i].MyNumber = currentIndex;

				dancerDragAndDrop[i].DropAction = () => {
					CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_HANASU.ToString());

					// TargetNumber is the slot the dragged image was dropped on. The request sends
					// the dragged slot's 1-based position with the card ID of the dancer at that
					// target.
					DancerData beforeDancerData = TeamManager.Instance.CurrentTeam.DancerDataList[dancerDragAndDrop[currentIndex].TargetNumber];

					var request = new TeamMember(TeamManager.Instance.CurrentTeamID, currentIndex + 1, beforeDancerData.CardID);
					request.OnRequestAsObservable()
						.Subscribe(nwData => {
							// The server's member list replaces the local one. The two portraits
							// are then swapped in place instead of reloaded.
							TeamManager.Instance.CurrentTeam.ChangeTeamData(nwData.ResponseData.TeamDancerList);
							SetTeamUI();
							ChangeActor(currentIndex, dancerDragAndDrop[currentIndex].TargetNumber);
						})
						.AddTo(this);
				};

				dancerDragAndDrop[i].StartDragObjectAction = () => {
					CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_MOTSU.ToString());

					// The source portrait is hidden and the overlay canvases are switched off
					// during the drag. Both come back in EndDragObjectAction.
					characterImages[currentIndex].color = Color.clear;
					SetActiveOnOffUI(false);
				};

				dancerDragAndDrop[i].EndDragObjectAction = () => {
					characterImages[currentIndex].color = Color.white;
					SetActiveOnOffUI(true);
				};

				// A flick on a member only stores the direction and does not page. The next
				// ChangeDeck adds it.
				dancerDragAndDrop[i].FlickAction = (int dir) => {
					direction = dir;
				};
			}
		}

		private void OnClickRecommend() {
			PopupAnimatorCustom recommendPopup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(recommendPopupPrefab);
			RecommendPopup recommendController = recommendPopup.Popup as RecommendPopup;
			// A chosen option sends the recommend request. Completion of the popup stream destroys
			// the popup, whether or not a choice was made.
			recommendController.Open()
				.Subscribe(recommendData => {
					var request = new TeamRecommend(TeamManager.Instance.CurrentTeamID, recommendData.dancerChangeType, recommendData.recommendType);
					request.OnRequestAsObservable()
						.Subscribe(nwData => {
							TeamManager.Instance.CurrentTeam.RecommendTeamData(nwData.ResponseData.DancerList);
							SetTeamUI();
							// A recommendation may replace any member, so every portrait is
							// reloaded, not swapped.
							Createcharacter();
						})
						.AddTo(this);
				},
				() => {
					Destroy(recommendPopup.gameObject);
				})
				.AddTo(this);
		}

		private void OnClickFavorite() {
			// Does nothing, not even the sound, when the shown team is already the favorite.
			if (TeamManager.Instance.FavoriteTeamID != TeamManager.Instance.CurrentTeamID) {
				CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_DECIDE.ToString());

				var request = new TeamFavorite(TeamManager.Instance.CurrentTeamID);
				request.OnRequestAsObservable()
						.Subscribe(nwData => {

							// The favorite ID is taken from the response, not from the request.
							TeamManager.Instance.SetFavoriteTeamID(nwData.ResponseData.TeamId);
							PopupDialog dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();

							dialog.OpenYesNo(
									LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.UnitMake.FavoriteTeamTitle),
									string.Format(LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.UnitMake.FavoriteTeam), TeamManager.Instance.CurrentTeam.TeamName),
									string.Empty,
									LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.OK),
									false,
									false
								)
								.Subscribe(x => {
									// The icons switch only after the confirmation dialog emits.
									favoriteOff.SetActive(false);
									favoriteOn.SetActive(true);
								},
								() => {
									Destroy(dialog.gameObject);
								})
								.AddTo(this);
						})
						.AddTo(this);
			}
		}

		private void OnClickTeamName() {
			PopupAnimatorCustom teamNamePopup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(teamNamePopupPrefab);

			TeamNamePopup popupController = teamNamePopup.Popup as TeamNamePopup;
			// Initialize prefills the input with the current name. The popup emits only when
			// decide is pressed, and the typed text is read then.
			popupController.Initialize().Open().Subscribe(x => {
				string newName = popupController.CurrentTeamName;

				var request = new TeamName(TeamManager.Instance.CurrentTeamID, newName);
				request.OnRequestAsObservable()
					.Subscribe(nwData => {
						//デッキのタイトル名更新
						TeamManager.Instance.CurrentTeam.SetTeamName(nwData.ResponseData.TeamName);
						// Reads the name back from the team, so the label shows the name the
						// server stored.
						teamName.text = TeamManager.Instance.CurrentTeam.TeamName;
					},
					(Exception ex) => {
						if (ex is NetworkException) {
							NetworkException nex = ex as NetworkException;

							// Only this error level and code is handled here: its message is
							// shown, and closing it reopens the naming popup so the player can try
							// again. Other errors pass without action in this handler.
							if (nex.ErrorLevel == ErrorLevel.Others && nex.ErrorCode == 1102) {
								PopupDialog popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
								popup.Open(string.Empty, nex.Message, LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Close), true)
									.Subscribe(_ => {
										OnClickTeamName();
									})
									.AddTo(this);
							}
						}
					})
					.AddTo(this);
			},
			() => {
				// The popup is destroyed when its stream completes, after either close or decide.
				Destroy(teamNamePopup.gameObject);
			})
			.AddTo(this);
		}

		private void OnClickDancerAction(SelectDancerController controller) {
			int selectDancerIndex = controller.PostID;
			// The slot is recorded both on the team and locally. The branches below use
			// currentDancer for positions and list lookups.
			TeamManager.Instance.CurrentTeam.SelectDancerIndex = selectDancerIndex;
			currentDancer = selectDancerIndex;

			switch (controller.SelectDancerOnClick) {
				case SelectDancerOnClick.Card:
					CharacterManager.Instance.CardListCharaID = controller.CharaID;
					// Leaves for the card list in card-select mode, with the tapped character set
					// on CharacterManager first.
					CardListData data = new CardListData(CardListType.CardSelect, Scenes.CardList, new[] { Scenes.CardList });
					ChangeChildScene(Scenes.CardList, data);
					break;

				case SelectDancerOnClick.KillerTrick:
					// The dancer is captured before the popup opens, so the result is applied to
					// this object even if the selection changes later.
					DancerData dancer = TeamManager.Instance.CurrentTeam.DancerDataList[currentDancer];

					PopupAnimatorCustom killerTrickPopup = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(killerTrickListPopupPrefab);
					KillerTrickListPopup popupController = killerTrickPopup.Popup as KillerTrickListPopup;
					popupController.Initialize(dancer.GetCharacterData()).Open().Subscribe(killerTrickID => {
						// Choosing the trick already set sends no request.
						if (killerTrickID != dancer.KillerTrickID) {
							//必殺技を変更する場合は通信する
							var request = new TeamKillerTrick(TeamManager.Instance.CurrentTeamID, currentDancer + 1, killerTrickID);
							request.OnRequestAsObservable()
								.Subscribe(nwData => {
									//ダンサーの必殺技を更新
									dancer.SetKillerTrickID(nwData.ResponseData.KillerTrickId);
									SetTeamUI();
								})
								.AddTo(this);
						}
					},
					() => {
						Destroy(killerTrickPopup.gameObject);
					})
					.AddTo(this);
					break;

				case SelectDancerOnClick.Costume:
					DressingRoomSceneData dressingRoomData = new DressingRoomSceneData(controller.CharaID, DressingRoomType.ChangeCostume, Scenes.DressingRoom, new[] { Scenes.DressingRoom });
					ChangeChildScene(Scenes.DressingRoom, dressingRoomData);
					break;

				case SelectDancerOnClick.Illust:
					PopupDialog changeIllustDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
					changeIllustDialog.OpenYesNo(string.Empty, LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.UnitMake.IllustChange), LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.OK), LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Cancel), true)
						.Subscribe(val => {
							// Only a result of 1 sends the request. Any other value closes the
							// dialog with no change.
							if (val == 1) {
								var request = new TeamIllustChange(TeamManager.Instance.CurrentTeamID, currentDancer + 1);
								request.OnRequestAsObservable()
									.Subscribe(nwData => {
										DancerData selectDinceerData = TeamManager.Instance.CurrentTeam.DancerDataList[currentDancer];
										selectDinceerData.SetIllustChanged(nwData.ResponseData.IsIllustChanged);
										// Only the changed slot is redrawn, not the whole team.
										selectDancerControllers[currentDancer].SetDancerUI(selectDinceerData);
									})
									.AddTo(this);
							}
						})
						.AddTo(this);
					break;
			}
		}

		private void ChangeDeck() {
			//左右切り替え音!
			CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_YOKO_SLIDE_KAKAKA.ToString());

			// Wraps at both ends. With TeamLimitNum 5, deck 5 + 1 gives 6, which becomes 1, and
			// deck 1 - 1 gives 0, which becomes 5.
			currentID += direction;
			if (currentID > TeamManager.Instance.TeamLimitNum) {
				currentID = 1;
			} else if (currentID < 1) {
				currentID = TeamManager.Instance.TeamLimitNum;
			}
			// Cleared so that a later call without a new direction does not page again.
			direction = 0;
		}

		public void ChangeTeam() {
			// Must come first, because SetTeamUI and Createcharacter read
			// TeamManager.Instance.CurrentTeam.
			TeamManager.Instance.CurrentTeamID = currentID;
			SetTeamUI();
			Createcharacter();
			SetCarouselColor();
		}

		private void SetCarouselColor() {
			for (int i = 0; i < carousels.Length; i++) {
				// Carousel index is 0-based and currentID is 1-based, so deck 3 lights carousel 2.
				if (i == currentID - 1) {
					carousels[i].color = carouselSelectColor;
				} else {
					carousels[i].color = carouselDefaultColor;
				}
			}
		}

		public void SetTeamUI() {
			// Caches the team that Createcharacter reads, so SetTeamUI must run before
			// Createcharacter.
			currentTeam = TeamManager.Instance.CurrentTeam;

			teamName.text = currentTeam.TeamName;

			//センタースキル名と内容
			CardData card = CardManager.Instance.GetCardData(currentTeam.Leader.CardID);
			centerSkill.text = card.CenterSkillName;
			CenterSkillDescription.text = card.CenterSkillDescription;

			int active = 0, stylish = 0, elegant = 0;

			//チーム能力
			for (int i = 0; i < TeamManager.MemberNum; i++) {
				CardData memberCard = currentTeam.DancerDataList[i].GetCardData();
				active += memberCard.Active;
				stylish += memberCard.Stylish;
				elegant += memberCard.Elegant;
			}
			overAllActive.text = active.ToString();
			overAllStylish.text = stylish.ToString();
			overAllElegant.text = elegant.ToString();

			//ダンサーUI
			for (int i = 0; i < selectDancerControllers.Length; i++) {
				DancerData dancerData = TeamManager.Instance.CurrentTeam.DancerDataList[i];
				selectDancerControllers[i].SetDancerUI(dancerData);
			}

			// Exactly one of the two icons is visible, depending on whether this deck is the
			// favorite.
			favoriteOff.SetActive(!(TeamManager.Instance.FavoriteTeamID == currentTeam.TeamDeckID));
			favoriteOn.SetActive(TeamManager.Instance.FavoriteTeamID == currentTeam.TeamDeckID);
		}

		//キャラ画像交換
		private void ChangeActor(int afterIndex, int beforeIndex) {
			// Swaps sprites only. Colour and loading state are untouched.
			Sprite tempActorSprite = characterImages[afterIndex].sprite;
			characterImages[afterIndex].sprite = characterImages[beforeIndex].sprite;
			characterImages[beforeIndex].sprite = tempActorSprite;
		}

		//キャラ画像生成
		private void Createcharacter(Action endAction = null) {
			isChangeActor = true;
			int loadCount = 0;

			for (int i = 0; i < TeamManager.MemberNum; i++) {
				int index = i;
				DancerData dancerData = currentTeam.DancerDataList[i];

				// Each slot stays invisible until its sprite arrives. Loads can finish in any
				// order, so loadCount counts callbacks and endAction runs once, after the last
				// one.
				characterImages[index].color = Color.clear;

				LoadCostumeImage((int)dancerData.GetCharacterData().CharacterID, dancerData.CostumeID, (sprite) => {
					// A failed load also reaches here with a null sprite, so the count still
					// reaches MemberNum.
					characterImages[index].color = Color.white;
					characterImages[index].sprite = sprite;
					loadCount++;

					if (loadCount == TeamManager.MemberNum) {
						if (endAction != null) endAction();
						isChangeActor = false;
					}
				});
			}
		}

		public void LoadCostumeImage(int charaID, int costumeID, Action<Sprite> callBack) {
			var key = new KeyValuePair<int, int>(charaID, costumeID);
			// A cache hit calls back at once, before this method returns.
			if (costumeSpriteDict.ContainsKey(key)) {
				callBack(costumeSpriteDict[key]);
				return;
			}
			// The retry handler always chooses ignore, so a failed load is not retried here.
			AssetLoader.LoadAsObservable<Sprite>(AssetPath.CostumeIconL(charaID, costumeID), retryHandlingEvent: (ex, retry, critical, ignore) => {
                    ignore();
                })
					   .Subscribe(sprite => {
						   if (sprite != null) {
							   // Checked again because two loads for the same key can be in flight
							   // at once, and Dictionary.Add throws on a duplicate key.
							   if (!costumeSpriteDict.ContainsKey(key)) {
								   costumeSpriteDict.Add(key, sprite);
							   }
							   callBack(sprite); // 非同期読み込みしたものを渡す
						   } else {
							   // Null is still passed so the caller's load counting finishes.
							   callBack(null); // なくてもnullを返す
						   }
					   }, (err) => {
						   callBack(null);
						}, () => {
						})
						.AddTo(this);
		}

		//ボタン用のUI表示制御
		private void OnClickOnOffUI(bool isOn) {
			// The restore trigger is visible exactly while the UI is off.
			UIOnOffTrigger.gameObject.SetActive(!isOn);
			SetActiveOnOffUI(isOn);
		}

		//ボタン用のUI表示制御
		private void SetActiveOnOffUI(bool isOn) {
			for (int i = 0; i < UIOffCanvasList.Length; i++) {
				// Disabling the Canvas component hides its contents without deactivating their
				// GameObjects.
				UIOffCanvasList[i].enabled = isOn;
			}
		}

		private void CreateCarousels(int num) {
			carousels = new Image[num];
			for (int i = 0; i < num; i++) {
				GameObject obj = Instantiate(carousel, carouselTrans);
				// Activated explicitly so each instance shows whatever the template's own active
				// state is.
				obj.SetActive(true);
				carousels[i] = obj.GetComponent<Image>();
			}
		}

		/// <summary>
		/// Destroys the carousel and portrait objects and empties the sprite cache when the screen
		/// is destroyed.
		/// </summary>
		private void OnDestroy() {
			if(carousels != null) {
				for(int i = 0; i < carousels.Length; i++) {
					Destroy(carousels[i].gameObject);
				}
			}
			carousels = null;

			if(characterImages != null) {
				for(int i = 0; i < characterImages.Length; i++) {
					Destroy(characterImages[i].gameObject);
				}
			}
			characterImages = null;

			currentTeam = null;


			costumeSpriteDict.Clear();
			costumeSpriteDict = null;
		}
	}
}
