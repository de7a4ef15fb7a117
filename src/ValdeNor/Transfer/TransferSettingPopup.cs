using System;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.UI;
using ValdeNor.LocalizeText;
using VELBEVEX.Network;
using UniRx;

#if UNITY_ANDROID
using Unity.Notifications.Android;
#endif

namespace ValdeNor.Transfer
{
	public class TransferSettingPopup : PopupBase
	{
		[SerializeField]
		private Text title;
		[SerializeField]
		private Text description;
		[SerializeField]
		private Text caution;

		[SerializeField]
		private Button byGarvetraIDButton;
		[SerializeField]
		private Button byPlatformButton;
		[SerializeField]
		private Button closeButton;

		[SerializeField]
		private Text byGarvetraIDText;
		[SerializeField]
		private Text byPlatformText;

		private bool isOpenWebSight = false;

		[SerializeField]
		private PopupBase webViewPref;

		private string garvetraIDUrl = string.Empty;

		private bool linkedGarvetraID = false;
		private bool linkedPlatformStore = false;

		private const int byGarvetraID = 1;
		private const int byPlatform = 2;
		private int transferType;
		private const string codeFormat = "code=";

		private StringReactiveProperty getUriRP = new StringReactiveProperty(string.Empty);
		private bool isBusy = false;

		/// <summary>
		/// パネルをセットアップする
		/// </summary>
		/// <param name="callback">閉じた時に呼ばれるコールバック</param>
		public override void Init(Action callback)
		{
			byGarvetraIDButton.OnClickAsObservable().Where(_ => !isBusy).Subscribe(_ => OpenGarvetraIDSight()).AddTo(this);
			byPlatformButton.OnClickAsObservable().Where(_ => !isBusy).Subscribe(_ => RegisterByPlatformStore()).AddTo(this);
			closeButton.OnClickAsObservable().Where(_ => !isBusy).SelectMany(_ => Close()).Subscribe(_ => { if (bgp != null) { bgp.OnCompleted(); } }).AddTo(this);
			// 戻ってきたコードは上書きの確認をしてから登録する
			getUriRP.Where(code => !string.IsNullOrEmpty(code)).Subscribe(code => CheckOverwrite(code, ok => { if (ok) { TransferSetting(code); } })).AddTo(this);
			UpdateTransferInfo(() =>
			{
				base.Init(callback);
			});
		}

		/// <summary>
		/// ID連携ページを開く
		/// </summary>
		private void OpenGarvetraIDSight()
		{
			transferType = byGarvetraID;

			OpenGarvetraIDSightForAndroid();
		}

		private void OpenGarvetraIDSightForAndroid()
		{
			isOpenWebSight = true;
			Application.OpenURL(garvetraIDUrl);
		}

		/// <summary>
		/// 引継ぎ設定を登録する
		/// </summary>
		/// <param name="transferCode">引継ぎコード</param>
		private void TransferSetting(string transferCode)
		{
			var req = new UserTransferRegister(transferType, transferCode);
			req.OnRequestAsObservable()
				.Subscribe((_data) =>
				{
					var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
					popup.Open(LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.FinishedSettingTitle), LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.FinishedSetting), LocalizeTextManager.GetText(LocalizeText.TextType.Common.Confirm), true)
						.Subscribe(_ =>
						{
							linkedGarvetraID = (transferType == byGarvetraID);
							linkedPlatformStore = (transferType == byPlatform);
							SetUI();
						}).AddTo(gameObject);
				}, (ex) =>
				{
					if(ex is NetworkException)
					{
						var netEx = ex as NetworkException;
						if(netEx.ErrorLevel == ErrorLevel.Others)
						{
							var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
							popup.Open(LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.TransferTitle), netEx.Message, LocalizeTextManager.GetText(LocalizeText.TextType.Common.Confirm), true)
								.Subscribe(_ =>
								{
								}).AddTo(gameObject);
						}
					}

