/*
 * Three rival tiers, from Beginner at zero up to Advanced.
 */
namespace ValdeNor.DanceBattle
{
	public enum RivalLevel
	{
		Beginner,
		Intermediate,
		Advanced
	}
}
