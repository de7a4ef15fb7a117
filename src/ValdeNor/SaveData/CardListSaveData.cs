/*
 * Persists the card list's chosen sort as JSON save data, loaded when the screen opens and
 * rewritten when the sort popup decides.
 */
using ValdeNor.UI;
using VELBEVEX;
using UnityEngine;

namespace ValdeNor.SaveData
{
    /// <summary>
    /// カードリストの並び変えのセーブデータ
    /// </summary>
    public class CardListSaveData : JsonSaveData<CardListSaveData>
    {
        [SerializeField]
        private CardListSortOptions sort;
		public CardListSortOptions Sort { get { return this.sort; } set { this.sort = value; } }
	}
}
