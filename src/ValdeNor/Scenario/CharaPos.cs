/*
 * Five positions numbered from 1, then Other at 6.
 */
namespace ValdeNor.Scenario
{
	public enum CharaPos
	{
		Pos1 = 1,
		Pos2,
		Pos3,
		Pos4,
		Pos5,
		Other
	}
}
