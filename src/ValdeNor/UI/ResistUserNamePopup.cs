using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Database;
using ValdeNor.LocalizeText;
using ValdeNor.User;

namespace ValdeNor.UI
{
	/// <summary>
	/// ユーザー名の入力ポップアップ (初回、チュートリアル、名前変更). Decide emits the checked name and
	/// completes; an empty name, a leading blank, a name over the limit or a tag is refused with
	/// its message and the popup stays open. Only the rename can be closed, which completes
	/// without a name.
	/// </summary>
	public class ResistUserNamePopup : PopupBaseCustom<string>
	{
		[SerializeField]
		private Text attentionText;
		[SerializeField]
		private InputField nameInput;
		[SerializeField]
		private Button decideButton;
		[SerializeField]
		private Text decideButtonText;
		[SerializeField]
		private Button closeButton;

		/// <summary>名前の文字数の上限</summary>
		private const int characterLimit = 10;

		/// <summary>名前変更か</summary>
		private bool isRename;

		/// <summary>
		/// 表示の設定. A rename starts from the current name and can be closed.
		/// </summary>
		public ResistUserNamePopup Initialize(bool isRename = false)
		{
			this.isRename = isRename;
			attentionText.text = LocalizeTextManager.GetText(TextType.UserName.SettingAttention);
			decideButtonText.text = LocalizeTextManager.GetText(TextType.Common.OK);
			nameInput.text = (isRename && UserMaster.UserData != null) ? UserMaster.UserData.UserName : string.Empty;
			closeButton.gameObject.SetActive(isRename);
			return this;
		}

		// ボタンイベント
		protected override void OnSetClickEvent()
		{
			decideButton
				.OnClickAsObservable()
				.Subscribe(__ =>
				{
					string userName = nameInput.text;
					TextType.UserName? error = CheckName(userName);
					if (error.HasValue)
					{
						// The refused name stays in the field so the player can correct it.
						var dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
						dialog.Open(LocalizeTextManager.GetText(TextType.UserName.AttentionTitle), LocalizeTextManager.GetText(error.Value), LocalizeTextManager.GetText(TextType.Common.OK), true)
							.Subscribe()
							.AddTo(this);
						return;
					}

					popAnim
						.Close()
						.Subscribe(_ =>
						{
							if (result != null)
							{
								result.OnNext(userName);
								result.OnCompleted();
							}
						})
						.AddTo(this);
				})
				.AddTo(this);

			closeButton
				.OnClickAsObservable()
				.Where(_ => isRename)
				.Subscribe(__ =>
				{
					popAnim
						.Close()
						.Subscribe(_ =>
						{
							if (result != null)
							{
								result.OnCompleted();
							}
						})
						.AddTo(this);
				})
				.AddTo(this);
		}

		/// <summary>名前の確認 (問題があればその文言、なければnull)</summary>
		private static TextType.UserName? CheckName(string userName)
		{
			if (string.IsNullOrEmpty(userName) || userName.Trim().Length == 0)
			{
				return TextType.UserName.NoName;
			}
			if (char.IsWhiteSpace(userName[0]))
			{
				return TextType.UserName.FirstInput;
			}
			if (userName.Length > characterLimit)
			{
				return TextType.UserName.CharaterLimit;
			}
			if (InputStringUtility.CheckTag(userName))
			{
				return TextType.UserName.NGName;
			}
			return null;
		}
	}
}
