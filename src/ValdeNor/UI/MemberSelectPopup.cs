/*
 * Lets the player pick one of fifteen characters from a grid and returns the choice when the popup
 * closes. MemberSelectPopup fills the content with one MemberSelectCell per character. A touched
 * cell calls SetFocus, which records its ID and moves the focus frame onto it. OK closes with the
 * recorded ID and cancel closes with -1.
 */
namespace ValdeNor.UI
{
	using ValdeNor.Character;
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;

	/// <summary>
	/// キャラクター選択セル
	/// </summary>
	public class MemberSelectCell : MonoBehaviour
	{
		/// <summary>
		/// キャラ絵
		/// </summary>
		[SerializeField]
		Image charaIcon = null;
		/// <summary>
		/// キャラ名
		/// </summary>
		[SerializeField]
		Text nameText = null;
		/// <summary>
		/// ボタン
		/// </summary>
		[SerializeField]
		Button button = null;
		/// <summary>
		/// 親
		/// </summary>
		MemberSelectPopup popup;
		/// <summary>
		/// Stays -1 until Initialize sets it; this is the ID handed to SetFocus on touch.
		/// </summary>
		int charaId = -1;
		/// <summary>
		/// 絆Lv
		/// </summary>
		[SerializeField]
		Text soulLinkLevelText = null;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="id">自分のId</param>
		public void Initialize(MemberSelectPopup popup, int id)
		{
			this.popup = popup;
			charaId = id;
			// Takes a 0-based index and adds one for the icon and name, so index 0 shows character
			// ID 1.
			CharacterManager.Instance.LoadCharaIcon(charaId + 1, charaIcon);
			var CharacterID = (CommonEnums.CharacterID)Enum.ToObject(typeof(CommonEnums.CharacterID), charaId + 1);
			nameText.text = CommonEnums.CommonEnums.GetCharacterName(CharacterID);
		}

		public void Initialize(MemberSelectPopup popup, int myId, int targetId)
		{
			this.popup = popup;
			// This overload receives the 1-based ID directly.
			charaId = targetId;
			CharacterManager.Instance.LoadCharaIcon(charaId, charaIcon);
			var CharacterID = (CommonEnums.CharacterID)Enum.ToObject(typeof(CommonEnums.CharacterID), charaId);
			nameText.text = CommonEnums.CommonEnums.GetCharacterName(CharacterID);
			this.soulLinkLevelText.gameObject.SetActive(true);
			var myTargetLV = CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)myId,(CommonEnums.CharacterID)targetId).Level;
			var targetMyLV = CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)targetId, (CommonEnums.CharacterID)myId).Level;
			// Shows the sum of both directions, e.g. 3 from me to the target and 2 back display
			// Lv. 5.
			soulLinkLevelText.text = string.Format("Lv. {0}", myTargetLV + targetMyLV);
		}

		/// <summary>
		/// ボタンを押したとき
		/// </summary>
		private void OnTouch(Unit a)
		{
			this.popup.SetFocus(charaId, this.transform);
		}

	}

	public class MemberSelectPopup : PopupBase
	{
		/// <summary>
		/// 全キャラクター数(NULLを除く)
		/// </summary>
		private const int totalMemberNum = 15;

		#region SerializeField

		/// <summary>
		/// フォーカスRT
		/// </summary>
		[SerializeField]
		RectTransform focusRT = null;
		/// <summary>
		/// キャンセルボタン
		/// </summary>
		[SerializeField]
		Button cancelButton = null;
		/// <summary>
		/// OKボタン
		/// </summary>
		[SerializeField]
		Button okButton = null;
		/// <summary>
		/// コンテンツ
		/// </summary>
		[SerializeField]
		Transform content = null;
		/// <summary>
		/// セルプレハブ
		/// </summary>
		[SerializeField]
		GameObject memberSelectCell = null;

		#endregion

		/// <summary>
		/// キャラID
		/// </summary>
		int charaId;
		int myId;

		/// <summary>
		/// フォーカスの移動
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="trans">トランスフォーム</param>
		public void SetFocus(int id, Transform trans)
		{
			this.charaId = id;
			// Reparenting makes the frame follow the cell, and zeroing anchoredPosition places it
			// at the cell's anchors.
			this.focusRT.transform.SetParent(trans);
			focusRT.anchoredPosition = Vector2.zero;
		}

		private void ClosePopup(int type)
		{
			// The result is emitted only after the close animation finishes, and then the stream
			// completes.
			this.popAnim.Close().Subscribe(__ => {
				this.bgp.OnNext(type);
				this.bgp.OnCompleted();
			}).AddTo(this);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="id">ID</param>
		public MemberSelectPopup Initialize(int id)
		{
			this.charaId = id;
			// Here charaId is compared with the 0-based index, so the initial ID and the OK result
			// are 0-based as well.
			for (int i = 0; i < totalMemberNum; i++)
			{
				var obj = GameObject.Instantiate(memberSelectCell);
				obj.transform.SetParent(content, false);
				obj.SetActive(true);
				var cell = obj.GetComponent<MemberSelectCell>();
				cell.Initialize(this, i);
				if (charaId == i)
				{
					SetFocus(charaId, obj.transform);
				}
			}
			return this;
		}

		public MemberSelectPopup Initialize(int myId, int targetId)
		{
			this.myId = myId;
			this.charaId = targetId;
			for (int i = 0; i < totalMemberNum; i++)
			{
				// The player's own character is skipped. For example, myId 3 leaves 14 cells for
				// IDs 1, 2 and 4 to 15; IDs in this overload are 1-based.
				if (this.myId == i + 1) continue;
				var obj = GameObject.Instantiate(memberSelectCell);
				obj.transform.SetParent(content, false);
				obj.SetActive(true);
				var cell = obj.GetComponent<MemberSelectCell>();
				cell.Initialize(this, this.myId, i + 1);
				if (charaId == i + 1)
				{
					SetFocus(charaId, obj.transform);
				}
			}
			return this;
		}

		private void OnClickCancelButton(Unit a)
		{
			// -1 marks cancel and differs from every ID either overload can record.
			this.ClosePopup(-1);
		}

		private void OnClickOkButton(Unit a)
		{
			this.ClosePopup(this.charaId);
		}

	}
}
