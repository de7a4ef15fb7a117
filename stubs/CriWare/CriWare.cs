// Stand-in for the CRIWARE plugin's CriWare class (CRI ADX2 is not available here).
using UnityEngine;

/// <summary>
/// Where the plugin installs downloaded files.
/// </summary>
public static class CriWare
{
    /// <summary>
    /// The folder downloaded cpk files are installed in: Application.persistentDataPath, read on
    /// every call so that each test or run (GAME_DATA_DIR) has its own.
    /// </summary>
    public static string installTargetPath
    {
        get { return Application.persistentDataPath; }
    }
}
