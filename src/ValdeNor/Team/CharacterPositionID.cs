namespace ValdeNor.Team
{
	/// <summary>
	/// チーム内の立ち位置. The values are counts of shown positions, as CutsceneTeam.SetActive
	/// takes them: Empty shows no member.
	/// </summary>
	public static class CharacterPositionID
	{
		public const int Empty = 0;
	}
}
