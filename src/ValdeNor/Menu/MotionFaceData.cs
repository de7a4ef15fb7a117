using UnityEngine;

namespace ValdeNor.Menu
{
    /// <summary>
    /// モーション、表情再生情報
    /// </summary>
    [System.Serializable]
    public class MotionFaceData : ScriptableObject
    {
        /// <summary>表情ID</summary>
        public int FaceId;

        /// <summary>ボイスラベル名</summary>
        public string VoiceLabel = string.Empty;

        /// <summary>モーションID</summary>
        public string MotionId = string.Empty;
    }
}
