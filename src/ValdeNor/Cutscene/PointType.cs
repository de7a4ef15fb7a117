/*
 * Kinds of point reference: a plain point, an actor or the camera.
 */
namespace ValdeNor.Cutscene
{
	public enum PointType
	{
		Point,
		Actor,
		Camera
	}
}
