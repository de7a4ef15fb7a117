// Stand-in for UnityEngine.WaitForEndOfFrame (the Unity engine is not available here).
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
