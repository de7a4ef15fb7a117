/*
 * Clones a template into a ring of items, lays them out around a target index, and on each
 * finished drag moves the target one step by the sign of the drag. Initialize must run first; it
 * rebuilds the items and fires the start stream. Each drag end fires that stream again, plus
 * OnCompleteSequence, even when the drag had no net movement.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ValdeNor.UI
{
	/// <summary>
	/// 項目を輪のように並べるスクロール。ドラッグで前後の項目へ送り、止まった時に中央の項目がターゲットになる
	/// </summary>
	public class CircularScroll : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>複製する項目のテンプレート（非表示のまま使う）</summary>
		[SerializeField] private RectTransform itemBase = null;
		/// <summary>並べる方向</summary>
		[SerializeField] private Direction direction = Direction.Horizontal;
		/// <summary>項目の間隔（中心から中心まで）</summary>
		[SerializeField] private float itemInterval = 200f;

		private readonly List<Transform> itemList = new List<Transform>();
		private readonly Subject<List<Transform>> onStart = new Subject<List<Transform>>();
		private Action<Transform, int> onUpdateItem;
		/// <summary>
		/// Index into itemList of the centred item; it is kept in range by Initialize's clamp and
		/// by the wrap in OnEndDrag.
		/// </summary>
		private int targetIndex;

		/// <summary>並んでいる項目</summary>
		public List<Transform> ItemList => itemList;

		/// <summary>中央にある項目</summary>
		public Transform TargetItem => itemList.Count > 0 ? itemList[targetIndex] : null;

		/// <summary>ドラッグ中か</summary>
		public bool IsMove { get; private set; }

		/// <summary>送りが終わって中央の項目が決まった時に呼ばれる</summary>
		public Action<List<Transform>> OnCompleteSequence { get; set; }

		/// <summary>Initializeで項目が並んだ時と、送りが止まって中央の項目が決まった時に通知する</summary>
		public IObservable<List<Transform>> OnStartAsObservable()
		{
			return onStart.AsObservable();
		}

		/// <summary>count個の項目を作り、startIndex番目を中央にする</summary>
		public void Initialize(int count, Action<Transform, int> onUpdateItem, int startIndex = 0)
		{
			Clear();
			this.onUpdateItem = onUpdateItem;
			if (itemBase != null) { itemBase.gameObject.SetActive(false); }
			for (int i = 0; i < count; i++)
			{
				var item = Instantiate(itemBase, transform, false);
				item.name = itemBase.name + i;
				item.gameObject.SetActive(true);
				itemList.Add(item);
				onUpdateItem?.Invoke(item, i);
			}
			// Out-of-range starts are clamped; for example, startIndex 7 with 3 items centres item
			// 2.
			targetIndex = count > 0 ? Mathf.Clamp(startIndex, 0, count - 1) : 0;
			Layout();
			onStart.OnNext(itemList);
		}

		/// <summary>項目をすべて消す</summary>
		public void Clear()
		{
			foreach (var item in itemList)
			{
				if (item != null) { Destroy(item.gameObject); }
			}
			itemList.Clear();
			targetIndex = 0;
			IsMove = false;
		}

		/// <summary>今ある項目の表示を更新する</summary>
		public void UpdateItemData(Action<Transform> onUpdate)
		{
			foreach (var item in itemList)
			{
				onUpdate(item);
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			IsMove = true;
		}

		public void OnDrag(PointerEventData eventData)
		{
		}

		/// <summary>
		/// A drag toward the start (left or down) brings the next item to the centre, the other way
		/// the previous one; the items wrap around at both ends.
		/// </summary>
		public void OnEndDrag(PointerEventData eventData)
		{
			IsMove = false;
			if (itemList.Count == 0) { return; }
			// Only the net offset from press to release counts; any nonzero amount moves exactly
			// one step, however long the drag.
			var move = eventData.position - eventData.pressPosition;
			float amount = direction == Direction.Horizontal ? move.x : move.y;
			if (amount != 0f)
			{
				int step = amount < 0f ? 1 : -1;
				// Adding the count keeps the operand nonnegative, because % keeps the sign. With 5
				// items, going back from 0 gives (0-1+5)%5 = 4, and going forward from 4 gives 0.
				targetIndex = (targetIndex + step + itemList.Count) % itemList.Count;
				Layout();
			}
			onStart.OnNext(itemList);
			OnCompleteSequence?.Invoke(itemList);
		}

		/// <summary>中央の項目を原点に、前後の項目を輪の近い側に並べる</summary>
		private void Layout()
		{
			int count = itemList.Count;
			for (int i = 0; i < count; i++)
			{
				// Each offset is the item's ring distance from the target, folded to the nearer
				// side. With 5 items and target 0, item 3 gives 3, which is above 5/2, so it
				// becomes -2; at interval 200 it sits at x -400.
				int offset = (i - targetIndex + count) % count;
				if (offset > count / 2) { offset -= count; }
				float position = offset * itemInterval;
				var rect = itemList[i] as RectTransform;
				if (rect == null) { continue; }
				// Vertical layout negates the position, so the following items go downward.
				rect.anchoredPosition = direction == Direction.Horizontal ? new Vector2(position, 0f) : new Vector2(0f, -position);
			}
		}
	}
}
