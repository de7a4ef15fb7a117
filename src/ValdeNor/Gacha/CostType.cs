/*
 * Gacha payment kinds, with Star at 1 and Ticket at 2.
 */
namespace ValdeNor.Gacha
{
	public enum CostType
	{
		Star = 1,
		Ticket
	}
}
