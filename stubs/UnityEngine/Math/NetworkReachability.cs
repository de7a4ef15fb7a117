// Stand-in for UnityEngine.NetworkReachability (the Unity engine is not available here).
namespace UnityEngine
{
    /// <summary>Whether and how the device can reach the network.</summary>
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }
}
