/*
 * Public play methods meant to be called from animation events or signal receivers. Label calls
 * are limited to one sound per frame through CheckCanPlay, which subclasses may override. Enum
 * calls log an error and skip a value equal to the previous one of the same kind. GetValue turns a
 * string into a float and falls back to 1.
 */
using CRI.Adx2;
using UnityEngine;

namespace ValdeNor.Common.Sound
{
    /// <summary>
    /// アニメの音再生から呼び出すためのメンバ関数
    /// UnityイベントやSignalReceiverなどから呼び出しを行うクラス
    /// </summary>
    public class AnimationSoundHelper : MonoBehaviour
    {
        /// <summary>
        /// The first enum call with this initial value is skipped.
        /// </summary>
        private SoundSE prevSEType = SoundSE.SE_001;
        private SoundVOICE prevVoiceType = SoundVOICE.VO_HANTEI_C001_001;

        #region Label
        /// <summary>
        /// Label名指定で音を鳴らす
        /// </summary>
        public void PlaySEForLabel(string label)
        {            
            // A second label call in the same frame is dropped, whether SE or voice, because both
            // share currentTime.
            if (!CheckCanPlay())
            {
                return;
            }

            SoundUtility.PlaySE(label);
        }

        /// <summary>
        /// Label名指定でVoice音を鳴らす
        /// </summary>
        public void PlayVoiceForLabel(string label)
        {            
            if (!CheckCanPlay())
            {
                return;
            }

            SoundUtility.PlayVoice(label);
        }
        #endregion
        #region Enum
        /// <summary>
        /// Enum指定で音を鳴らす
        /// </summary>
        public void PlaySE(SoundSE label)
        {
            // Plays only when the value differs from the previous one, so the same sound is not
            // repeated back to back.
            if (prevSEType != label)
            {
                prevSEType = label;
                Debug.LogError("SoundEnumを使用した旧型式の呼び方です。");
                SoundManager.PlaySe(label.ToString());
            }
        }

        /// <summary>
        /// Enum指定でVoice音を鳴らす
        /// </summary>
        public void PlayVoice(SoundVOICE label)
        {
            if (prevVoiceType != label)
            {
                prevVoiceType = label;
                Debug.LogError("SoundEnumを使用した旧型式の呼び方です。");
                SoundManager.PlayVoice(label.ToString());
            }
        }
        #endregion
        private float GetValue(string str)
        {
            float value = 0.0f;
            if (!float.TryParse(str, out value))
            {
                Debug.LogWarning(string.Format("Parser Error: {0}", str));
                // Unparsable input yields 1 rather than 0: "abc" gives 1.0, while "0.5" gives 0.5.
                value = 1.0f;
            }

            return value;
        }

        /// <summary>
        /// -1 never equals Time.time, so the first call plays.
        /// </summary>
        protected float currentTime = -1.0f;

        /// <summary>
        /// 再生可能かをチェックする
        /// </summary>
        protected virtual bool CheckCanPlay()
        {
            float time = Time.time;
            // Time.time does not change within a frame, so equality means the same frame.
            if (currentTime == time)
            {
                return false;
            }
            currentTime = time;
            return true;
        }
    }
}
