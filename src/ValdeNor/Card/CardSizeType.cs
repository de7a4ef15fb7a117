/*
 * Card display sizes, S up through LL, plus a Cutin size.
 */
namespace ValdeNor.Card
{
	public enum CardSizeType
	{
		S,
		M,
		L,
		L1,
		L2,
		LL,
		Cutin
	}
}
