// Stand-in for UnityEngine.WaitForSecondsRealtime (the Unity engine is not available here): unscaled virtual time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float due;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; due = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < due; } }
    }
}
