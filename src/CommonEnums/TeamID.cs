namespace CommonEnums
{
	/// <summary>
	/// 公式チームID. Starts at 1, in the order of LocalizeText.TextType.TeamName.
	/// </summary>
	public enum TeamID
	{
		MerryPanic = 1,
		Etoile
	}
}
