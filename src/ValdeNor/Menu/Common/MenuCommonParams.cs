/*
 * Drives the menu header's rank, stamina and star displays from the shared user data, and opens
 * the stamina recovery popup. The stamina and star sections create their per-frame watchers and
 * "+" button subscriptions the first time they are activated. Later activations only toggle
 * visibility. The watchers are bound to this component's lifetime through AddTo. Recovery goes
 * through a server request whose response refreshes the local stamina values before the popup is
 * built.
 */
namespace ValdeNor.Menu.Common
{
	using ValdeNor.UI;
	using VELBEVEX.Network;
	using System;
	using UniRx;
	using UnityEngine;
	using UnityEngine.UI;

	public class MenuCommonParams : MonoBehaviour
	{
		public bool IsGenrerateActionValue { get; private set; }

		[SerializeField]
		private ParamGauge rankGauge = null;
		[SerializeField]
		private ParamGauge actionValueGauge = null;
		[SerializeField]
		private Text remainderActionText = null;
		[SerializeField]
		private CommonParam starValue = null;
		[SerializeField]
		private Device.Status.DeviceStatus deviceStatus = null;
		[SerializeField]
		private Button actionValuePlus = null;
		[SerializeField]
		private Button starValuePlusButton = null;
		[SerializeField]
		private ValdeNor.UI.PopupBase recoveryPopupPref = null;

		/// <summary>スター表示を更新したか</summary>
		private bool isGenerateStarValue = false;

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// ランク・EXP関連処理
		/// </summary>
		public void ActiveRankValue(bool active)
		{
			// A NextMaxExp of 0 marks the top rank; both fill values are then forced to 0, which
			// also avoids dividing by zero.
			var maxRank = User.UserMaster.UserData.NextMaxExp == 0;

            // Fill is a 0 to 1 fraction and the sub value an integer percent, e.g. NextExp 30 of
            // NextMaxExp 120 gives 0.25 and 25.
            rankGauge.UpdateValues(new int[] { User.UserMaster.UserData.Rank },
			 maxRank ? 0 : (float)User.UserMaster.UserData.NextExp / (float)User.UserMaster.UserData.NextMaxExp,
			 new int[] { maxRank ? 0 : User.UserMaster.UserData.NextExp * 100 / User.UserMaster.UserData.NextMaxExp },
            isShowLimit: false,
			 isShowSubLimit: maxRank);

            this.rankGauge.gameObject.SetActive(active);
        }

		/// <summary>
		/// 行動力関連処理
		/// </summary>
		public void ActiveActionValue(bool active)
		{
			// The watchers are made on the first call only; later calls just show or hide the gauge.
			if (!IsGenrerateActionValue)
			{
				IsGenrerateActionValue = true;
				// The scene held the stamina recovery popup as the "+" button's prefab.
				if (this.recoveryPopupPref == null) this.recoveryPopupPref = Resources.Load<ValdeNor.ActionValueRecovery.ActionValueRecoveryPopup>("UI/ActionValueRecoveryPopup");
				// ObserveEveryValueChanged polls each frame and emits only on change.
				// CombineLatest waits until both the current and maximum values have emitted, then
				// passes each new pair through CalcActionValueRate to the gauge.
				this.ObserveEveryValueChanged(GetCurrentActionValue)
					.CombineLatest(this.ObserveEveryValueChanged(GetMaxActionValue), CalcActionValueRate)
					.Subscribe(UpdateActionValueGauge)
					.AddTo(this);
				// Time left until full, as minutes and seconds.
				this.ObserveEveryValueChanged(_ => (int)User.UserMaster.UserData.RecoverySecond)
					.Select(sec => FormatRemainderTime(sec / 60, sec % 60))
					.Subscribe(SetRemainderActionText)
					.AddTo(this);
				// This subscription sits inside the first-call guard, so the recovery request is
				// hooked to the button only once.
				this.actionValuePlus.OnClickAsObservable().Subscribe(OnClickActionValuePlus).AddTo(this);
			}

			this.actionValueGauge.gameObject.SetActive(active);
		}

		/// <summary>
		/// スター関連処理
		/// </summary>
		public void ActiveStarValue(bool active)
		{
			// Mirrors the stamina guard, so repeated activation adds no duplicate star watcher or
			// click handler.
			if (!isGenerateStarValue)
			{
				isGenerateStarValue = true;
				this.ObserveEveryValueChanged(_ => User.UserMaster.UserData.StarSum)
					.Subscribe(star => starValue.UpdateValues(new int[] { star }))
					.AddTo(this);
				this.starValuePlusButton.OnClickAsObservable().Subscribe(OnClickStarValuePlus).AddTo(this);
			}

			this.starValue.gameObject.SetActive(active);
		}

		/// <summary>
		/// Device.Status.DeviceStatus 処理
		/// </summary>
		public void ActiveDeviceStatus(bool active)
		{
			this.deviceStatus.gameObject.SetActive(active);
		}

