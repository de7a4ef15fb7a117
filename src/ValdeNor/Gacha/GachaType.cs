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
		Point,
		/// <summary>超ガチャ: shares the Limit prefab but has no duration</summary>
		SuperFesCharacter,
		/// <summary>常設 (the first tab, named GachaTypeDefault)</summary>
		Default = Permanent
	}
}
