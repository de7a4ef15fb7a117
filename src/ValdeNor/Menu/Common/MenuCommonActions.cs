/*
 * Shows, hides and wires the shared back and side-menu buttons of a menu. Awake hooks the back
 * button once, so each click runs whatever PrevAction holds at that moment. Set, Add and Reset
 * change that delegate later without touching the listener, and a click does nothing while it is
 * null.
 */
namespace ValdeNor.Menu.Common
{
	using System;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// メニュー共通ボタン処理クラス
	/// </summary>
	public class MenuCommonActions : MonoBehaviour
	{
		public System.Action PrevAction { get; private set; }

		[SerializeField]
		private Button prevButton = null;
		[SerializeField]
		private Button sideMenuButton = null;

		void Awake()
		{
			// The property is read inside the lambda at click time, not captured once, so later
			// SetPrevAction or AddPrevAction calls take effect without re-registering.
			this.prevButton.onClick.AddListener(() => { if (this.PrevAction != null) this.PrevAction(); });
		}

		public void ResetAction()
		{
			this.PrevAction = null;
		}

		public void Show()
		{
			this.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this.gameObject.SetActive(false);
		}

        /// <summary>
        /// 戻るボタン活性化処理
        /// </summary>
        public void ActivePrev(bool active)
        {
            this.prevButton.gameObject.SetActive(active);
        }

		/// <summary>
		/// サイドメニューボタン活性化処理
		/// </summary>
		public void ActiveSideMenu(bool active)
		{
			this.sideMenuButton.gameObject.SetActive(active);
		}

		public void SetPrevAction(System.Action prevAction)
		{
			this.PrevAction = prevAction;
		}

		public void AddPrevAction(System.Action addPrevAction)
		{
			// Combining onto a null delegate yields just the added action; otherwise both run in
			// the order they were added.
			this.PrevAction += addPrevAction;
		}

		void OnDestroy()
		{
			// Dropping the delegate on destroy releases whatever the callers' closures hold.
			this.PrevAction = null;
		}

		private void OnClickPrev(Unit _)
		{
			this.PrevAction?.Invoke();
		}
	}
}
