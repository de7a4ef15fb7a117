// Stand-in for the CRIWARE plugin's CriAtomEx (CRI ADX2 is not available here).

/// <summary>
/// Types shared by the players and playbacks.
/// </summary>
public static class CriAtomEx
{
    /// <summary>What a playback's Resume releases.</summary>
    public enum ResumeMode
    {
        /// <summary>Both a pause and a prepared hold.</summary>
        AllPlayback = 0,
        /// <summary>Only a pause (Pause(true)).</summary>
        PausedPlayback = 1,
        /// <summary>Only the hold of a playback made by Prepare.</summary>
        PreparedPlayback = 2,
    }

    /// <summary>Facts about a cue.</summary>
    public struct CueInfo
    {
        /// <summary>Length in milliseconds; 0 for a cue that loops.</summary>
        public long length;
    }
}
