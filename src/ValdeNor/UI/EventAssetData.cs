namespace ValdeNor.UI
{
	using UnityEngine;

	/// <summary>
	/// アセットデータ
	/// </summary>
	[CreateAssetMenu(menuName = "ValdeNor Script/ScriptableObject/EventAssetData", fileName = "EventAssetData_")]
	public class EventAssetData : ScriptableObject
	{
		#region SerializeField

		/// <summary>
		/// BGM名
		/// </summary>
		[SerializeField]
		string bgmTitle = string.Empty;
		/// <summary>
		/// 背景
		/// </summary>
		[SerializeField]
		Sprite background = null;
		/// <summary>
		/// 終了背景
		/// </summary>
		[SerializeField]
		Sprite endBackground = null;
		/// <summary>
		/// 開催中画像
		/// </summary>
		[SerializeField]
		Sprite homeEventSprite = null;
		/// <summary>
		/// ルール画像
		/// </summary>
		[SerializeField]
		Sprite[] ruleSprites = null;

		#endregion

		/// <summary>
		/// BGMタイトル
		/// </summary>
		public string BGMTitle { get => bgmTitle; set => bgmTitle = value; }
		/// <summary>
		/// 背景
		/// </summary>
		public Sprite Background { get => background; set => background = value; }
		/// <summary>
		/// 終了背景
		/// </summary>
		public Sprite EndBackground { get => endBackground; set => endBackground = value; }
		/// <summary>
		/// ホーム開催中画像
		/// </summary>
		public Sprite HomeEventSprite { get => homeEventSprite; set => homeEventSprite = value; }
		/// <summary>
		/// ルール用
		/// </summary>
		public Sprite[] RuleSprites { get => ruleSprites; set => ruleSprites = value; }
	}
}
