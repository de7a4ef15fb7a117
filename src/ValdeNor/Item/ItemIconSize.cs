/*
 * Icon size choices whose numeric values are 32, 90 and 110, readable by casting to int.
 */
namespace ValdeNor.Item
{
	public enum ItemIconSize
	{
		Small = 32,
		Medium = 90,
		Large = 110
	}
}
