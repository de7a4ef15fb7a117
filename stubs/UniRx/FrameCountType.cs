// Stand-in for UniRx's FrameCountType (UniRx is not on NuGet): which of the engine's per-frame
// moments a frame-based stream is checked on.
namespace UniRx
{
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame,
    }
}
