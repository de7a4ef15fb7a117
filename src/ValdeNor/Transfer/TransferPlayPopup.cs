using System;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.UI;
using ValdeNor.LocalizeText;
using VELBEVEX.Network;
using UniRx;

namespace ValdeNor.Transfer
{
	/// <summary>
	/// 引き継ぎ手続きポップアップ (タイトル). The transfer code comes back from the ID page (the
	/// URL the app is opened with) or is the signed-in platform id; a code with registered data
	/// makes this device that user, and the popup then emits once and completes. Close completes
	/// without a value.
	/// </summary>
	public class TransferPlayPopup : PopupBaseCustom<Unit>
	{
		[SerializeField]
		private Text title;
		[SerializeField]
		private Text description;

		[SerializeField]
		private Button byGarvetraIDButton;
		[SerializeField]
		private Text byGarvetraIDText;
		[SerializeField]
		private Button byPlatformButton;
		[SerializeField]
		private Text byPlatformText;
		[SerializeField]
		private Button closeButton;

		private string garvetraIDUrl = string.Empty;
		private bool isOpenWebSight = false;
		private bool isBusy = false;

		private const int byGarvetraID = 1;
		private const int byPlatform = 2;
		private int transferType;
		private const string codeFormat = "code=";

		/// <summary>ID連携ページのURLを設定</summary>
		public void SetGarvetraIDUrl(string url)
		{
			garvetraIDUrl = url;
		}

		protected override void OnCustomInitialize()
		{
			title.text = LocalizeTextManager.GetText(TextType.TransferData.TransferDataTitle);
			description.text = LocalizeTextManager.GetText(TextType.TransferData.TransferDescription) + "\n" + LocalizeTextManager.GetText(TextType.TransferData.TransferMethod);
			byGarvetraIDText.text = LocalizeTextManager.GetText(TextType.TransferData.TransferByGarvetraID);
			byPlatformText.text = LocalizeTextManager.GetText(TextType.TransferData.TransferByGooglePlay);
		}

		// ボタンイベント
		protected override void OnSetClickEvent()
		{
			byGarvetraIDButton
				.OnClickAsObservable()
				.Where(_ => !isBusy)
				.Subscribe(_ => OpenGarvetraIDSight())
				.AddTo(this);

			byPlatformButton
				.OnClickAsObservable()
				.Where(_ => !isBusy)
				.Subscribe(_ => TransferByPlatformStore())
				.AddTo(this);

			closeButton
				.OnClickAsObservable()
				.Where(_ => !isBusy)
				.Subscribe(_ => ClosePopup(false))
				.AddTo(this);
		}

		/// <summary>
		/// ID連携ページを開く
		/// </summary>
		private void OpenGarvetraIDSight()
		{
			// The URL comes from the server; without one there is no page to open.
			if (string.IsNullOrEmpty(garvetraIDUrl))
			{
				ErrorPopup(LocalizeTextManager.GetText(TextType.TransferError.FailedGetPage));
				return;
			}
			transferType = byGarvetraID;
			isOpenWebSight = true;
			Application.OpenURL(garvetraIDUrl);
		}

		/// <summary>
		/// プラットフォームのアカウントで引き継ぐ
		/// </summary>
		private void TransferByPlatformStore()
		{
			isBusy = true;
			transferType = byPlatform;

			Game.Require.DontDestroy<SocialPlatformManager>.Instance.SignIn((bool success) =>
			{
				isBusy = false;
				if (success)
				{
					Transfer(Game.Require.DontDestroy<SocialPlatformManager>.Instance.LocalUser.id);
				}
				else
				{
					ErrorPopup(LocalizeTextManager.GetText(TextType.RegistTransfer.SigninAttentionOnAndroid));
				}
			});
		}

		/// <summary>
		/// 引き継ぎを行う
		/// </summary>
		/// <param name="transferCode">引継ぎコード</param>
		private void Transfer(string transferCode)
		{
			isBusy = true;
			new UserTransferConfirm(transferType, transferCode).OnRequestAsObservable()
				.Subscribe((_data) =>
				{
					isBusy = false;
					// Only a code with registered data moves that user to this device.
					if (_data.ResponseData.Registered)
					{
						ClosePopup(true);
					}
					else
					{
						ErrorPopup(LocalizeTextManager.GetText(TextType.TransferData.FinishedTransfer));
					}
				}, (ex) =>
				{
					isBusy = false;
					if (ex is NetworkException && (ex as NetworkException).ErrorLevel == ErrorLevel.Others)
					{
						ErrorPopup(ex.Message);
					}
				}).AddTo(gameObject);
		}

		private void ErrorPopup(string message)
		{
			var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			popup.Open(LocalizeTextManager.GetText(TextType.TransferData.TransferDataTitle), message, LocalizeTextManager.GetText(TextType.Common.Confirm), true)
				.Subscribe(_ =>
				{
				}).AddTo(gameObject);
		}

		/// <summary>閉じる (引き継いだ時は通知してから)</summary>
		private void ClosePopup(bool transferred)
		{
			popAnim.Close().Subscribe(__ =>
			{
				if (result != null)
				{
					if (transferred)
					{
						result.OnNext(Unit.Default);
					}
					result.OnCompleted();
				}
			}).AddTo(this);
		}

		private void OnApplicationFocus(bool focus)
		{
			// Back from the ID page: the code is read from the URL the app was opened with.
			if (focus && isOpenWebSight)
			{
				isOpenWebSight = false;

				AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

				if (jo.CallStatic<bool>("HasURL"))
				{
					var uri = jo.CallStatic<string>("GetURL");
					jo.CallStatic("ResetURL");
					var index = uri == null ? -1 : uri.IndexOf(codeFormat);
					if (index >= 0)
					{
						Transfer(uri.Substring(index + codeFormat.Length));
					}
				}
			}
		}
	}
}
