/*
 * Carries the action-value figures from server responses as read-only properties.
 */
using System;
using UnityEngine;

namespace ValdeNor.User
{
	/// <summary>
	/// サーバーから受け取る行動力の情報 (行動力API、ホーム、ダンス結果などのレスポンスに含まれる)
	/// </summary>
	[Serializable]
	public class UserActionValueData
	{
		/// <summary>
		/// The snake_case field names are kept so that name-matching serialization can fill them
		/// from the response keys; nothing in the class writes them.
		/// </summary>
		[SerializeField] private int max_action_value;
		[SerializeField] private int current_action_value;
		[SerializeField] private int per_recovery_second;
		[SerializeField] private int recovery_second;

		/// <summary>最大行動力</summary>
		public int MaxActionValue { get { return max_action_value; } }

		/// <summary>現在の行動力 (最大を超えることがある)</summary>
		public int CurrentActionValue { get { return current_action_value; } }

		/// <summary>行動力が1回復するのにかかる秒数</summary>
		public int PerRecoverySecond { get { return per_recovery_second; } }

		/// <summary>全回復までの残り秒数</summary>
		public int RecoverySecond { get { return recovery_second; } }
	}
}
