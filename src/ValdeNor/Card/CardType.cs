namespace ValdeNor.Card
{
	/// <summary>
	/// Starts at 1, so a zero CardType names no member.
	/// </summary>
	public enum CardType
	{
		New = 1,
		Limit,
		LimitOver
	}
}
