/*
 * Option settings saved as JSON through JsonSaveData. They cover sound volumes split between menus
 * and dance play, switches for push notifications and screen rotation, a graphics quality level
 * and a tap timing offset. The field initializers give the defaults: every volume 1, notifications
 * on, rotation off, quality 0 and tap timing 0.
 */
using UnityEngine;
using VELBEVEX;

namespace ValdeNor.SaveData
{
    /// <summary>
    /// オプション設定のセーブデータ
    /// </summary>
    public class ConfigSaveData : JsonSaveData<ConfigSaveData>
    {
        /// <summary>メニューのBGM音量</summary>
        [SerializeField]
        private float systemBGMVolume = 1f;
        /// <summary>メニューのSE音量</summary>
        [SerializeField]
        private float systemSEVolume = 1f;
        /// <summary>メニューのボイス音量</summary>
        [SerializeField]
        private float systemVoiceVolume = 1f;
        /// <summary>ダンス中のBGM音量</summary>
        [SerializeField]
        private float danceBGMVolume = 1f;
        /// <summary>ダンス中のSE音量</summary>
        [SerializeField]
        private float danceSEVolume = 1f;
        /// <summary>ダンス中のボイス音量</summary>
        [SerializeField]
        private float danceVoiceVolume = 1f;
        /// <summary>プッシュ通知</summary>
        [SerializeField]
        private bool isPushNotification = true;
        /// <summary>画面回転</summary>
        [SerializeField]
        private bool isScreenRotation = false;
        /// <summary>画質(QualitySettingsのレベル)</summary>
        [SerializeField]
        private int qualityLevel = 0;
        /// <summary>タップタイミング(フレーム数)</summary>
        [SerializeField]
        private float tapTimingValue = 0f;

        /// <summary>
        /// Each property reads and writes its serialized field directly with no clamping, so a
        /// volume outside 0 to 1 is stored as given.
        /// </summary>
        public float SystemBGMVolume { get { return systemBGMVolume; } set { systemBGMVolume = value; } }
        public float SystemSEVolume { get { return systemSEVolume; } set { systemSEVolume = value; } }
        public float SystemVoiceVolume { get { return systemVoiceVolume; } set { systemVoiceVolume = value; } }
        public float DanceBGMVolume { get { return danceBGMVolume; } set { danceBGMVolume = value; } }
        public float DanceSEVolume { get { return danceSEVolume; } set { danceSEVolume = value; } }
        public float DanceVoiceVolume { get { return danceVoiceVolume; } set { danceVoiceVolume = value; } }
        public bool IsPushNotification { get { return isPushNotification; } set { isPushNotification = value; } }
        public bool IsScreenRotation { get { return isScreenRotation; } set { isScreenRotation = value; } }
        /// <summary>
        /// The level is stored as a plain int and is not checked against the number of
        /// QualitySettings levels.
        /// </summary>
        public int QualityLevel { get { return qualityLevel; } set { qualityLevel = value; } }
        /// <summary>
        /// A frame count held as a float, so fractional frames can be stored.
        /// </summary>
        public float TapTimingValue { get { return tapTimingValue; } set { tapTimingValue = value; } }
    }
}
