/*
 * Shows gacha card details in one tab per rarity, starting on the highest rarity present.
 * Initialize turns each CardInfoData into a CardData for the illustration, groups the infos by
 * rarity, and clones the template toggle into a tab for each new rarity. A tab switch resets the
 * card index and redraws through SetData. index and currentRarity together select one entry of
 * cardInfoDataDict, and isInitEnd stops tab events raised during setup from causing a redraw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using UnityEngine.Events;
using ValdeNor.LocalizeText;

namespace ValdeNor.UI
{
	public class GachaCardDetailsPopup : PopupBaseCustom<Unit>
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Game.FlickTrigger.FlickTrigger flickTrigger;
		[SerializeField]
		private Button leftArrow;
		[SerializeField]
		private Button rightArrow;
		[SerializeField]
		private Button illustChangeButton;
		[SerializeField]
		private GameObject costumeObj;
		[SerializeField]
		private GameObject killerTrickObj;
		[SerializeField]
		private Text cardNameText;
		[SerializeField]
		private Text levelText;
		[SerializeField]
		private Text rarityText;
		[SerializeField]
		private Text activeText;
		[SerializeField]
		private Text stylishText;
		[SerializeField]
		private Text elegantText;
		[SerializeField]
		private Text skillNameText;
		[SerializeField]
		private Text skillDetailsText;
		[SerializeField]
		private Text annotationText;
		[SerializeField]
		private Card.CardSetting cardIconL;
		[SerializeField]
		private ToggleContent toggleContent;
		[SerializeField]
		private Transform toggleContentParent;

		private int index = 0; //表示しているカードのインデックス
		private int direction = 0; // < 0 = left, 0 = stay, > 0 = right
		private bool isChanged = false; //キャラ変更したかのフラグ
		private bool isInitEnd = false; //初期化完了フラグ

		//表示するカードの情報リスト
		private Dictionary<int, List<Gacha.CardInfoData>> cardInfoDataDict = new Dictionary<int, List<Gacha.CardInfoData>>();
		//カードデータリスト(Active,Stylish,Elegantのステータスを表示するため）
		private List<Card.CardData> cardDataList = new List<Card.CardData>();

		private List<ToggleContent> tabList = new List<ToggleContent>();

		/// <summary>
		/// Starts at 1 and only rises during Initialize, so it ends at the highest rarity seen:
		/// rarities 3, 1, 4 give 4.
		/// </summary>
		private int currentRarity = 1;

		public GachaCardDetailsPopup Initialize(List<Gacha.CardInfoData> dataList)
		{
			// Cleared first so the tab subscriptions ignore the SetIsOn call below and any toggle
			// events fired while the tabs are built.
			isInitEnd = false;
			annotationText.text = LocalizeTextManager.GetText(TextType.GachaCardDetails.Annotation);
			
			// The template is active while it is cloned so every copy starts active, then it is
			// hidden after the loop so only the clones show.
			toggleContent.gameObject.SetActive(true);
			for (int i = 0; i < dataList.Count; i++)
			{
				Card.CardData cardData = new Card.CardData();
				cardData.SetCardData(dataList[i]);
				cardDataList.Add(cardData);

				// The first card of each rarity creates both the bucket and its tab; later cards
				// of that rarity are only appended, so a rarity never gets a second tab.
				if (!cardInfoDataDict.ContainsKey(dataList[i].Rarity))
				{
					List<Gacha.CardInfoData> list = new List<Gacha.CardInfoData>() { dataList[i] };
					cardInfoDataDict.Add(dataList[i].Rarity, list);

					//最高レアリティ
					if (currentRarity < dataList[i].Rarity)
					{
						currentRarity = dataList[i].Rarity;
					}

					ToggleContent tab = Instantiate(toggleContent, toggleContentParent).GetComponent<ToggleContent>();
					tabList.Add(tab);
					tab.Set(dataList[i].Rarity);
					tab.Set(string.Format(LocalizeTextManager.GetText(TextType.GachaCardDetails.TabFormat), dataList[i].Rarity));
					// Ignores the event while setup runs or when the tab is already current, so
					// reselecting the shown tab does not jump back to the first card.
					tab.OnValueChangedAsObservable().Subscribe(_ => 
					{
						if (currentRarity != tab.ToggleID && isInitEnd)
						{
							ChangeTab(tab.ToggleID);
						}
					});
				}
				else
				{
					cardInfoDataDict[dataList[i].Rarity].Add(dataList[i]);
				}
			}
			toggleContent.gameObject.SetActive(false);
			
			// index is still 0, so the first card of the highest rarity, in dataList order, is
			// shown.
			SetData(cardInfoDataDict[currentRarity][index]);

			// Arrows are shown only when the starting tab has more than one card; switching tabs
			// updates them for the new tab.
			leftArrow.gameObject.SetActive(cardInfoDataDict[currentRarity].Count > 1);
			rightArrow.gameObject.SetActive(cardInfoDataDict[currentRarity].Count > 1);

			var currentTab = tabList.FirstOrDefault(t => t.ToggleID == currentRarity);
			currentTab.SetIsOn();

			isInitEnd = true;
			return this;
		}

		//データをセットする
		private void SetData(Gacha.CardInfoData data)
		{
			//カードデータを取得
			Card.CardData cardData = cardDataList.FirstOrDefault(c => c.CardID == data.CardID);

			cardNameText.text = data.CardName;
			levelText.text = data.MaxLevel.ToString();
			rarityText.text = data.Rarity.ToString();
			activeText.text = data.Active.ToString();
			stylishText.text = data.Stylish.ToString();
			elegantText.text = data.Elegant.ToString();
			skillNameText.text = data.SkillName;
			skillDetailsText.text = data.SkillDescrition;

			// The illustration comes from the CardData matched by CardID, which is the earliest
			// match if IDs repeat; the text fields come straight from data.
			cardIconL.SetGachaCardIllust(cardData, isChanged);
			costumeObj.SetActive(data.HaveClothes);
			killerTrickObj.SetActive(data.HaveKillerTrick);

		}
		//カードチェンジ
		private void ChangeCard(int dir)
		{
			// Wraps within the current rarity: with 3 cards, index 0 and dir -1 gives 2, and index
			// 2 and dir +1 gives 0.
			index += dir;

			if (index < 0)
			{
				index = cardInfoDataDict[currentRarity].Count - 1;
			}
			else if (index >= cardInfoDataDict[currentRarity].Count)
			{
				index = 0;
			}
			isChanged = false;//キャラ変更フラグをオフにする
			SetData(cardInfoDataDict[currentRarity][index]);
			direction = 0;//狙いの方向をもとに戻す
		}

		//タブチェンジ
		private void ChangeTab(int tabID)
		{
			// Always restarts at the new rarity's first card and recomputes the arrows, because
			// the new bucket can hold a different number of cards.
			currentRarity = tabID;
			index = 0;
			leftArrow.gameObject.SetActive(cardInfoDataDict[currentRarity].Count > 1);
			rightArrow.gameObject.SetActive(cardInfoDataDict[currentRarity].Count > 1);

			isChanged = false;//キャラ変更フラグをオフにする
			SetData(cardInfoDataDict[currentRarity][index]);
			direction = 0;//狙いの方向をもとに戻す
		}

		private void OnDestroy()
		{
			cardInfoDataDict.Clear();
			cardInfoDataDict = null;

			for (int i = 0; i < cardDataList.Count; i++)
			{
				cardDataList[i] = null;
			}
			cardDataList.Clear();
			cardDataList = null;

			tabList.Clear();
			tabList = null;
		}
	}
}
