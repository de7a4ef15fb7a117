/*
 * Card details options: Details at zero or Training.
 */
namespace ValdeNor.Menu
{
	public enum CardDetailsOptionType
	{
		Details,
		Training
	}
}
