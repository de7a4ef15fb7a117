/*
 * When a skill can act: always, on evaluation, on audience change or on score addition.
 */
namespace ValdeNor.DanceBattle.Skill
{
	public enum Timing
	{
		None,
		Always,
		Evaluate,
		ChangeAudience,
		AddScore
	}
}
