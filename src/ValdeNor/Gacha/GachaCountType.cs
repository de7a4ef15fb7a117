/*
 * Draw count choice, with Once at 1 and Tens at 2.
 */
namespace ValdeNor.Gacha
{
	public enum GachaCountType
	{
		Once = 1,
		Tens
	}
}
