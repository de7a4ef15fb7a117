/*
 * Note judgments numbered from 1, best first, so a zero value matches no member.
 */
namespace ValdeNor.DanceBattle.Note
{
	public enum EvaluateType
	{
		Perfect = 1,
		Great,
		OK,
		Miss
	}
}
