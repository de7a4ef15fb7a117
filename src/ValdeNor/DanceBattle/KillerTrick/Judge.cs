/*
 * Three-way outcome: Win, Draw or Lose, with Win at zero.
 */
namespace ValdeNor.DanceBattle.KillerTrick
{
	public enum Judge
	{
		Win,
		Draw,
		Lose
	}
}
