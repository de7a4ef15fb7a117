/*
 * Item effect codes in three blocks, 0 to 2, 10 to 15 and 21 to 26, so inserting a member inside a
 * block shifts every later implicit value in that block.
 */
namespace ValdeNor.Item
{
	public enum ItemEffectType
	{
		None,
		StaminaRecovery,
		GachaTicket,
		Training = 10,
		StardustActive,
		StardustStylish,
		StardustElegant,
		StardustMulti,
		LimitOver,
		ActiveEnhance = 21,
		StylishEnhance,
		ElegantEnhance,
		SoulLinkChange,
		DanceAuto,
		SweatOff
	}
}
