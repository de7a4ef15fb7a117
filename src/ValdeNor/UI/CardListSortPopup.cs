/*
 * Lets the player pick a card sort as one choice from an order set and one from a type set,
 * encoded as order index plus twice the type index into a CardListSortOptions value. Initialize
 * decodes the saved value back onto the toggles, first building both sets under ToggleGroups when
 * none are assigned. Decide plays the close animation, then emits the computed value and completes
 * result; cancel only completes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using VELBEVEX;
using System;
using System.Linq;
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
		/// Every toggle that is on adds its index, so each set needs exactly one on; order toggle 1
		/// with type toggle 2 gives 1 + 2 * 2 = 5.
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
			int loadData = (int)data.Sort;
			// The scene held two order toggles and three type toggles, a ToggleGroup each; where none were set they are made here.
			if (this.sortOrderToggles.Length == 0) { this.sortOrderToggles = Toggles("sortOrderToggle", 2); this.sortTypeToggles = Toggles("sortTypeToggle", 3); }
			// Inverse of CalcSortOrder: a saved 5 gives 5 % 2 = 1 for the order toggle and 5 / 2 =
			// 2 for the type toggle.
			this.sortOrderToggles[loadData % 2].isOn = true;
			this.sortTypeToggles[loadData / 2].isOn = true;

			this.popAnim.Hide();

			return this;
		}

		/// <summary>トグルを一組、この子として作る</summary>
		private Toggle[] Toggles(string name, int count)
		{
			var group = new GameObject(name + "Group", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
			group.transform.SetParent(transform, false);
			var toggles = new Toggle[count];
			for (int i = 0; i < count; i++) { toggles[i] = new GameObject(name + i, typeof(Toggle)).GetComponent<Toggle>(); toggles[i].transform.SetParent(group.transform, false); toggles[i].group = group; }
			return toggles;
		}

		/// <summary>The cancel and decide buttons and the toggles' sound, as the scene joined them.</summary>
		protected override void OnSetClickEvent()
		{
			canselButton.OnClickAsObservable().Subscribe(OnClickCanself).AddTo(this);
			decideButton.OnClickAsObservable().Subscribe(OnClickDecide).AddTo(this);
			foreach (var toggle in sortOrderToggles.Concat(sortTypeToggles)) toggle.onValueChanged.AddListener(OnChangeToggle);
		}

		private void OnClickCanself(Unit t)
		{
			this.popAnim.Close().Subscribe(_ =>
			{
				this.result?.OnCompleted();
			}).AddTo(this);
		}

		private static void OnChangeToggle(bool isOn)
		{
			// The sound plays only for the toggle turning on, so switching within a group plays it
			// once rather than also for the toggle turning off.
			if (isOn)
			{
				SoundManager.PlaySe("SE_SYS_MOTSU");
			}
		}

		private void OnClickDecide(Unit t)
		{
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
