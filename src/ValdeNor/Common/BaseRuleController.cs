/*
 * Base class for popups that show an explanation one page at a time. Its protected helpers let a
 * derived popup fill contentList, build one position marker per page, and set up the arrows and
 * the close button. After that, arrow clicks move currentNum one page at a time, fading the old
 * page out and the new one in, and keep the arrows, markers and close button in step. Closing
 * plays the popup's close animation and then sends currentNum through bgp before completing it.
 * That lets a caller learn which page was showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.UI;

namespace ValdeNor.Common
{
	/// <summary> ページ送りで説明を見せるポップアップの基底クラス </summary>
	public abstract class BaseRuleController : PopupBase
	{
		/// <summary> ページの親 </summary>
		[SerializeField]
		protected Transform contentParent;
		/// <summary>
		/// The arrows and close button are wired to their actions in InitializeUI.
		/// </summary>
		[SerializeField]
		private Button leftArrowButton;
		[SerializeField]
		private Button rightArrowButton;
		[SerializeField]
		private Button closeButton;
		/// <summary> ページ数だけ並べる位置表示（現在のページだけオン） </summary>
		[SerializeField]
		private Toggle carouselPrefab;
		[SerializeField]
		private Transform carouselParent;

		/// <summary> 作成したページ（表示順） </summary>
		protected List<BaseRuleContent> contentList = new List<BaseRuleContent>();
		/// <summary> 表示中のページ番号 </summary>
		protected int currentNum;

		private List<Toggle> carouselList = new List<Toggle>();
		/// <summary>
		/// This is set only by InitEnd; until then it is false, so the close button shows only on
		/// the last page.
		/// </summary>
		private bool alwaysShowButton;

		/// <summary> 作成済みのページと位置表示を破棄する </summary>
		protected void Clear()
		{
			foreach (var content in contentList)
			{
				// Unity destroys these objects at the end of the frame, but the lists are emptied
				// at once, so new pages can be added straight away.
				Destroy(content.gameObject);
			}
			contentList.Clear();

			foreach (var carousel in carouselList)
			{
				Destroy(carousel.gameObject);
			}
			carouselList.Clear();
		}

		/// <summary> ページ数分の位置表示を作る </summary>
		protected void CreateCarousels(int count)
		{
			// The template is hidden so that only its clones show. Each clone is switched back on,
			// and making it non-interactable means only SetActiveArrow changes its state.
			carouselPrefab.gameObject.SetActive(false);
			for (int i = 0; i < count; i++)
			{
				var carousel = Instantiate(carouselPrefab, carouselParent);
				carousel.gameObject.SetActive(true);
				carousel.interactable = false;
				carouselList.Add(carousel);
			}
		}

		/// <summary> 先頭・末尾で矢印を隠し、位置表示を現在のページに合わせる </summary>
		protected void SetActiveArrow()
		{
			leftArrowButton.gameObject.SetActive(currentNum > 0);
			// For 3 pages, index 1 shows both arrows and index 2 hides the right one; with one
			// page, or none, Count - 1 is 0 or -1, so both arrows stay hidden.
			rightArrowButton.gameObject.SetActive(currentNum < contentList.Count - 1);
			for (int i = 0; i < carouselList.Count; i++)
			{
				carouselList[i].isOn = i == currentNum;
			}
		}

		/// <summary> 表示前の仕上げ。閉じるボタンは最後のページで出す（alwaysShowButtonなら常に） </summary>
		protected void InitEnd(bool alwaysShowButton)
		{
			this.alwaysShowButton = alwaysShowButton;
			SetActiveCloseButton();
		}

		protected override void InitializeUI()
		{
			// AddTo(this) ties each subscription to this component, so they are disposed when it
			// is destroyed.
			leftArrowButton.OnClickAsObservable().Subscribe(_ => ChangePage(-1)).AddTo(this);
			rightArrowButton.OnClickAsObservable().Subscribe(_ => ChangePage(1)).AddTo(this);
			closeButton.OnClickAsObservable().Subscribe(_ => ClosePopup()).AddTo(this);
			AddInputEvent();
		}

		protected virtual void OnDestroy()
		{
			contentList.Clear();
			carouselList.Clear();
		}

		/// <summary> 隣のページへ送る（1で次、-1で前） </summary>
		private void ChangePage(int direction)
		{
			var next = currentNum + direction;
			// The arrows are hidden at the ends, but this guard still keeps the index valid: with
			// 3 pages at index 2, a step of +1 gives 3, which is not below 3, so nothing happens.
			if (next < 0 || contentList.Count <= next)
			{
				return;
			}

			// Moving to the next page slides the pages to the left.
			var isLeft = direction > 0;
			// The old page fades out before the index changes; only the new page has its title
			// set, just before it fades in.
			contentList[currentNum].FadeOut(isLeft);
			currentNum = next;
			contentList[currentNum].SetTitle();
			contentList[currentNum].FadeIn(isLeft);

			SetActiveArrow();
			SetActiveCloseButton();
		}

		private void SetActiveCloseButton()
		{
			// For 3 pages the button appears only at index 2 unless alwaysShowButton is set; with
			// no pages, 0 >= -1 holds, so it shows.
			closeButton.gameObject.SetActive(alwaysShowButton || currentNum >= contentList.Count - 1);
		}

		/// <summary> 閉じて表示中のページ番号を通知し、完了する（チュートリアルのチーム選択はこの番号） </summary>
		private void ClosePopup()
		{
			// The page index is sent only after the close animation signals, and the stream is
			// then completed.
			popAnim.Close().Subscribe(_ =>
			{
				bgp.OnNext(currentNum);
				bgp.OnCompleted();
			}).AddTo(this);
		}
	}
}
