/*
 * Gacha bonus kinds starting at 1, where None is explicitly 1, so a default zero value is not
 * None.
 */
namespace ValdeNor.Gacha
{
	public enum BonusType
	{
		None = 1,
		ConfirmFourOrMore,
		ConfirmFiveOrMore,
		ItemSet,
		PulsOne
	}
}
