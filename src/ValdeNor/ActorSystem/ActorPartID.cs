/*
 * Identifies actor body and outfit parts, with Unknown at zero as the default.
 */
namespace ValdeNor.ActorSystem
{
	public enum ActorPartID
	{
		Unknown,
		Face,
		Top,
		Hair,
		Bottom,
		Accessory0,
		Accessory1,
		Accessory2
	}
}
