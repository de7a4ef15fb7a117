/*
 * Four difficulty levels, from Easy at zero up to VeryHard.
 */
namespace ValdeNor.DanceBattle
{
	public enum MusicDifficulty
	{
		Easy,
		Normal,
		Hard,
		VeryHard
	}
}
