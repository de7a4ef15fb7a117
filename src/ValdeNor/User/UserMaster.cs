/*
 * Keeps the logged-in user's data and the device save data in static state. The save data is
 * loaded on first access and reused. Init must run before SetActionValue, which writes into the
 * UserData that Init creates.
 */
namespace ValdeNor.User
{
	/// <summary>
	/// ユーザー情報の保持 (ログイン中のユーザーの情報と端末の保存データ)
	/// </summary>
	public static class UserMaster
	{
		private static SaveData.UserSaveData userSaveData;

		/// <summary>チュートリアル完了報酬を受け取ったか</summary>
		private static bool isRewardGet;

		/// <summary>ログイン中のユーザーの情報 (ユーザー情報の取得前はnull)</summary>
		public static UserData UserData { get; private set; }

		/// <summary>端末の保存データ (初回に読み込む)</summary>
		public static SaveData.UserSaveData UserSaveData
		{
			get
			{
				if (userSaveData == null)
				{
					userSaveData = SaveData.UserSaveData.Load();
				}
				return userSaveData;
			}
		}

		/// <summary>ユーザー情報APIの情報からユーザーの情報を作る</summary>
		public static void Init(VELBEVEX.Network.UserInfo.ResponseBody.BasicData data)
		{
			// Each call replaces UserData with a new object; when ActionValue is absent, no action
			// value is applied to it.
			UserData = new UserData(data.UserName, data.Rank, data.NextExp, data.NextMaxExp, data.TitleId, data.FreeStarValue, data.PaidStarValue);
			if (data.ActionValue != null)
			{
				SetActionValue(data.ActionValue);
			}
		}

		/// <summary>サーバーの行動力を反映</summary>
		public static void SetActionValue(UserActionValueData actionValue)
		{
			// Throws NullReferenceException if called before Init, since UserData is still null.
			UserData.SetCurrentActionValue(actionValue.MaxActionValue, actionValue.CurrentActionValue, actionValue.PerRecoverySecond, actionValue.RecoverySecond);
		}

		/// <summary>チュートリアル完了報酬の受け取りを記録</summary>
		public static void SetRewardGetFlag(bool isGet)
		{
			isRewardGet = isGet;
		}
	}
}
