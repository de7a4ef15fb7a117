// Stand-in for UnityEngine.WaitForSeconds (the Unity engine is not available here): scaled virtual time.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
