/*
 * Card list modes: CardList at zero or CardSelect.
 */
namespace ValdeNor.Menu
{
	public enum CardListType
	{
		CardList,
		CardSelect
	}
}
