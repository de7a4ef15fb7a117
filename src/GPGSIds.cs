/// <summary>
/// Holds achievement identifier strings as compile-time constants; the unsuffixed name maps to
/// ACHIEVEMENT_ID_1.
/// </summary>
public static class GPGSIds {
	public const string  achievement_4= "ACHIEVEMENT_ID_4";
	public const string  achievement_5= "ACHIEVEMENT_ID_5";
	public const string  achievement_2= "ACHIEVEMENT_ID_2";
	public const string  achievement_3= "ACHIEVEMENT_ID_3";
	public const string  achievement= "ACHIEVEMENT_ID_1";
}
