/*
 * What a skill affects: score, voltage, evaluation or evaluation width, with None at zero.
 */
namespace ValdeNor.DanceBattle.Skill
{
	public enum SkillType
	{
		None,
		Score,
		Voltage,
		Evaluate,
		EvaluateWidth
	}
}
