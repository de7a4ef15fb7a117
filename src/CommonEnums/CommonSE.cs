namespace CommonEnums
{
	/// <summary>
	/// メニュー共通SE. The name is the cue name passed to SoundManager.PlaySe.
	/// </summary>
	public enum CommonSE
	{
		SE_SYS_CANCEL,
		SE_SYS_DECIDE,
		SE_SYS_HANASU,
		SE_SYS_KAOHOU,
		SE_SYS_MOTSU,
		SE_SYS_TAP,
		SE_SYS_YOKO_SLIDE_KAKAKA
	}
}
