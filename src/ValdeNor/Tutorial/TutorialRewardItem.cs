using UnityEngine;
using UnityEngine.UI;
using VELBEVEX.Network;
using ValdeNor.Card;
using System;
using CommonEnums;

namespace ValdeNor.Tutorial
{
	/// <summary>
	/// A single card button in the reward grid, holding its reward data and large sprite for the
	/// selection callback.
	/// </summary>
	public class TutorialRewardItem : MonoBehaviour
	{
		[SerializeField] private Image cardImage;
		[SerializeField] private Button button;
		[SerializeField] private Text  dancerName;

		private TutorialCompRewardList.ResponseBody.BasicData.RewardData reward;
		private int rewardID;
		private Sprite cardSpriteL;

		/// <summary>
		/// Shows one reward card; a tap reports its character ID, large sprite and names.
		/// </summary>
		public void Init(TutorialCompRewardList.ResponseBody.BasicData.RewardData reward, Sprite spriteS, Sprite spriteL, Action<int, Sprite, string, string> selected)
		{
			// The prefab held the card's image, button and name; where none were set they are made here, as children.
			if ( button == null ) { cardImage = Part<Image>("cardImage"); button = Part<Button>("button"); dancerName = Part<Text>("dancerName"); }
			this.reward = reward;
			rewardID = reward.CharacterId;
			cardSpriteL = spriteL;
			cardImage.sprite = spriteS;
			dancerName.text = CommonEnums.CommonEnums.GetCharacterFullName((CharacterID)reward.CharacterId);
			button.onClick.AddListener(() => OnSelected(selected));
		}

		/// <summary>部品を、この子として作る</summary>
		private T Part<T>(string partName) where T : Component
		{
			var part = new GameObject(partName, typeof(T)).GetComponent<T>();
			part.transform.SetParent(transform, false);
			return part;
		}

		private void OnSelected(Action<int, Sprite, string, string> selected)
		{
			if ( selected == null ) return;
			var characterName = CommonEnums.CommonEnums.GetCharacterFullName((CharacterID)reward.CharacterId);
			// The character's full name is stripped from the card name so the name is not shown
			// twice, and it is passed separately as the dancer name.
			selected(rewardID, cardSpriteL, reward.CardName.Replace(characterName, string.Empty), CommonEnums.CommonEnums.GetCharacterFullName((CharacterID)reward.CharacterId));
		}
	}
}