					isBusy = false;
				}).AddTo(gameObject);
		}

		private void RegisterByPlatformStore()
		{
			transferType = byPlatform;

			Game.Require.DontDestroy<SocialPlatformManager>.Instance.SignIn((bool success) =>
			{
				if(success)
				{
					getUriRP.Value = Game.Require.DontDestroy<SocialPlatformManager>.Instance.LocalUser.id;
				}
				else
				{
					var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
					popup.Open(LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.TransferTitle), LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.SigninAttentionOnAndroid), LocalizeTextManager.GetText(LocalizeText.TextType.Common.Confirm), true)
						.Subscribe(_ =>
						{
						}).AddTo(gameObject);
				}

				isBusy = false;
			});
		}

		private void Deregister()
		{
		}

		/// <summary>
		/// 引継ぎ情報を更新する
		/// </summary>
		/// <param name="callback">完了時に呼ばれるコールバック</param>
		private void UpdateTransferInfo(Action callback)
		{
			UserTransferInfo req = new UserTransferInfo();
			req.OnRequestAsObservable()
				.Subscribe((_data) =>
				{
					garvetraIDUrl = _data.ResponseData.GarvetraIdUrl;
					linkedGarvetraID = _data.ResponseData.RegisteredCompany;
					linkedPlatformStore = _data.ResponseData.RegisteredPlatform;

					SetUI();
				}, (ex) =>
				{
					if(callback != null)
					{
						callback();
					}
				}, () =>
				{
					if(callback != null)
					{
						callback();
					}
				})
				.AddTo(gameObject);
		}

		/// <summary>
		/// 確認を行う
		/// </summary>
		/// <param name="transferCode">引継ぎコード</param>
		private void CheckOverwrite(string transferCode, Action<bool> onCompleted)
		{
			UserTransferConfirm req = new UserTransferConfirm(transferType, transferCode);
			req.OnRequestAsObservable()
				.Subscribe((_data) =>
				{
					if(_data.ResponseData.Registered)
					{
						var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
						string message = LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.ConfirmOverwrite);
						string title = string.Empty;

						if(transferType == byGarvetraID)
						{
							title = LocalizeTextManager.GetText(LocalizeText.TextType.TransferData.TransferByGarvetraID);
						}
						else
						{
							title = LocalizeTextManager.GetText(LocalizeText.TextType.TransferData.TransferByGooglePlay);
						}
						popup.OpenYesNo(title, message, "はい", "いいえ").Subscribe((_select) =>
						{
							onCompleted(_select == 1);
						});
					}
					else
					{
						onCompleted(true);
					}
				}, (ex) =>
				{
					if(ex is NetworkException)
					{
						var netEx = ex as NetworkException;
						if(netEx.ErrorLevel == ErrorLevel.Others)
						{
							var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
							popup.Open(LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.TransferTitle), netEx.Message, LocalizeTextManager.GetText(LocalizeText.TextType.Common.Confirm), true)
								.Subscribe(_ =>
								{
								}).AddTo(gameObject);
						}
					}

					onCompleted(false);
				})
				.AddTo(gameObject);
		}

		/// <summary>
		/// ボタン文字列などを設定する
		/// </summary>
		private void SetUI()
		{
			if(linkedGarvetraID)
			{
				byGarvetraIDText.text = LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.LinkedInGarvetraID);
				byGarvetraIDButton.interactable = false;
			}
			else
			{
				byGarvetraIDText.text = LocalizeTextManager.GetText(LocalizeText.TextType.TransferData.TransferByGarvetraID);
				byGarvetraIDButton.interactable = true;
			}

			if(linkedPlatformStore)
			{
				byPlatformText.text = LocalizeTextManager.GetText(LocalizeText.TextType.RegistTransfer.LinkedInGooglePlay);
				byPlatformButton.interactable = false;
			}
			else
			{
				byPlatformText.text = LocalizeTextManager.GetText(LocalizeText.TextType.TransferData.TransferByGooglePlay);
				byPlatformButton.interactable = true;
			}
		}

		private void ErrorPopup()
		{
			var popup = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			popup.Open(LocalizeTextManager.GetText(LocalizeText.TextType.TransferError.FailedGetPageTitle), LocalizeTextManager.GetText(LocalizeText.TextType.TransferError.FailedGetPage), LocalizeTextManager.GetText(LocalizeText.TextType.Common.Close), true)
				.Subscribe(_ =>
				{

				});
		}

		private void OnApplicationFocus(bool focus)
		{
			isBusy = false;

			if(focus && isOpenWebSight)
			{
				AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jclass.GetStatic<AndroidJavaObject>("currentActivity");

				if(jo.CallStatic<bool>("HasURL"))
				{
					var uri = jo.CallStatic<string>("GetURL");
					if(uri != null)
					{
						var index = uri.IndexOf(codeFormat);
						if(index >= 0)
						{
							getUriRP.Value = uri.Substring(index + codeFormat.Length);
						}
					}

					jo.CallStatic("ResetURL");
				}

				isOpenWebSight = false;
			}
		}
	}
}
