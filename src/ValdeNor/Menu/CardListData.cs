/*
 * Scene data telling the card list screen which mode to open in, browsing or choosing a card for a
 * team slot, plus the scene to return to.
 */
using CommonEnums;
using UniRx;
using UnityEngine;
using SceneManage.Scene;

namespace ValdeNor.Menu
{
	/// <summary>
	/// カードリスト画面の、カードリストの種類
	/// </summary>
	public enum CardListType
	{
		/// <summary>
		/// カードリスト
		/// </summary>
		CardList,
		/// <summary>
		/// カード選択
		/// </summary>
		CardSelect,
	}

	public class CardListData : SceneData
	{
		private CardListType cardListType;

		public CardListData(CardListType cardListType, Scenes prevScene, Scenes[] prevAddScenes = null)
			:base(prevScene, prevAddScenes, false)
		{
			this.cardListType = cardListType;
		}

		public CardListType CardListType { get { return this.cardListType; } }
	}
}
