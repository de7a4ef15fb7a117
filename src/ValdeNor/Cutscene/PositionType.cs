/*
 * Position sources: the point kinds plus ActorCenter and a direct Position.
 */
namespace ValdeNor.Cutscene
{
	public enum PositionType
	{
		Point,
		Actor,
		Camera,
		ActorCenter,
		Position
	}
}
