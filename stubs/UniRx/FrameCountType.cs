// Stand-in for UniRx's FrameCountType (UniRx is not on NuGet): which per-frame moment a frame-based stream is checked on.
namespace UniRx
{
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame,
    }
}
