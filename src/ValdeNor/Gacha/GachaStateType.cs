/*
 * Gacha screen phases in order: Top, Production and Result.
 */
namespace ValdeNor.Gacha
{
	public enum GachaStateType
	{
		Top,
		Production,
		Result
	}
}
