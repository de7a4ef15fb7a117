namespace ValdeNor.UI.Common
{
	/// <summary>
	/// プレゼント受け取り結果（サーバーのReceiveMessageType）
	/// </summary>
	public enum ItemReceiveType
	{
		/// <summary>受け取り成功</summary>
		OK,
		/// <summary>所持上限を超えている</summary>
		Error,
		/// <summary>受け取り失敗</summary>
		Fail
	}
}
