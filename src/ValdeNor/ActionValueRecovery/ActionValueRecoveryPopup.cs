/*
 * Spends a recovery item to refill the player's stamina (action value) through a server request
 * and shows the outcome, or offers the shop when no item can be used. Init wires both buttons and,
 * when an item is available, mirrors the global stamina into currentActionValue every frame, and
 * each change below max rebuilds the confirmation screen. currenttype records which screen is
 * built, and OnOkButtonClick branches on it: confirm sends the request, result closes, and the
 * shop screen closes and then loads the shop scene when bgp is set.
 */
using System;
using VELBEVEX.Network;
using VELBEVEX.Network.Common;
using ValdeNor.LocalizeText;
using ValdeNor.Menu;
using SceneManage.Scene;
using ValdeNor.UI;
using ValdeNor.User;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.ActionValueRecovery
{
	public class ActionValueRecoveryPopup : PopupBase
	{
		/// <summary>
		/// Init (-1) means no screen is built yet; in that state OK does nothing, because
		/// OnOkButtonClick has no branch for it.
		/// </summary>
		private enum Type
		{
			Init = -1,
			Info,
			Result,
			TransitShop
		}

		[SerializeField]
		private Text title;

		[SerializeField]
		private Text body1;

		[SerializeField]
		private RecoveryPopupBody mainBody;

		[SerializeField]
		private Text body3;

		[SerializeField]
		private Button okButton;

		[SerializeField]
		private Text okButtonText;

		[SerializeField]
		private Button noButton;

		[SerializeField]
		private Text noButtonText;

		private string itemName = string.Empty;

		private int itemCount;

		private Sprite recoveryItemIcon;

		/// <summary>
		/// Local copy of the user's stamina, read by the Info and Result screens; its changes drive
		/// the confirmation rebuild set up in Init.
		/// </summary>
		private IntReactiveProperty currentActionValue = new IntReactiveProperty(0);

		private Type currenttype = Type.Init;

		private string addPreMessage = string.Empty;

		/// <summary>
		/// Sets the recovery item and the current stamina. With an item to use, the confirmation
		/// body is built and follows the stamina while it stays below max; without one, the popup
		/// offers the shop.
		/// </summary>
		public void Init(ItemData item, int currentActionValue, bool isEnough, Sprite itemIcon)
		{
			itemName = item.ItemName;
			itemCount = item.ItemCount;
			recoveryItemIcon = itemIcon;
			this.currentActionValue.Value = currentActionValue;
			okButton.OnClickAsObservable().Subscribe(OnOkButtonClick).AddTo(this);
			noButton.OnClickAsObservable().Subscribe(OnNoButtonClick).AddTo(this);
			if (isEnough)
			{
				// Reads UserMaster's current stamina each frame and pushes any new value into
				// currentActionValue, so the popup follows regeneration while it is open.
				this.ObserveEveryValueChanged(GetCurrentActionValue).Subscribe(SetCurrentActionValue).AddTo(this);
				// A ReactiveProperty replays its current value to a new subscriber, so the
				// confirmation screen is built at once when stamina is below max; at or above max
				// nothing is built and the popup stays in Init.
				this.currentActionValue.Where(IsBelowMaxActionValue).Subscribe(OnActionValueReady).AddTo(this);
			}
			else
			{
				UIBodyForTransitShop();
			}
		}

		private void Recovery()
		{
			// UIBodyForPlay is the completion callback: the result screen follows the answer, and a
			// refused request only logs its error.
			new PlayerRecoveryActionValue(itemCount).OnRequestAsObservable().Subscribe(delegate(PlayerRecoveryActionValue _data)
			{
				// The server returns the after-recovery item count and stamina, and these replace
				// the local values from which the result screen derives its before numbers.
				ItemData recoveryItem = _data.ResponseData.RecoveryItem;
				itemName = recoveryItem.ItemName;
				itemCount = recoveryItem.ItemCount;
				UserActionValueData actionValue = _data.ResponseData.ActionValue;
				currentActionValue.Value = actionValue.CurrentActionValue;
				// The shared user data gets the new stamina too, and the per-frame poll reads it
				// back.
				UserMaster.UserData.SetCurrentActionValue(actionValue.MaxActionValue, actionValue.CurrentActionValue, actionValue.PerRecoverySecond, actionValue.RecoverySecond);
			}, UIBodyForPlay).AddTo(base.gameObject);
		}

		private void UIBodyForInfo()
		{
			title.text = LocalizeTextManager.GetText(TextType.ActionValueRecovery.UseConfirmTitle);
			string text = LocalizeTextManager.GetText(TextType.ActionValueRecovery.UseConfirm);
			if (!string.IsNullOrEmpty(addPreMessage))
			{
				text = addPreMessage + '\n' + text;
			}
			string text2 = LocalizeTextManager.GetText(TextType.Item.NumberOfPossessions);
			string text3 = LocalizeTextManager.GetText(TextType.ActionValueRecovery.ActionValue);
			string text4 = LocalizeTextManager.GetText(TextType.ActionValueRecovery.Attention);
			body1.text = text;
			mainBody.Set(itemName);
			// Shows the held count and the count after spending one, for example 3 then 2.
			mainBody.RecoveryItemUI.Set(recoveryItemIcon, text2, itemCount, itemCount - 1);
			// The after value adds a full max to the current stamina, with no cap: at 40 of 100 it
			// shows 40 then 140.
			mainBody.ActionValueUI.Set(text3, currentActionValue.Value, currentActionValue.Value + UserMaster.UserData.MaxActionValue);
			body3.text = text4;
			okButtonText.text = LocalizeTextManager.GetText(TextType.Common.Yes);
			noButtonText.text = LocalizeTextManager.GetText(TextType.Common.No);
			currenttype = Type.Info;
		}

		private void UIBodyForPlay()
		{
			title.text = LocalizeTextManager.GetText(TextType.ActionValueRecovery.UseResultTitle);
			string text = LocalizeTextManager.GetText(TextType.ActionValueRecovery.UseResult);
			string text2 = LocalizeTextManager.GetText(TextType.Item.NumberOfPossessions);
			string text3 = LocalizeTextManager.GetText(TextType.ActionValueRecovery.ActionValue);
			body1.text = text;
			mainBody.Set(itemName);
			// Reverses the Info arithmetic from the server's after values: a count of 2 shows as 3
			// then 2, and stamina 140 with max 100 shows as 40 then 140.
			mainBody.RecoveryItemUI.Set(recoveryItemIcon, text2, itemCount + 1, itemCount);
			mainBody.ActionValueUI.Set(text3, currentActionValue.Value - UserMaster.UserData.MaxActionValue, currentActionValue.Value);
			// Hiding the attention text and the No button leaves OK as the only way out, and OK
			// now closes the popup.
			body3.gameObject.SetActive(false);
			okButtonText.text = LocalizeTextManager.GetText(TextType.Common.OK);
			noButton.gameObject.SetActive(false);
			currenttype = Type.Result;
		}

		private void UIBodyForTransitShop()
		{
			title.text = LocalizeTextManager.GetText(TextType.ActionValueRecovery.ItemCountZeroTitle);
			body1.text = LocalizeTextManager.GetText(TextType.ActionValueRecovery.TransitShopConfirm);
			okButtonText.text = LocalizeTextManager.GetText(TextType.Common.Yes);
			noButtonText.text = LocalizeTextManager.GetText(TextType.Common.No);
			body3.gameObject.SetActive(false);
			mainBody.gameObject.SetActive(false);
			currenttype = Type.TransitShop;
		}

		private void TransitShop()
		{
			ShopSceneData sceneData = new ShopSceneData(true, Scenes.Shop, null);
			Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ChangeChildScenes(Scenes.Shop, sceneData, false);
		}

		/// <summary>
		/// The null check and reset keep a second call harmless.
		/// </summary>
		private void OnDestroy()
		{
			recoveryItemIcon = null;
			if (currentActionValue != null)
			{
				currentActionValue.Dispose();
				currentActionValue = null;
			}
		}

		private void OnActionValueReady(int value)
		{
			UIBodyForInfo();
		}

		/// <summary>
		/// Selector for the per-frame poll; it ignores the popup passed in.
		/// </summary>
		private static int GetCurrentActionValue(ActionValueRecoveryPopup popup)
		{
			return UserMaster.UserData.CurrentActionValue;
		}

		/// <summary>
		/// Ignores val and reads the property itself, which already holds the pushed value when
		/// this filter runs.
		/// </summary>
		private bool IsBelowMaxActionValue(int val)
		{
			return currentActionValue.Value < UserMaster.UserData.MaxActionValue;
		}

		private void SetCurrentActionValue(int val)
		{
			currentActionValue.Value = val;
		}

		private void OnOkButtonClick(Unit unit)
		{
			// The popup stays open after the request is sent; the completion callback switches it
			// to Result, so the next OK closes it.
			if (currenttype == Type.Info)
			{
				Recovery();
			}
			else if (currenttype == Type.Result)
			{
				popAnim.Close().Subscribe(delegate
				{
					if (bgp != null)
					{
						bgp.OnCompleted();
					}
				}).AddTo(this);
			}
			else if (currenttype == Type.TransitShop)
			{
				popAnim.Close().Subscribe(delegate
				{
					if (bgp != null)
					{
						bgp.OnCompleted();
						// The scene changes only when bgp is set, after bgp has been completed.
						TransitShop();
					}
				}).AddTo(this);
			}
		}

		private void OnNoButtonClick(Unit unit)
		{
			popAnim.Close().Subscribe(delegate
			{
				if (bgp != null)
				{
					bgp.OnCompleted();
				}
			}).AddTo(this);
		}
	}
}
