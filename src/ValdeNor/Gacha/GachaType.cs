namespace ValdeNor.Gacha
{
	/// <summary>
	/// Starts at 1, Permanent 1 through Point 5; zero names no type.
	/// </summary>
	public enum GachaType
	{
		Permanent = 1,
		Limit,
		Birthday,
		PaidOnly,
		Point
	}
}
