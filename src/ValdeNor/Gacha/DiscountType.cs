/*
 * Discount kinds where None is 1, so a zero value matches no member.
 */
namespace ValdeNor.Gacha
{
	public enum DiscountType
	{
		None = 1,
		Daily,
		Discount
	}
}
