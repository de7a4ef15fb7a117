namespace ValdeNor.Card
{
	/// <summary>
	/// Starts at 1, so a zero CardType names no member.
	/// </summary>
	public enum CardType
	{
		New = 1,
		Limit,
		LimitOver,
		/// <summary>カードでないもの(アイテム)の受け取り</summary>
		Item,
		/// <summary>重複: 限界突破したカード (ガチャでの名前)</summary>
		Dup = Limit,
		/// <summary>重複: 限界突破できずに変換されたカード (ガチャでの名前)</summary>
		DupBefore = LimitOver,
		/// <summary>重複: 限界突破したカード (プレゼントでの名前)</summary>
		Recovery = Limit,
		/// <summary>重複: 限界突破できずに変換されたカード (プレゼントでの名前)</summary>
		LimitBoost = LimitOver
	}
}
