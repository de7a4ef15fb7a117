/*
 * The two sides of a battle, with Player at zero and Rival at one.
 */
namespace ValdeNor.DanceBattle
{
	public enum TeamID
	{
		Player,
		Rival
	}
}
