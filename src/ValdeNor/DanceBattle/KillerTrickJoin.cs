/*
 * Killer trick group size: Duo at zero or Trio.
 */
namespace ValdeNor.DanceBattle
{
	public enum KillerTrickJoin
	{
		Duo,
		Trio
	}
}
