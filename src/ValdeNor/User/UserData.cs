/*
 * Holds the signed-in user's profile, star balances and action value, which are set through its
 * setters as server answers arrive. The action value is kept as the server's snapshot plus the
 * real time it arrived. CurrentActionValue and RecoverySecond work out the live value on every
 * read from the time elapsed since then. Until SetCurrentActionValue runs, the maximum and base
 * are zero, so the current value reads as zero.
 */
using UnityEngine;

namespace ValdeNor.User
{
	/// <summary>
	/// ログイン中のユーザーの情報 (名前、ランク、称号、スター、行動力)
	/// </summary>
	public class UserData
	{
		/// <summary>行動力を受け取った時刻 (起動からの秒)</summary>
		private float actionValueSetTime;
		/// <summary>受け取った時の行動力</summary>
		private int baseActionValue;
		/// <summary>受け取った時の全回復までの秒数</summary>
		private int baseRecoverySecond;
		/// <summary>行動力が1回復する秒数</summary>
		private int perRecoverySecond;

		/// <summary>ユーザー名</summary>
		public string UserName { get; private set; }

		/// <summary>コーチランク</summary>
		public int Rank { get; private set; }

		/// <summary>現在のランクで得た経験値</summary>
		public int NextExp { get; private set; }

		/// <summary>次のランクに必要な経験値 (最大ランクでは0)</summary>
		public int NextMaxExp { get; private set; }

		/// <summary>称号ID</summary>
		public int TitleID { get; private set; }

		/// <summary>無償スター</summary>
		public int FreeStarValue { get; private set; }

		/// <summary>有償スター</summary>
		public int PaidStarValue { get; private set; }

		/// <summary>スターの合計</summary>
		public int StarSum { get { return FreeStarValue + PaidStarValue; } }

		/// <summary>最大行動力</summary>
		public int MaxActionValue { get; private set; }

		/// <summary>
		/// 現在の行動力. Below the max it recovers one point every PerRecoverySecond as time
		/// passes, up to the max; a value above the max (from an item) stays as it was given.
		/// </summary>
		public int CurrentActionValue
		{
			get
			{
				// A value at or above the maximum is returned unchanged, and a non-positive
				// interval is caught here so the division below never divides by zero.
				if (baseActionValue >= MaxActionValue || perRecoverySecond <= 0)
				{
					return baseActionValue;
				}
				// Counts the points still missing from the remaining seconds, rounded up: with max
				// 100, 300 seconds per point and 1400 seconds left, 1400/300 is about 4.67, so 5
				// are missing and 95 is returned; the base is a floor the result never drops
				// below.
				int recovering = Mathf.CeilToInt(RecoverySecond / perRecoverySecond);
				return Mathf.Min(MaxActionValue, Mathf.Max(baseActionValue, MaxActionValue - recovering));
			}
		}

		/// <summary>全回復までの残り秒数 (回復しきっていれば0)</summary>
		public float RecoverySecond
		{
			// Real time since startup is used so the countdown keeps running while the game's time
			// scale changes.
			get { return Mathf.Max(0f, baseRecoverySecond - (Time.realtimeSinceStartup - actionValueSetTime)); }
		}

		/// <summary>行動力が最大を超えているか</summary>
		public bool LimitOver { get { return CurrentActionValue > MaxActionValue; } }

		public UserData(string userName, int rank, int nextExp, int nextMaxExp, int titleID, int freeStarValue, int paidStarValue)
		{
			UserName = userName;
			UpdateByRankUp(rank, nextExp, nextMaxExp);
			TitleID = titleID;
			SetStarValue(freeStarValue, paidStarValue);
		}

		/// <summary>名前の変更</summary>
		public void SetUserData(string userName)
		{
			UserName = userName;
		}

		/// <summary>ランクと経験値の更新 (ダンス結果)</summary>
		public void UpdateByRankUp(int rank, int nextExp, int nextMaxExp)
		{
			Rank = rank;
			NextExp = nextExp;
			NextMaxExp = nextMaxExp;
		}

		/// <summary>称号の変更</summary>
		public void SetPlayerTitle(int titleID)
		{
			TitleID = titleID;
		}

		/// <summary>スターの更新</summary>
		public void SetStarValue(int freeStarValue, int paidStarValue)
		{
			FreeStarValue = freeStarValue;
			PaidStarValue = paidStarValue;
		}

		/// <summary>無償スターの更新</summary>
		public void SetFreeStar(int freeStarValue)
		{
			FreeStarValue = freeStarValue;
		}

		/// <summary>サーバーの行動力を受け取り、ここから回復を数える</summary>
		public void SetCurrentActionValue(int maxActionValue, int currentActionValue, int perRecoverySecond, int recoverySecond)
		{
			MaxActionValue = maxActionValue;
			baseActionValue = currentActionValue;
			this.perRecoverySecond = perRecoverySecond;
			baseRecoverySecond = recoverySecond;
			// Later reads measure elapsed time from this moment.
			actionValueSetTime = Time.realtimeSinceStartup;
		}
	}
}
