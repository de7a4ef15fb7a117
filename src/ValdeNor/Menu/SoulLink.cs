/*
 * Runs a menu scene that puts two dancers side by side, shows their soul link levels toward each
 * other, and plays a present-giving sequence. Init wires the buttons, requests the held soul link
 * items, and then InitSoulLink picks a partner, builds both 3D actors and fills the UI.
 * ChangeSelectType is a small state machine. Picking a present sends DancerUseSoulLinkItem, and
 * UseSoulLinkItem stores the before and after level and exp and queues popups. The PresentAnim,
 * PresentGetAnim, SoulLinkUpAnim and Popup states then each run a coroutine that moves to the next
 * state. Slot 0 (selectIndex) gives the present and slot 1 (targetIndex) receives it, and only
 * gauge slot 1 animates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using CommonEnums;
using ValdeNor.LocalizeText;
using ValdeNor.UI;
using ValdeNor.Character;
using ValdeNor.Item;
using ValdeNor.SoulLink;
using ValdeNor.Scenario;
using VELBEVEX.Network;
using VELBEVEX.Network.Common;
using VELBEVEX.Excel;
using ItemData = ValdeNor.Item.ItemData;
using RewardData = ValdeNor.UI.RewardData;

namespace ValdeNor.Menu
{
	/// <summary>
	/// シーン：ソウルリンク
	/// </summary>
	public class SoulLink : MenuChildScene
	{
		#region 変数

		/// <summary>
		/// Indexed by slot, 0 for left and 1 for right, matching charactersID, and filled by SetUI.
		/// </summary>
		[SerializeField]
		private Text[] characterNames = new Text[2];
		[SerializeField]
		private Image[] faceImages = new Image[2];
		[SerializeField]
		private Button presentButton = null;
		[SerializeField]
		private Button dancerChangeButton = null;
		[SerializeField]
		private Button tapTrigger = null;
		[SerializeField]
		private Button skipTrigger = null;
		[SerializeField]
		private Image slLeftFillImage = null;
		[SerializeField]
		private Text relationTagText = null;
		[SerializeField]
		private Text slSumValue = null;
		[SerializeField]
		private Text slLeftValue = null;
		[SerializeField]
		private Text slRightValue = null;
		[SerializeField]
		private SoulLinkCharacterList soulLinkCharacterList = null;
		[SerializeField]
		private SoulLinkPresentList soulLinkPresentList = null;
		[SerializeField]
		private SoulLink3d soulLink3d = null;
		[SerializeField]
		private Animator presentItemAnim = null;
		[SerializeField]
		private ResultPopup resultPopupPrefab = null;
		[SerializeField]
		private SoulLinkRewardPopup soulLinkRewardPopupPrefab = null;
		[SerializeField]
		private Button rewardListButton = null;
		[SerializeField]
		private MemberSelectPopup memberSelectPopupPrefab = null;
		[SerializeField]
		private Button replaceButton = null;
        /// <summary>
        /// One gauge per slot, fed by SetSoulLinkReration. Only index 1 runs the exp animation
        /// after a present.
        /// </summary>
        [SerializeField]
        private SoulLinkSetting[] soulLinkSettings = new SoulLinkSetting[2];
        [SerializeField]
        private Text totalSoulLinkLevelText = null;


        // 関係深度が記載されているパス
        private string relationTagDataPath = "RelationTagData";
		// 無理やり作り
		private SelectType selectType = SelectType.None;
		// 使用キャラクターID
		private int[] charactersID = new int[2];
		#endregion

		/// <summary>
		/// Loaded from Resources in InitSoulLink before the first SetUI, because
		/// SetSoulLinkReration reads its param list.
		/// </summary>
		private RelationTagData relationTagData = null;
		// 選択肢
		private int selectIndex = 0;
		// 選択したキャラクター
		private int targetIndex = 1;
		// 左のキャラクターが選択されているか
		private bool isLeftSelect = true;
		// 反応
		private int pleasureRating = 0;
		/// <summary>
		/// Enumerators queued by UseSoulLinkItem and played one after another when the Popup state
		/// is entered.
		/// </summary>
		private List<IEnumerator> popupList = new List<IEnumerator>();

		// アイテム情報
		private ItemContent presentItem = null;
		// 所持しているアイテム一覧
		private List<ItemData> soulLinkItemList = new List<ItemData>();

		// コルーチン
		private Coroutine stagingCoroutine = null;

		// ソウルリンク報酬の一覧
		private DancerSoulLinkRewardList.ResponseBody.BasicData.RewardData[] rewardDatas = null;
        /// <summary>
        /// For each slot i, the soul link from that dancer toward the dancer in slot 1 - i,
        /// refreshed by SetSoulLinkReration. CreateExpTable falls back to entry 1.
        /// </summary>
        private SoulLinkData[] soulLinkDatas = null;
        /// <summary>
        /// Level-to-needed-exp table for the gauge animation, rebuilt from each item-use response.
        /// </summary>
        private SoulLinkTable[] expTables = null;
        /// <summary>
        /// Level and exp after the present, taken from the server response.
        /// </summary>
        private int afterSoulLinkLevel =1;
        private int afterSoulLinkExp =0;

        /// <summary>
        /// Receiver's link level and exp captured before the response is applied, so the gauge can
        /// animate from them.
        /// </summary>
        private int beforeExp = 0;
        private int beforeLevel = 0;

        /// <summary>
        /// Per-slot levels summed by TotalLevel for the total level text.
        /// </summary>
        private int[] currentLVs = new int[] { 0, 0 };

        /// <summary>
        /// Replaces the whole held-item list with the given array, so an empty array leaves the
        /// present list empty. It is called both by the initial request and after each item use.
        /// </summary>
        private void SetItem(VELBEVEX.Network.Common.ItemData[] itemDataArray)
        {
            // 所持しているアイテム一覧を渡す
            soulLinkItemList.Clear();
            foreach (VELBEVEX.Network.Common.ItemData itemData in itemDataArray)
            {
                ItemData data = new ItemData(itemData);
                soulLinkItemList.Add(data);
            }
        }


        /// <summary>
        /// 初期化: the dancer of SoulLinkSceneData in slot 0, the presents held, the buttons the scene joined, then InitSoulLink
        /// </summary>
        public override void Init(System.Action initEndEvent = null)
        {
            // Slot 0 is only set when the scene was opened with SoulLinkSceneData. Otherwise it
            // keeps its initial 0.
            if (SceneData is SoulLinkSceneData) this.charactersID[0] = (int)((SoulLinkSceneData)SceneData).CharacterID;
            // Asynchronous, so the present list stays empty until the response arrives. Only items
            // whose type is SoulLink are kept.
            new UserInfo().OnRequestAsObservable<UserInfo>().Subscribe(x => SetItem(x.ResponseData.ItemList.Where(i => i.ItemType == (int)ItemType.SoulLink).ToArray())).AddTo(this);
            presentButton.OnClickAsObservable().Subscribe(_ => ChangeSelectType(isLeftSelect ? SelectType.LeftPresent : SelectType.RightPresent)).AddTo(this);
            dancerChangeButton.OnClickAsObservable().Subscribe(_ => ShowMemberSelectPopup()).AddTo(this);
            tapTrigger.OnClickAsObservable().Subscribe(_ => ChangeSelectType(SelectType.None)).AddTo(this);
            skipTrigger.OnClickAsObservable().Subscribe(_ => Skip()).AddTo(this);
            rewardListButton.OnClickAsObservable().Subscribe(_ => ShowRewardPopup()).AddTo(this);
            replaceButton.OnClickAsObservable().Subscribe(_ => CharacterPosChange()).AddTo(this);
            // base.Init, and with it initEndEvent, is deferred until the actor loading in
            // InitSoulLink completes.
            InitSoulLink(() => base.Init(initEndEvent));
        }

        void InitSoulLink(System.Action initEndEvent)
		{
            soulLink3d.Init();

			// Takes the first GetCharacterCount entries of the shared ID table as the candidate
			// partners.
			CommonEnums.CharacterID[] characterIDLoop = CommonEnums.CommonEnums.CharacterIDs;
			CommonEnums.CharacterID[] characterIDs = new CommonEnums.CharacterID[CharacterManager.Instance.GetCharacterCount()];
			for (int i = 0; i < CharacterManager.Instance.GetCharacterCount(); ++i)
			{
				characterIDs[i] = characterIDLoop[i];
			}

            // Picks the partner with the highest combined level in both directions, and only a
            // strictly greater sum replaces the choice. For sums 3, 5, 5 the first 5 wins. If
            // every sum is 0, slot 1 keeps its earlier value.
            int soulLinkSum = 0;

            foreach (CommonEnums.CharacterID id in characterIDs)
            {
                if (this.charactersID[0] == (int)id)
                {
                    continue;
                }

                // Links differ by direction, so both are read and added together.
                SoulLinkData myLink = CharacterManager.Instance.GetSoulLink((CharacterID)this.charactersID[0], id);
                SoulLinkData opponentLink = CharacterManager.Instance.GetSoulLink(id, (CharacterID)this.charactersID[0]);

                if (soulLinkSum < myLink.Level + opponentLink.Level)
                {
                    soulLinkSum = myLink.Level + opponentLink.Level;
                    this.charactersID[1] = (int)id;
                }
            }

            // アクターモデルの読み込みに時間がかかってしまう為ロード・生成を分割する
            soulLink3d.LoadActorAnimation().ContinueWith(
                _ =>
                {
                    // Both actors are created in parallel once the shared animation data has
                    // loaded.
                    return Observable.WhenAll(
                    soulLink3d.CreateActor(0, this.charactersID[0]),
                    soulLink3d.CreateActor(1, this.charactersID[1]));
                }
            ).Subscribe(
                _ =>
                {
                    // Runs after both actors exist. The relation data is loaded before SetUI
                    // because SetSoulLinkReration reads it.
                    soulLink3d.LookAt(false);

                    this.relationTagData = Resources.Load<RelationTagData>(this.relationTagDataPath);

                    this.SetUI();

                    this.soulLinkCharacterList.InitCharacterList();
                    this.ChangeSelectType(SelectType.None);
                },
                () =>
                {
                    // 初期化終了を通知
                    initEndEvent();
                }
            ).AddTo(this);;
        }

        /// <summary>
        /// 操作キャラ変更
        /// </summary>
        private void ChangeCharacter(int charaID)
        {
            // Replaces the dancer in slot targetIndex (the right slot) and rebuilds that actor
            // before the UI refreshes. It is reached from the character list and the member select
            // popup.
            this.charactersID[targetIndex] = charaID;

            // アクターモデルを生成する
            soulLink3d.CreateActor(targetIndex, charaID).Subscribe(_ =>
            {
                soulLink3d.LookAt(false);
                this.SetUI();
                this.ChangeSelectType(SelectType.None);
            }).AddTo(this);
        }

        /// <summary>
        /// Asks for confirmation first, and only the result 1 (OK) sends the request. The request
        /// carries the giver ID, the receiver ID and the item ID. The dialog is destroyed when its
        /// observable completes, whatever the choice was.
        /// </summary>
        private void SelectPrezent(ItemData itemData)
		{
			PopupDialog popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			popup.OpenYesNo(LocalizeTextManager.GetText(TextType.SoulLink.PopupPresentTitle), LocalizeTextManager.GetText(TextType.SoulLink.PopupPresent), LocalizeTextManager.GetText(TextType.Common.OK), LocalizeTextManager.GetText(TextType.Common.Cancel), false).Subscribe(x =>
			{
                if (x == 1) {
                    DancerUseSoulLinkItem request = new DancerUseSoulLinkItem(this.charactersID[selectIndex], this.charactersID[targetIndex], itemData.ItemID);

                    request.OnRequestAsObservable<DancerUseSoulLinkItem>().Subscribe((DancerUseSoulLinkItem nwData) =>
                    {
                        // Updates state and starts the staging before the flying item's content is
                        // set. The ItemContent is fetched once from the animator object and then
                        // cached.
                        this.UseSoulLinkItem(nwData.ResponseData);

                        // アイテム情報
                        if (this.presentItem == null)
                        {
                            this.presentItem = this.presentItemAnim.GetComponent<ItemContent>();
                        }
                        this.presentItem.SetItemContent(itemData, Vector2.zero);
                    }).AddTo(this);
                }
			}, () =>
			{
				Destroy(popup.gameObject);
			}).AddTo(this);
		}

		/// <summary>
		/// ソウルリンクアイテム利用レスポンス
		/// </summary>
		/// <param name="data"></param>
		private void UseSoulLinkItem(DancerUseSoulLinkItem.ResponseBody.BasicData data)
		{
            // Reads the receiver's link toward the giver, before SoulLinkStatusUpdate overwrites
            // it, so beforeLevel and beforeExp hold the old values.
            SoulLinkData soulLinkData = CharacterManager.Instance.GetSoulLink((CharacterID)this.charactersID[targetIndex], (CharacterID)this.charactersID[selectIndex]);

            beforeLevel = soulLinkData.Level;
			pleasureRating = data.PleasureRating;
            beforeExp = soulLinkData.CurrentExp;

			SetItem(data.SoulLinkItemList);
			// Must run before SoulLinkStatusUpdate, which reads the last entry of expTables.
			CreateExpTable(data);

			afterSoulLinkLevel = data.CharacterSoulLink.AfterSoulLinkLevel;
			afterSoulLinkExp = data.CharacterSoulLink.AfterSoulLinkExp;

            SoulLinkStatusUpdate();

            // Each killer trick result is registered to the character ID given in that result.
            if (data.KillerTrickResultList != null && data.KillerTrickResultList.Length > 0)
            {
                // キラメキ技を取得する場合
                foreach (DancerUseSoulLinkItem.ResponseBody.BasicData.KillerTrickResultData killer in data.KillerTrickResultList)
                {
                    CharacterManager.Instance.AddKillerTrick(killer.GetKillerTrick, (CharacterID)killer.CharacterId);
                }
            }

            // Cleared on each use so that only this present's popups are played.
            popupList.Clear();

            // The level-up popup is queued only when the level rose, and always ahead of the
            // reward popup.
            if (beforeLevel < data.CharacterSoulLink.AfterSoulLinkLevel)
            {
                SoulLinkLevelUpData levelUpData = new SoulLinkLevelUpData
                {
                    MyCharaID = this.charactersID[targetIndex],
                    TargetCharaID = this.charactersID[selectIndex],
                    BeforeLevel = beforeLevel,
                    AfterLevel = data.CharacterSoulLink.AfterSoulLinkLevel
                };

                popupList.Add(WaitLevelUpPopup(levelUpData));
            }

            List<RewardData> rewardList = new List<RewardData>();

            foreach (VELBEVEX.Network.Common.RewardData reward in data.SoulLinkRewardList)
            {
                rewardList.Add(new RewardData(reward));
            }

            if (rewardList.Count > 0)
            {
                // Only builds the enumerator. The popup opens when PopupListPlay reaches it.
                popupList.Add(Game.Require.DontDestroy<PopupManager>.Instance.IEOpenRewardPopup(rewardList.ToArray(), string.Empty, null));
            }

            // Starts the staging chain: PresentAnim, then PresentGetAnim, then SoulLinkUpAnim,
            // then Popup.
            this.ChangeSelectType(SelectType.PresentAnim);
		}

		/// <summary>
		/// リアクション演出
		/// </summary>
		/// <returns></returns>
		private IEnumerator PresentStaging()
		{
			// The giver plays the present action, and the flying item's animator state is chosen
			// by side.
			this.soulLink3d.PlayActorAction(ActorDataType.ItemPresent, this.selectIndex, this.charactersID[this.selectIndex], 1);

			this.presentItemAnim.gameObject.SetActive(true);
			string stateName = this.isLeftSelect ? "LeftToRight" : "RightToLeft";
			this.presentItemAnim.Play(stateName);

			// Waits one frame so the animator has entered the new state before its length is read.
			// Otherwise the previous state's length could be used.
			yield return null;
			AnimatorStateInfo info = this.presentItemAnim.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(info.length);

			this.ChangeSelectType(SelectType.PresentGetAnim);
		}

		/// <summary>
		/// ソウルリンクアイテム渡し時のアクション演出
		/// </summary>
		/// <returns></returns>
		private IEnumerator PresentGetStaging()
		{
			// The receiver reacts according to the server's pleasure rating, and the chain
			// continues once the voice stops.
			this.soulLink3d.PlayActorAction(ActorDataType.ItemGet, this.targetIndex, this.charactersID[this.targetIndex], this.pleasureRating);

			yield return new WaitWhile(() => this.soulLink3d.IsVoicePlaying);

			this.ChangeSelectType(SelectType.SoulLinkUpAnim);
		}

		/// <summary>
		/// ソウルリンクゲージアニメーション
		/// </summary>
		/// <returns></returns>
		private IEnumerator SoulLinkUpAnim()
		{
            // The sound effect loops over the gauge animation and is stopped when the gauge
            // finishes.
            var SLUpaudio = CRI.Adx2.SoundManager.PlaySe("SE_SYS_STATUS_UP_HEART");
            this.SoulLinkExpAnim();

            yield return new WaitWhile(() => !this.IsSoulLinkExpAnimEnd());

            CRI.Adx2.SoundManager.Stop(SLUpaudio, 0.0f);
            this.ChangeSelectType(SelectType.Popup);
		}

		/// <summary>
		/// ポップアップを順番に開く
		/// </summary>
		/// <returns></returns>
		private IEnumerator PopupListPlay(List<IEnumerator> popupList)
		{
			// Yielding each enumerator nests it, so each popup closes before the next one opens.
			foreach(IEnumerator popup in popupList)
			{
				yield return popup;
			}
		}

		/// <summary>
		/// レベルアップ時の表示方法
		/// </summary>
		/// <returns></returns>
		private IEnumerator WaitLevelUpPopup(SoulLinkLevelUpData soulLinkData)
		{
			// The flag is set when the popup's observable completes, and the coroutine waits on
			// that flag.
			bool isPopupEnd = false;

			// リザルトポップアップ
			PopupAnimatorCustom popupCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(this.resultPopupPrefab);

			ResultPopup popup = popupCustom.Popup as ResultPopup;
			popup.Initialize(soulLinkData).Open().Subscribe(x =>
			{

			}, () =>
			{
				isPopupEnd = true;
				Destroy(popupCustom.gameObject);
			}).AddTo(this);

			yield return new WaitWhile(() => !isPopupEnd);
		}

		/// <summary>
		/// Textのセット
		/// </summary>
		private void SetUI()
		{
			// 名前と画像
			for (int i = 0; i < this.charactersID.Length; ++i)
			{
				// Fills the name and icon for both slots, then the relation text and gauges.
				this.characterNames[i].text = CommonEnums.CommonEnums.GetCharacterFullName((CharacterID)this.charactersID[i]);
				CharacterManager.Instance.LoadCharaIcon(this.charactersID[i], this.faceImages[i]);
			}

			this.SetSoulLinkReration();
		}

        /// <summary>
        /// ソウルリンク所持総数
        /// </summary>
        private void SetSoulLinkReration()
		{
			// キャラの組み合わせ名
			RelationTagData.Param relationData = this.relationTagData.param.FirstOrDefault(data => ((data.CharacterID_1 == this.charactersID[0]) || data.CharacterID_2 == this.charactersID[0]) && ((data.CharacterID_1 == this.charactersID[1]) || data.CharacterID_2 == this.charactersID[1]));
			// The relation row matches the pair in either order, so (3,7) and (7,3) find the same
			// row. The text is empty when no row matches.
			this.relationTagText.text = relationData != null ? relationData.Relation : string.Empty;

            int totalSoulLinkLevel = 0;
            this.soulLinkDatas = new SoulLinkData[this.charactersID.Length];

            for (int i = 0; i < this.charactersID.Length; ++i)
            {
                // Example: for i = 0 this reads slot 0's link toward slot 1, and for i = 1 slot
                // 1's link toward slot 0.
                this.soulLinkDatas[i] = CharacterManager.Instance.GetSoulLink((CharacterID)this.charactersID[i], (CharacterID)this.charactersID[1 - i]);

                this.soulLinkSettings[i].SetCharacterSoulLink(this.charactersID[i], new SoulLinkTargetCharacter[]
                {
                    new SoulLinkTargetCharacter(
                        this.soulLinkDatas[i].CurrentExp,
                        this.soulLinkDatas[i].NeedExp,
                        this.charactersID[1 - i],
                        this.soulLinkDatas[i].Level)
                    { IsExpAnimEnd = true }
                });

                // The total text is the sum of both directions' levels, which are also stored in
                // currentLVs.
                totalSoulLinkLevel += this.soulLinkDatas[i].Level;
                currentLVs[i] = this.soulLinkDatas[i].Level;
            }

            totalSoulLinkLevelText.text = totalSoulLinkLevel.ToString();
        }

        /// <summary>
        /// Hides both selection lists. ChangeSelectType calls this at the start of every state
        /// change.
        /// </summary>
        private void CloseSelectUI()
		{
			this.soulLinkCharacterList.gameObject.SetActive(false);
			this.soulLinkPresentList.gameObject.SetActive(false);
		}

		/// <summary>
		/// 現在のモードを変える
		/// </summary>
		/// <param name="select"></param>
		private void ChangeSelectType(SelectType select)
		{
			// Works in two steps. It first cleans up the old state, then enters the new one.
			// Asking for the current state again resets to None, so pressing the present button
			// twice closes the list.
			this.CloseSelectUI();

			// 前の状態によるリセット
			if (this.selectType != select)
			{
				switch (this.selectType)
				{
					// Leaving any staging state early stops the voice and the running coroutine.
					// Only PresentAnim also resets the giver's pose and hides the flying item.
					case SelectType.PresentAnim:
					case SelectType.PresentGetAnim:
					case SelectType.SoulLinkUpAnim:
						// アニメーションを途中で抜けた場合ボイスを止めてコルーチンを削除する
						if (this.soulLink3d.IsVoicePlaying)
						{
							CRI.Adx2.SoundManager.Stop(CRI.Adx2.SoundCategory.VOICE, -1f);
							this.soulLink3d.IsVoicePlaying = false;
						}

						if (this.stagingCoroutine != null)
						{
							StopCoroutine(this.stagingCoroutine);
							this.stagingCoroutine = null;
						}

						if (this.selectType == SelectType.PresentAnim)
						{
							this.soulLink3d.PlayActorAction(ActorDataType.Default, this.selectIndex, this.charactersID[this.selectIndex], 1);

							// アイテム飛ばし
							this.presentItemAnim.gameObject.SetActive(false);
						}
						break;
				}
			}

			// 状態変更
			if (this.selectType != select)
			{
				this.selectType = select;
				switch (this.selectType)
				{
					case SelectType.LeftCharacter:
					case SelectType.RightCharacter:
						this.tapTrigger.gameObject.SetActive(true);
						this.soulLinkCharacterList.gameObject.SetActive(true);
						// A pick in the list calls ChangeCharacter, which rebuilds the actor and
						// returns the state to None.
						this.soulLinkCharacterList.SetCharacterList(this.isLeftSelect, this.charactersID, this.ChangeCharacter);
						break;

					case SelectType.LeftPresent:
					case SelectType.RightPresent:
                        // ソウルリンクLvが最大の場合はリストを開かず
                        SoulLinkData soulLinkData = CharacterManager.Instance.GetSoulLink((CharacterID)this.charactersID[targetIndex], (CharacterID)this.charactersID[selectIndex]);

                        // NeedExp 0 is treated as the maximum level. A notice is shown instead of
                        // the list, and closing it returns the state to None.
                        if (soulLinkData.NeedExp == 0)
                        {
                            PopupDialog popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                            popup.OpenYes(
                                LocalizeTextManager.GetText(TextType.SoulLink.PopupPresentTitle),
                                LocalizeTextManager.GetText(TextType.SoulLink.PopupLevelLimit),
                                LocalizeTextManager.GetText(TextType.Common.Close),
                                true).Subscribe(val =>
                                {
                                    this.ChangeSelectType(SelectType.None);
                                }).AddTo(this);
                        }
                        else
                        {
                            this.tapTrigger.gameObject.SetActive(true);
                            // The list is shown and positioned only in the callback, after
                            // SetPresentList has filled it.
                            this.soulLinkPresentList.SetPresentList(this.soulLinkItemList, this.SelectPrezent, () =>
                    {
                        this.soulLinkPresentList.gameObject.SetActive(true);
                        this.soulLinkPresentList.SetPostition(this.isLeftSelect);
                    });
                        }
						break;

					case SelectType.PresentAnim:
						this.tapTrigger.gameObject.SetActive(false);
						this.skipTrigger.gameObject.SetActive(true);
						// The coroutine is stored so that leaving the state, or Skip, can stop it.
						this.stagingCoroutine = StartCoroutine(this.PresentStaging());
						break;

					case SelectType.PresentGetAnim:
						this.stagingCoroutine = StartCoroutine(this.PresentGetStaging());
						break;

					case SelectType.SoulLinkUpAnim:
						this.stagingCoroutine = StartCoroutine(this.SoulLinkUpAnim());
						break;

					// The popup chain is started and not waited on. The gauges are rebuilt from
					// the updated link data, and the state drops straight to None inside this same
					// call.
					case SelectType.Popup:
						this.skipTrigger.gameObject.SetActive(false);
						if (this.popupList.Count > 0)
						{
							StartCoroutine(this.PopupListPlay(this.popupList));
						}
						this.SetSoulLinkReration();

						this.ChangeSelectType(SelectType.None);
						break;

					case SelectType.None:
						this.tapTrigger.gameObject.SetActive(false);
						break;
				}
			}
			// 同じタイプだったら＝Noneを通る
			else
			{
                // Same state requested again: the tap blocker is hidden and the state falls back
                // to None without any entry work.
                this.tapTrigger.gameObject.SetActive(false);
                this.selectType = SelectType.None;
			}
		}

		/// <summary>
		/// 包赤外のSkip
		/// </summary>
		private void Skip()
		{
			// The gauge is jumped to its end values first. Moving to Popup then stops whichever
			// staging coroutine and voice were running.
			this.skipTrigger.gameObject.SetActive(false);
            SkipExpProduction();
            this.ChangeSelectType(SelectType.Popup);
        }

		/// <summary>
		/// 報酬一覧表示
		/// </summary>
		private void ShowRewardPopup()
		{
			// IDs are sent in ascending order. The rewards are copied on each response, and the
			// popup opens only when the request completes.
			DancerSoulLinkRewardList request = new DancerSoulLinkRewardList( SendCharaIds(this.charactersID) );

			request.OnRequestAsObservable<DancerSoulLinkRewardList>().Subscribe((DancerSoulLinkRewardList nwData) =>
			{
				this.rewardDatas = new DancerSoulLinkRewardList.ResponseBody.BasicData.RewardData[nwData.ResponseData.RewardList.Length];
				nwData.ResponseData.RewardList.CopyTo(this.rewardDatas, 0);
			}, () =>
			{
				PopupAnimatorCustom popupCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(this.soulLinkRewardPopupPrefab);

				SoulLinkRewardPopup popup = popupCustom.Popup as SoulLinkRewardPopup;

				popup.Initialize(this.rewardDatas).Open().Subscribe(x =>
				{

				}, () =>
				{
					Destroy(popupCustom.gameObject);
				}).AddTo(this);
			}).AddTo(this);
		}

		/// <summary>
		/// パートナー変更ポップアップを開く
		/// </summary>
		private void ShowMemberSelectPopup()
		{
			PopupAnimatorCustom popupCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(this.memberSelectPopupPrefab);

			MemberSelectPopup popup = popupCustom.Popup as MemberSelectPopup;

			// A result of -1 means nothing was chosen. Any other value replaces the right slot's
			// dancer.
			popup.Initialize(this.charactersID[0], this.charactersID[1]).Open().Subscribe(x =>
			{
				if (x != -1)
				{
					this.ChangeCharacter(x);
				}
			}, () =>
			{
				Destroy(popupCustom.gameObject);
			}).AddTo(this);
		}

		/// <summary>
		/// キャラクターの入れ替え
		/// </summary>
		private void CharacterPosChange()
		{
			// Swaps the two slots, the actors and the UI together, so the indices stay consistent
			// with the models.
			int charater = this.charactersID[0];
			this.charactersID[0] = this.charactersID[1];
			this.charactersID[1] = charater;

			this.soulLink3d.ChangeActor();
			this.SetUI();

			this.ChangeSelectType(SelectType.None);
		}

		#region ゲージ用処理

		/// <summary>
		/// ソウルレベル換算テーブル
		/// </summary>
		/// <param name="data"></param>
		private void CreateExpTable(DancerUseSoulLinkItem.ResponseBody.BasicData data)
		{
			// Uses the server's table when it has entries. Otherwise it builds a single entry from
			// the receiver's current level and NeedExp, which needs soulLinkDatas to have been set
			// by SetSoulLinkReration.
			if (data.CharacterSoulLink.SoulLinkTableList != null && data.CharacterSoulLink.SoulLinkTableList.Length > 0)
			{
				this.expTables = new SoulLinkTable[data.CharacterSoulLink.SoulLinkTableList.Length];
				for(int i = 0; i < data.CharacterSoulLink.SoulLinkTableList.Length; i++)
				{
					this.expTables[i] = new SoulLinkTable(data.CharacterSoulLink.SoulLinkTableList[i].SoulLinkLevel, data.CharacterSoulLink.SoulLinkTableList[i].NeedExp);
				}
			}
			else
			{
                this.expTables = new SoulLinkTable[1];
				this.expTables[0] = new SoulLinkTable(this.soulLinkDatas[1].Level, this.soulLinkDatas[1].NeedExp);
			}
		}

        /// <summary>
        /// SoulLinkゲージのアニメーション
        /// </summary>
        private void SoulLinkExpAnim()
        {
            // Animates gauge slot 1, the receiver, from the before level and exp to the after
            // values across the levels in expTables.
            int arrayNumber = 1;

            this.soulLinkSettings[arrayNumber].OnSoulLinkAnim(
                this.charactersID[arrayNumber],
                this.beforeLevel,
                this.afterSoulLinkLevel,
                this.beforeExp,
                this.afterSoulLinkExp,
                this.expTables
                );
        }

        /// <summary>
        /// sl レスポンスのソウルリンクlv,exp情報をキャラのソウルリンク情報に反映させる
        /// </summary>
        private void SoulLinkStatusUpdate()
        {
            // sl　キャラにレスポンスのsl情報を反映させる
            SoulLinkData _updateSoulLinkData = new SoulLinkData( (CharacterID)charactersID[0] , afterSoulLinkLevel , afterSoulLinkExp , expTables[expTables.Length - 1].NeedExp );

            // Stores the after level and exp under the receiver (slot 1) as its link toward the
            // giver (slot 0), with NeedExp from the last table entry. This is the same direction
            // that UseSoulLinkItem and the present check read.
            CharacterManager.Instance.SetSoulLinkData( (CharacterID)charactersID[1], _updateSoulLinkData );
        }

        /// <summary>
        /// 経験値の演算終了
        /// </summary>
        /// <returns></returns>
        private bool IsSoulLinkExpAnimEnd()
		{
            // True only when gauge slot 1 reports its exp animation as finished.
            if (!this.soulLinkSettings[1].IsSoulLinkEXPAnimEnd())
            {
                return false;
            }

            return true;
		}

		/// <summary>
		/// Expアニメーションの表記省略処理
		/// </summary>
		private void SkipExpProduction()
		{
            // If the gauge is idle, its animation is started first so that the skip can land on
            // the after values. All sound effects are then stopped.
            if (this.soulLinkSettings[1].IsSoulLinkEXPAnimEnd() == true)
            {

                this.SoulLinkExpAnim();
            }

            this.soulLinkSettings[1].SkipSoulLinkEXPAnim();

            CRI.Adx2.SoundManager.Stop(CRI.Adx2.SoundCategory.SE, -1f);
        }

		/// <summary>
		/// キャラクター順にして返す
		/// </summary>
		/// <param name="idArray"></param>
		/// <returns></returns>
		private int[] SendCharaIds(int[] idArray)
		{
			// 左にいるキャラよりも右にいるキャラの方がIDが高い事を条件として返す
			if (idArray[0] < idArray[1])
			{
				// Returns the same array when already ascending. Otherwise it returns a reversed
				// copy, so [7,3] becomes [3,7]. Equal IDs also take the copy branch.
				return idArray;
			}
			else
			{
				int[] array = new int[idArray.Length];

				for (int i = 0; i < idArray.Length; ++i)
				{
					array[i] = idArray[1 - i];
				}

				return array;
			}
		}

        /// <summary>
        /// soulLinkLvの監視
        /// </summary>
        private void LvUpMonitoring()
        {

            // Watches each gauge's CharaLevel every frame and updates the total text whenever a
            // level changes. The index is copied so that each closure keeps its own slot.
            for (int logerNumber = 0; logerNumber < soulLinkSettings.Length; ++logerNumber)
            {
                int loger_number = logerNumber;

                this.ObserveEveryValueChanged(_ => soulLinkSettings[loger_number].CharaLevel)
                    .Subscribe(Lv =>
                    {
                        currentLVs[loger_number] = Lv;

                        totalSoulLinkLevelText.text = TotalLevel().ToString();

                    }).AddTo(this);
            }
        }

        /// <summary>
        /// Sums the cached per-slot levels, so with levels 3 and 5 it returns 8.
        /// </summary>
        private int TotalLevel()
        {
            int TotalLv = 0;

            for (int i = 0; i < currentLVs.Length; i++)
            {
                TotalLv += currentLVs[i];
            }

            return TotalLv;
        }

        /// <summary>
        /// Drops references and clears the lists when the scene object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            this.relationTagData = null;
            this.popupList.Clear();
            this.popupList = null;
            this.stagingCoroutine = null;
            this.presentItem = null;
            this.soulLinkItemList.Clear();
            this.soulLinkItemList = null;

        }
        #endregion

        /// <summary>
        /// States of ChangeSelectType. The present states run in declaration order from PresentAnim
        /// to Popup, then return to None.
        /// </summary>
        private enum SelectType
        {
            None,
            LeftCharacter,
            RightCharacter,
            LeftPresent,
            RightPresent,
            PresentAnim,
            PresentGetAnim,
            SoulLinkUpAnim,
            Popup,
        }
    }
}
