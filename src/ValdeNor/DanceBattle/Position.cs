/*
 * Three slots, with Center at zero as the default, then Left and Right.
 */
namespace ValdeNor.DanceBattle
{
	public enum Position
	{
		Center,
		Left,
		Right
	}
}
