// Stand-in for UnityEngine.Playables.PlayableDirector (the Unity engine is not available here): the component that plays a
// Timeline asset. The game names the namespace but calls none of its members, so none are kept.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
    }
}
