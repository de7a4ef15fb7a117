/*
 * Empty timeline track; all of its behavior comes from the base TimelineTrack.
 */
namespace ValdeNor.Cutscene
{
    public sealed class SlowTrack : CynoTra.TimelineTrack
    {
    }
}
