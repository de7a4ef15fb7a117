/*
 * Dressing room modes: ChangeCostume at zero or DressingRoom.
 */
namespace ValdeNor.Menu
{
	public enum DressingRoomType
	{
		ChangeCostume,
		DressingRoom
	}
}
