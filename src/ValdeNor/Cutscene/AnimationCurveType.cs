/*
 * Chooses no curve, a single curve, or separate curves for each axis.
 */
namespace ValdeNor.Cutscene
{
	public enum AnimationCurveType
	{
		None,
		Single,
		Multi
	}
}
