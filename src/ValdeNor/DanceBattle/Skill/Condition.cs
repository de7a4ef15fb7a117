/*
 * Skill trigger conditions: always, probability, timer, combo or evaluation, with None at zero.
 */
namespace ValdeNor.DanceBattle.Skill
{
	public enum Condition
	{
		None,
		Always,
		Probability,
		Timer,
		Combo,
		Evaluate
	}
}
