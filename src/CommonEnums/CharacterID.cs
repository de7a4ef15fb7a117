namespace CommonEnums
{
	/// <summary>
	/// キャラクターID. Starts at 1 like the server's CharacterId; each official team takes three
	/// IDs in a row (MerryPanic 1 to 3, Etoile 4 to 6).
	/// </summary>
	public enum CharacterID
	{
		Sora = 1,
		Reiji,
		Mahiru,
		Noeru,
		Akira,
		Kei
	}
}
