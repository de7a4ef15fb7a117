/*
 * Lets the player filter the present box list by deadline and by item kind, then writes the choice
 * back into PresentBoxPopup. Initialize sets the toggles from the popup's saved deadline number
 * and type flags. OnStart keeps the type toggles and the "all" toggle at index 0 consistent, and
 * enables OK only while some kind is on. On OK, after the close animation, SortDeadline filters
 * presentDataList into dataList, then SortType appends the chosen kinds to the emptied
 * sortedDataList. SortType reads dataList, so that order is required.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using ValdeNor.UI.Common;
using ValdeNor.Menu;

namespace ValdeNor.UI
{
	public class PresentSortPopup : PopupBase
	{
		[SerializeField] private Button okButton = null; // OKボタン
		[SerializeField] private Toggle[] toggleDeadlines = null; // 期限のトグルボタン
		[SerializeField] private Toggle[] toggleTypes = null; // アイテムの種類のボタン
		private PresentBoxPopup presentboxPopup = null;
		/// <summary>
		/// Deadline-filtered list, rebuilt by each SortDeadline call and read by SortType.
		/// </summary>
		private List<PresentBoxPopup.PresentData> dataList = new List<PresentBoxPopup.PresentData>();

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="popup"></param>
		/// <returns></returns>
		public PresentSortPopup Initialize(PresentBoxPopup popup, int num, bool[] flags)
		{
			popAnim.Hide();
			// The scene held a deadline toggle each (all, with, without) and a type toggle each PresentType.
			if (toggleTypes.Length == 0)
			{
				// With no type toggles assigned, builds three deadline toggles in one ToggleGroup
				// so only one can be on, plus one type toggle for each flag, all as children of
				// this object.
				var deadlineGroup = gameObject.AddComponent<ToggleGroup>();
				toggleDeadlines = Enumerable.Range(0, 3).Select(i => NewToggle("toggleDeadline" + i)).ToArray();
				foreach (var toggle in toggleDeadlines) { toggle.group = deadlineGroup; }
				toggleTypes = Enumerable.Range(0, flags.Length).Select(i => NewToggle("toggleType" + i)).ToArray();
			}
			presentboxPopup = popup;
			// A num that matches no toggle index leaves every deadline toggle off. flags needs at
			// least as many entries as toggleTypes.
			GetDeadlineToggleCheck(num);
			GetTypeToggleCheck(flags);
			return this;
		}

		private Toggle NewToggle(string name)
		{
			var toggle = new GameObject(name).AddComponent<Toggle>();
			toggle.transform.SetParent(transform, false);
			return toggle;
		}

		/// <summary>
		/// TypeのListのすべてがOFFにしたら、ボタンが押せないようにし、1つでもONにできるようにする。
		/// ONになったら、押せるようにし、すべてがONになったら、「全て」がONにする
		/// </summary>
		private void CheckAllTypeToggle()
		{
			// Index 0 is the "all" toggle, so it is left out before the individual kinds are
			// tested.
			var exceptToggles = toggleTypes.ToList();
			exceptToggles.RemoveAt(0);

			// 全部falseなら「全て」をfalseにする
			if (!exceptToggles.Exists(x => x.isOn))
			{
				toggleTypes[0].isOn = false;
				okButton.interactable = false;
			}
			// 全部trueなら「全て」をtrueにする
			else if (!exceptToggles.Exists(x => !x.isOn))
			{
				toggleTypes[0].isOn = true;
				okButton.interactable = true;
			}
			else
			{
				// With some kinds on and some off, OK stays usable and "all" keeps its current
				// state.
				okButton.interactable = true;
			}
		}

		/// <summary>
		/// 期限のトグルを選択中の番号に合わせる
		/// </summary>
		private void GetDeadlineToggleCheck(int num)
		{
			for (int i = 0; i < toggleDeadlines.Length; i++)
			{
				toggleDeadlines[i].isOn = num == i;
			}
		}

		/// <summary>
		/// 種類のトグルをフラグに合わせる
		/// </summary>
		private void GetTypeToggleCheck(bool[] flags)
		{
			for (int i = 0; i < toggleTypes.Length; i++)
			{
				toggleTypes[i].isOn = flags[i];
			}
		}
		
		/// <summary>
		/// 判定部分
		/// </summary>
		private void SortDeadline()
		{
			// チェックされているボタンを取る
			for (int i = 0; i < toggleDeadlines.Length; i++)
			{
				if (toggleDeadlines[i].isOn)
				{
					// The last checked index wins. If none is checked, deadlineToggleNum keeps its
					// previous value.
					presentboxPopup.deadlineToggleNum = i;
				}
			}
			dataList.Clear();
			presentboxPopup.sortedDataList.Clear();
			// A value of 1 keeps Deadline above 0. A value of 2 keeps 0 and below, which includes
			// today's and unlimited (-1) presents. A value of 0 keeps everything, and any other
			// value leaves dataList empty.
			for (int i = 0; i < presentboxPopup.presentDataList.Count; i++)
			{
				// 期限内
				if (presentboxPopup.deadlineToggleNum == 1)
				{
					if (presentboxPopup.presentDataList[i].Deadline > 0)
					{
						dataList.Add(presentboxPopup.presentDataList[i]);
					}
				}
				// 期限ぎれ
				else if (presentboxPopup.deadlineToggleNum == 2)
				{
					if (presentboxPopup.presentDataList[i].Deadline <= 0)
					{
						dataList.Add(presentboxPopup.presentDataList[i]);
					}
				}
				// 全て
				else if (presentboxPopup.deadlineToggleNum == 0)
				{
					dataList.Add(presentboxPopup.presentDataList[i]);
				}
			}
		}
		private void SortType()
		{
			for (int i = 0; i < presentboxPopup.typeToggleFlags.Length; i++)
			{
				// Saves the toggle states so the next Initialize can restore them. The loop length
				// comes from typeToggleFlags, so toggleTypes must be at least that long.
				presentboxPopup.typeToggleFlags[i] = toggleTypes[i].isOn;
			}

			for (int i = 1; i < toggleTypes.Length; i++)
			{
				if (toggleTypes[i].isOn)
				{
					// StarかCardかChemicalかそれ以外です
					int itemType = 0;
					// Maps the toggle index (a PresentType value) to an ItemType code. Training
					// and Etc each match several codes and append their items themselves, then
					// continue past the common loop. An index that matches no case keeps itemType
					// 0.
					switch(i)
					{
						case (int)PresentBoxPopup.PresentType.Star: // Star
							itemType = 98;
							break;
						case (int)PresentBoxPopup.PresentType.Card: // Card
							itemType = 1;
							break;
						case (int)PresentBoxPopup.PresentType.Training: // 訓練
							TrainingSort();
							continue;
						case (int)PresentBoxPopup.PresentType.Chemical: // Chemical
							itemType = 7;
							break;
						case (int)PresentBoxPopup.PresentType.Item: // 育成アイテム
							itemType = 4;
							break;
						case (int)PresentBoxPopup.PresentType.Etc: // etc
							EtcSort();
							continue;
						default:
							break;
					}
					// Results are grouped by kind in toggle index order, and each group keeps
					// dataList order.
					for (int j = 0; j < dataList.Count; j++)
					{
						if (dataList[j].ItemType == itemType)
						{
							presentboxPopup.sortedDataList.Add(dataList[j]);
						}
					}
				}
			}
			presentboxPopup.infiniteScrollPresent.SetScrollRange(presentboxPopup.sortedDataList.Count);
			presentboxPopup.infiniteScrollPresent.Initialize(SetPresentItem, presentboxPopup.sortedDataList.Count);
			// Moves the list back to the top after refiltering.
			presentboxPopup.infiniteScrollPresent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		}

		private void SetPresentItem(Transform trans, int index)
		{
			// null回避
			if (index < 0 || index >= presentboxPopup.sortedDataList.Count)
			{
				// Row filler for the rebuilt scroll; out-of-range rows are hidden.
				trans.gameObject.SetActive(false);
				return;
			}
			trans.gameObject.SetActive(true);
			PresentCell cell = trans.GetComponent<PresentCell>();
			cell.Initialize(presentboxPopup, presentboxPopup.sortedDataList[index]);
		}

		private void TrainingSort()
		{
			// 訓練アイテムのタイプは3, 6のもの
			List<PresentBoxPopup.PresentData> trainingDataList = dataList.Where(x => x.ItemType == 3 || x.ItemType == 6).ToList();
			for (int j = 0; j < trainingDataList.Count; j++)
			{
				presentboxPopup.sortedDataList.Add(trainingDataList[j]);
			}
		}

		private void EtcSort()
		{
			// Etc covers every item type not claimed by another kind: anything other than 98, 1,
			// 7, 4, 3 or 6.
			List<PresentBoxPopup.PresentData> etcDataList = dataList.Where(x => x.ItemType != 98 && x.ItemType != 6 && x.ItemType != 3 && x.ItemType != 7 && x.ItemType != 4 && x.ItemType != 1).ToList();
			for (int j = 0; j < etcDataList.Count; j++)
			{
				presentboxPopup.sortedDataList.Add(etcDataList[j]);
			}
		}

		public override IObservable<int> OnStart()
		{
			var result = base.OnStart();
			AddInputEvent();

			// OKが押された
			okButton.OnClickAsObservable().Subscribe(_ =>
			{
				popAnim.Close().Subscribe(__ =>
				{
					// Sorting and the result run only after the close animation, and only while
					// bgp exists.
					if (bgp != null)
					{
						SortDeadline();
						SortType();
						bgp.OnNext(1);
						bgp.OnCompleted();
					}
				}).AddTo(this);
			}).AddTo(this);

			// トグルが変わるたびに確認する
			foreach (Toggle tog in toggleTypes.Skip(1))
			{
				// Each individual type toggle re-evaluates "all" and the OK button when it
				// changes.
				tog.OnValueChangedAsObservable().Subscribe(x => 
				{
					CheckAllTypeToggle();
				}).AddTo(this);
			}

			// 「全て」が変わった
			this.ObserveEveryValueChanged(_ => toggleTypes[0].isOn).Subscribe(flag => 
			{
				// Polls the "all" toggle each frame. When it changes, every individual toggle is
				// set to match and OK follows it, so turning "all" off clears every kind and
				// disables OK.
				for (int i = 1; i < toggleTypes.Length; i++)
				{
					toggleTypes[i].isOn = flag;
					okButton.interactable = flag;
				}
			}).AddTo(this);

			return result;
		}
	}
}
