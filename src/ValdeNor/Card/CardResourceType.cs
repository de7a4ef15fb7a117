/*
 * Chooses between the Default and Large card resource variants.
 */
namespace ValdeNor.Card
{
	public enum CardResourceType
	{
		Default,
		Large
	}
}
