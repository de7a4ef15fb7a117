// Stand-in for the CRIWARE plugin's CriAtomExLatencyEstimator (CRI ADX2 is not available here).

/// <summary>
/// Measures the output latency of the sound device. The stand-in's device has none, so once the
/// module is initialized its measure is ready at once with a latency of 0 ms.
/// </summary>
public static class CriAtomExLatencyEstimator
{
    /// <summary>State of the measure.</summary>
    public enum Status
    {
        Stop,
        Processing,
        Measured,
        Error,
    }

    /// <summary>The current measure.</summary>
    public struct EstimatorInfo
    {
        public Status status;
        /// <summary>Latency in milliseconds.</summary>
        public uint estimated_latency;
    }

    private static bool initialized;

    public static void InitializeModule()
    {
        initialized = true;
    }

    public static void FinalizeModule()
    {
        initialized = false;
    }

    /// <summary>Measured with 0 ms while the module is initialized, Stop otherwise.</summary>
    public static EstimatorInfo GetCurrentInfo()
    {
        EstimatorInfo info;
        info.status = initialized ? Status.Measured : Status.Stop;
        info.estimated_latency = 0;
        return info;
    }
}
