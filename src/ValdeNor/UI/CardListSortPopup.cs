using UnityEngine;
using UnityEngine.UI;
using UniRx;
using VELBEVEX;
using System;
using DG.Tweening;
using CRI.Adx2;
using ValdeNor.SaveData;

namespace ValdeNor.UI
{
	public class CardListSortPopup : PopupBaseCustom<CardListSortOptions>
	{
		[SerializeField]
		private Button canselButton;
		[SerializeField]
		private Button decideButton;
		[Space(10)]
		[SerializeField]
		private Toggle[] sortOrderToggles;
		[SerializeField]
		private Toggle[] sortTypeToggles;

		/// <summary>
		/// Builds the option as order index + type index * 2. For example, order toggle 1 with type
		/// toggle 2 gives 5. This assumes exactly one toggle is on in each group.
		/// </summary>
		private CardListSortOptions CalcSortOrder()
		{
			int sortOrder = 0;

			for (int i = 0; i < this.sortOrderToggles.Length; i++)
			{
				if (this.sortOrderToggles[i].isOn) { sortOrder += i; }
			}

			for (int i = 0; i < this.sortTypeToggles.Length; i++)
			{
				if (this.sortTypeToggles[i].isOn) { sortOrder += i * 2; }
			}

			return (CardListSortOptions)sortOrder;
		}

		/// <summary>
		/// セーブデータの並び順をトグルに反映する
		/// </summary>
		public CardListSortPopup Initialize(CardListSaveData data)
		{
			// This is the inverse of CalcSortOrder: 5 % 2 = 1 selects the order toggle and 5 / 2 =
			// 2 selects the type toggle.
			int loadData = (int)data.Sort;
			this.sortOrderToggles[loadData % 2].isOn = true;
			this.sortTypeToggles[loadData / 2].isOn = true;

			this.popAnim.Hide();

			return this;
		}

		private void OnClickCanself(Unit t)
		{
			// Cancel completes the result without OnNext, so the caller receives no sort option.
			this.popAnim.Close().Subscribe(_ =>
			{
				this.result?.OnCompleted();
			}).AddTo(this);
		}

		private static void OnChangeToggle(bool isOn)
		{
			// The sound plays only when a toggle turns on, so switching within a group plays it
			// once.
			if (isOn)
			{
				SoundManager.PlaySe("SE_SYS_MOTSU");
			}
		}

		private void OnClickDecide(Unit t)
		{
			// The choice is sent only after the close animation finishes.
			this.popAnim.Close().Subscribe(_ =>
			{
				if (this.result != null)
				{
					this.result.OnNext(this.CalcSortOrder());
					this.result.OnCompleted();
				}
			}).AddTo(this);
		}
	}
}
