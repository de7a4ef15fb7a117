/*
 * Drives the slide-out menu shown during scenario playback and forwards its buttons to the
 * ScenarioPlayer. Start gets the RectTransform and subscribes the five buttons to their handlers,
 * so it must run before any handler. The menu handler flips isOpen and tweens the panel between
 * openPos and closePos. The skip, log and hide handlers first turn auto mode off through SetAuto,
 * then open a confirm dialog, open the log popup, or hide the canvas until the next screen tap.
 */
using System;
using DG.Tweening;
using Game.Require;
using Game.TapEventTrigger;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace ValdeNor.Scenario
{
	public class ScenarioMenu : MonoBehaviour
	{
		/// <summary>
		/// プレイヤー
		/// </summary>
		[SerializeField]
		private ScenarioPlayer scenarioPlayer;

		/// <summary>
		/// 画面タップ
		/// </summary>
		[SerializeField]
		private TapEventTrigger                 tapEventTrigger;

		/// <summary>
		/// メニュー配置のRectTransform
		/// </summary>
		private RectTransform rectTransform;

		/// <summary>
		/// メニューボタン
		/// </summary>
		[SerializeField]
		private Button menuButton;

		/// <summary>
		/// 飛ばすボタン
		/// </summary>
		[SerializeField]
		private Button skipButton;

		/// <summary>
		/// 自動ボタン
		/// </summary>
		[SerializeField]
		private Button autoButton;

		/// <summary>
		/// ログボタン
		/// </summary>
		[SerializeField]
		private Button logButton;

		/// <summary>
		/// かくすボタン
		/// </summary>
		[SerializeField]
		private Button hideButton;

		/// <summary>
		/// メニューボタンの画像（0：メニューボタン開、1：メニューボタン閉）
		/// </summary>
		[SerializeField]
		private Image[] menuButtonImages = new Image[2];

		/// <summary>
		/// 自動ボタンの画像（0：オフ、1：オン）
		/// </summary>
		[SerializeField]
		private Image[] autoButtonImages = new Image[2];

		[SerializeField]
		private Vector2 openPos  = new Vector2(150.0f, -30.0f);
		[SerializeField]
		private Vector2 closePos = new Vector2(640.0f, -30.0f);

		/// <summary>
		/// メニューボタンの開閉状態（true：開いている、false：閉じている）
		/// </summary>
		private bool isOpen;

		/// <summary>
		/// アニメーション時間.
		/// </summary>
		private float duration = 0.2f;

		/// <summary>
		/// アニメーションSequence
		/// </summary>
		private Sequence menuSequence;

		/// <summary>
		/// ログポップアップ
		/// </summary>
		[SerializeField]
		private ScenarioLogPopup scenarioLogPopupPrefab;

		/// <summary>
		/// メニューボタン開閉
		/// </summary>
		public void OnClickMenu()
		{
			// Flipped first so the target position, sound and icon swap all read the new state;
			// isOpen starts false, so the first tap slides to openPos.
			isOpen = !isOpen;

			Vector2 pos = this.isOpen ? this.openPos : this.closePos;

			string seName = this.isOpen ? CommonEnums.CommonSE.SE_SYS_TAP.ToString() : CommonEnums.CommonSE.SE_SYS_CANCEL.ToString();
			CRI.Adx2.SoundManager.PlaySe(seName);

			this.menuSequence = DOTween.Sequence();
			// The icons swap in OnComplete, so they change only after the 0.2-second slide ends.
			this.menuSequence.Append(this.rectTransform.DOAnchorPos(pos, this.duration).SetEase(Ease.InBack).OnComplete(() =>
				{
					this.menuButtonImages[0].gameObject.SetActive(!this.isOpen);
					this.menuButtonImages[1].gameObject.SetActive(this.isOpen);
				}));
		}

		/// <summary>
		/// 飛ばす
		/// </summary>
		public void OnClickSkip()
		{
			// Goes through SetAuto rather than the player alone, so the auto button icons stay in
			// step.
			if(this.scenarioPlayer.IsAuto)
			{
				this.SetAuto(false);
			}

			var popup = PopupManager.Instance.CreateDefaultDialog();
			popup.OpenYesNo(LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Story.PopupSkipTitle),
					        LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Story.PopupStorySkip),
					        LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.OK),
					        LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Cancel), false, false)
						   .Subscribe(x =>
                                      {
                                          // Only a result of 1 calls Skip; the completion callback
                                          // destroys the dialog whatever was chosen.
                                          if(x == 1)
                                          {
                                              this.scenarioPlayer.Skip();
                                          }
                                      }, () =>
								      {
								      	  Destroy(popup.gameObject);
								      }).AddTo(this);
		}

		/// <summary>
		/// 自動
		/// </summary>
		public void OnClickAuto()
		{
			// Toggles from the player's own auto flag, not from the icons.
			this.SetAuto(!this.scenarioPlayer.IsAuto);

			if(!this.scenarioPlayer.IsAuto)
			{
				this.scenarioPlayer.ShowPromptIfNeeded();
			}
			// OnClickMenu toggles, so this closes the menu when it was open.
			this.OnClickMenu();
		}

		/// <summary>
		/// 自動のオン/オフ
		/// </summary>
		private void SetAuto(bool isAuto)
		{
			// Index 0 shows when auto is off and index 1 when it is on, the order the field's
			// comment gives.
			this.scenarioPlayer.SetAuto(isAuto);
			this.autoButtonImages[0].gameObject.SetActive(!isAuto);
			this.autoButtonImages[1].gameObject.SetActive(isAuto);
		}

		/// <summary>
		/// ログ
		/// </summary>
		public void OnClickLog()
		{
			// The canvas stays hidden while the log popup is up; the completion callback shows it
			// again and destroys the popup.
			this.scenarioPlayer.CanvasActive(false);

			if(this.scenarioPlayer.IsAuto)
			{
				this.SetAuto(false);
			}

			var popupAnimator = PopupManager.Instance.CreateCustomDialog(this.scenarioLogPopupPrefab);

			// The cast holds only if the prefab's popup is a ScenarioLogPopup.
			var popup = (ScenarioLogPopup)popupAnimator.Popup;
			popup.Initialize(this.scenarioPlayer.GetLogList(), this.scenarioPlayer.IsFullVoice())
				 .Open()
				 .Subscribe(x =>
				 {

				 }, () =>
				 {
					 this.scenarioPlayer.CanvasActive(true);
				 	 Destroy(popupAnimator.gameObject);
				 }).AddTo(this);
		}

		/// <summary>
		/// かくす
		/// </summary>
		public void OnClickHide()
		{
			this.scenarioPlayer.CanvasActive(false);

			if(this.scenarioPlayer.IsAuto)
			{
				this.SetAuto(false);
			}

		    // The canvas comes back only on the next tap seen by the tap trigger.
		    System.Action setAction = () =>
		    {
                this.scenarioPlayer.CanvasActive(true);
		    };
		    this.tapEventTrigger.OnActive(setAction);
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide()
		{
			this.gameObject.SetActive(false);
		}


		void OnDestroy()
		{
			// Clears the reference only; it does not kill the tween.
			this.menuSequence = null;
		}

        void Start()
		{
			// The scene held the two images of the auto button (0: off, 1: on).
			for (int i = 0; i < this.autoButtonImages.Length; i++)
			{
				// A missing entry gets a new Image under this menu, so SetAuto can toggle both
				// indices without a null check.
				if (this.autoButtonImages[i] == null) { this.autoButtonImages[i] = new GameObject("autoButtonImage" + i).AddComponent<Image>(); this.autoButtonImages[i].transform.SetParent(this.transform, false); }
			}
			// OnClickMenu tweens this RectTransform, so it must be set before the first menu tap.
			this.rectTransform = this.GetComponent<RectTransform>();

			// AddTo(this) ends each subscription when this component is destroyed.
			this.menuButton.OnClickAsObservable().Subscribe(_ =>
			{
				this.OnClickMenu();
			}).AddTo(this);
			this.skipButton.OnClickAsObservable().Subscribe(_ =>
			{
				this.OnClickSkip();
			}).AddTo(this);
			this.autoButton.OnClickAsObservable().Subscribe(_ =>
			{
				this.OnClickAuto();
			}).AddTo(this);
			this.logButton.OnClickAsObservable().Subscribe(_ =>
			{
				this.OnClickLog();
			}).AddTo(this);
			this.hideButton.OnClickAsObservable().Subscribe(_ =>
			{
				this.OnClickHide();
			}).AddTo(this);
		}
	}
}
