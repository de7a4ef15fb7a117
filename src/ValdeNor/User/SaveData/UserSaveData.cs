/*
 * Holds the player data kept on the device, the shown player ID and whether play has started, in
 * private fields marked SerializeField so that Unity's serializer includes them.
 */
using UnityEngine;

namespace ValdeNor.User.SaveData
{
	/// <summary>
	/// 端末に保存するユーザーの情報 (プレイヤーID、ゲームを始めたか)
	/// </summary>
	public class UserSaveData : VELBEVEX.JsonSaveData<UserSaveData>
	{
		[SerializeField]
		private string playerId = string.Empty;
		[SerializeField]
		private bool start;

		/// <summary>プレイヤーID (表示用、ユーザー作成前は空)</summary>
		public string PlayerId
		{
			get { return playerId; }
			set { playerId = value; }
		}

		/// <summary>ゲームを始めたか (ユーザー作成直後の状態を過ぎていればtrue)</summary>
		public bool Start
		{
			get { return start; }
			set { start = value; }
		}
	}
}
