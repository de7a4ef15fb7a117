/*
 * Four note lanes ordered from left to right, with Left at zero.
 */
namespace ValdeNor.DanceBattle.Note
{
	public enum NoteLaneType
	{
		Left,
		LeftCenter,
		RightCenter,
		Right
	}
}
