/*
 * Card attributes numbered from 1, so a zero value matches no member.
 */
namespace ValdeNor.Card
{
	public enum CardAttribute
	{
		Active = 1,
		Stylish,
		Elegant
	}
}
