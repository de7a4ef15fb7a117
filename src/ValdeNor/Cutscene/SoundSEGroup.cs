/*
 * Adds no members to TimelineGroup and behaves exactly like its base.
 */
namespace ValdeNor.Cutscene
{
	using CynoTra;

	public sealed class SoundSEGroup : TimelineGroup
	{
	}
}
