using UnityEngine;

namespace ValdeNor.Download
{
    /// <summary>
    /// 開発者向けの設定 (PlayerPrefsに保存)
    /// </summary>
    public static class ConfigDeveloperPrefs
    {
        /// <summary>ダウンロードするリソースのビルドターゲット (0: Android, 1: iOS)</summary>
        public const string SELECT_BUILD_TARGET = "ConfigDeveloperPrefs.SelectBuildTarget";

        /// <summary>
        /// The stored choice for the key; 0 (the first choice) when none is stored.
        /// </summary>
        public static int GetSelectValue(string key)
        {
            return PlayerPrefs.GetInt(key, 0);
        }
    }
}