		/// <summary>
		/// 行動力回復情報の生成処理
		/// </summary>
		public void CreateRecoveryActionValueInfo(bool isEnough = false, System.Action created = null, System.Action closed = null)
		{
			// Each call sends a fresh request. Its subscription is tied to this GameObject, so a
			// response arriving after destruction is not handled.
			var request = new VELBEVEX.Network.PlayerActionValueInfo();
			// 行動力回復API発行
			request.OnRequestAsObservable().Subscribe(_data =>
			{
				// 最後にこのページを開いたときのサーバーパラメータを保存
				var userActionValueData = _data.ResponseData.ActionValue;
				// The response overwrites the locally held stamina state, which the per-frame
				// watchers then pick up for the gauge and the timer.
				User.UserMaster.UserData.SetCurrentActionValue(
					userActionValueData.MaxActionValue,
					userActionValueData.CurrentActionValue,
					userActionValueData.PerRecoverySecond,
					userActionValueData.RecoverySecond
				);

				// 回復アイテムを所持していれば使用可能として行動力回復ポップアップを開く
				if (!isEnough) { isEnough = _data.ResponseData.RecoveryItem.ItemCount > 0; }
				// When called with isEnough true, as the stamina "+" button does, the item-count
				// check is skipped.
				CreateRecoveryPopup(_data.ResponseData.RecoveryItem, userActionValueData.CurrentActionValue, isEnough, created, closed);
			}).AddTo(this.gameObject);
		}

		/// <summary>
		/// 行動力・スター表示のプラスボタンの制御
		/// </summary>
		public void ActivePlusButtons(string sceneName)
		{
			// Stamina "+" is disabled in ItemList and Shop, while star "+" is disabled only in
			// Shop.
			var actionPlusActive = sceneName == SceneManage.Scene.Scenes.ItemList.ToString() || sceneName == SceneManage.Scene.Scenes.Shop.ToString();
			this.actionValuePlus.interactable = !actionPlusActive;
			this.starValuePlusButton.interactable = sceneName == SceneManage.Scene.Scenes.Shop.ToString() ? false : true;
		}

		/// <summary>
		/// 行動力回復ポップアップを開く
		/// </summary>
		void CreateRecoveryPopup(VELBEVEX.Network.Common.ItemData item, int currentActionValue, bool isEnough, System.Action created = null, System.Action closed = null)
		{
			var popupAnimator = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(recoveryPopupPref);
			var popup = popupAnimator.Popup as ValdeNor.ActionValueRecovery.ActionValueRecoveryPopup;
			// This first Init only hands over the created callback; the item data is supplied by
			// the second Init before Open.
			popup.Init(created);
			
			// With an item in hand, its sprite is loaded first and the popup is filled and opened
			// in the load callback. Otherwise it opens at once with no sprite.
			if (isEnough)
			{
				var itemManager = SingletonMonoBehaviour<Item.ItemManager>.Instance;
				itemManager.LoadItemSprite(item.ItemId, (Item.ItemType)item.ItemType, sprite => 
				{
					popup.Init(item, currentActionValue, isEnough, sprite);
					// On completion of Open, closed runs before the dialog's GameObject is
					// destroyed.
					popup.Open(false).Subscribe(__ => { }, () => 
					{
						if (closed != null) { closed(); }
						GameObject.Destroy(popupAnimator.gameObject);
					}).AddTo(this.gameObject);
				});
			}
			else
			{
				popup.Init(item, currentActionValue, isEnough, null);
				popup.Open(false).Subscribe(__ => { }, () =>
				{
					if (closed != null) { closed(); }
					GameObject.Destroy(popupAnimator.gameObject);
				}).AddTo(this.gameObject);
			}
		}

		/// <summary>
		/// 現在の行動力
		/// </summary>
		static int GetCurrentActionValue(MenuCommonParams _)
		{
			return User.UserMaster.UserData.CurrentActionValue;
		}

		/// <summary>
		/// 最大行動力
		/// </summary>
		static int GetMaxActionValue(MenuCommonParams _)
		{
			return User.UserMaster.UserData.MaxActionValue;
		}

		/// <summary>
		/// 行動力ゲージの割合計算
		/// </summary>
		static float CalcActionValueRate(int val1, int val2)
		{
			// A zero maximum is replaced by the current value, so a nonzero current gives a full
			// gauge; e.g. 45 of 60 gives 0.75, and 45 of 0 gives 1.
			if (val2 == 0) { val2 = val1; }
			return (float)val1 / (float)val2;
		}

		/// <summary>
		/// 行動力ゲージ更新
		/// </summary>
		void UpdateActionValueGauge(float rate)
		{
			// The gauge gets current and maximum as its two numbers, no sub values, and LimitOver
			// as its limit flag.
			actionValueGauge.UpdateValues(
				new int[] { User.UserMaster.UserData.CurrentActionValue, User.UserMaster.UserData.MaxActionValue },
				rate,
				null,
				User.UserMaster.UserData.LimitOver,
				false);
		}

		/// <summary>
		/// 回復残り時間の文字列化
		/// </summary>
		static string FormatRemainderTime(int val1, int val2)
		{
			// Both parts are padded to two digits, e.g. 125 seconds becomes 2 and 5, shown as "02
			// : 05".
			return string.Format("{0:D2} : {1:D2}", val1, val2);
		}

		/// <summary>
		/// 回復残り時間表示
		/// </summary>
		void SetRemainderActionText(string remainderVal)
		{
			remainderActionText.text = remainderVal;
		}

		/// <summary>
		/// 行動力プラスボタン押下
		/// </summary>
		void OnClickActionValuePlus(Unit _)
		{
			// Passing true opens the popup as usable regardless of the item count returned by the
			// server.
			this.CreateRecoveryActionValueInfo(true, null, null);
		}

		/// <summary>
		/// スタープラスボタン押下
		/// </summary>
		static void OnClickStarValuePlus(Unit _)
		{
			// Switches the child scenes to Shop, the scene in which ActivePlusButtons disables
			// this button.
			Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(SceneManage.Scene.Scenes.Shop, null, false);
		}
	}
}
