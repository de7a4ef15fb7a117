// Stand-in for Applilink's native plugin bridge (the Applilink ad SDK is not available here).
public static class UnityApplilinkPlugin
{
    /// <summary>The SDK's server environment.</summary>
    public enum Env
    {
        DEVELOP,
        PRODUCTION
    }

    /// <summary>Tells the SDK that an opened ad left the store unused; nothing to tell here.</summary>
    public static void UnusedInStore()
    {
    }
}
