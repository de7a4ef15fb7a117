/*
 * One row of the message log, showing a speaker name, a message and an optional voice playback
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using CRI.Adx2;

namespace ValdeNor.Scenario
{
    public class MessageLogContent : MonoBehaviour
    {
        [SerializeField]
        private Text charaNameText;
        [SerializeField]
        private Text messageText;
        [SerializeField]
        private Button cvButton;

        // Start is called before the first frame update
        void Start()
        {

        }

        /// <summary>
        /// ログ1件を表示する。再生ボタンは showVoice でボイスのある行だけ
        /// </summary>
        public void Set(MessageLogData log, bool showVoice)
        {
            charaNameText.text = log.CharaName;
            messageText.text = log.Message;
            // Both conditions must hold for the button to show. Example: showVoice true with an
            // empty VoiceLabel hides the button.
            bool hasVoice = showVoice && !string.IsNullOrEmpty(log.VoiceLabel);
            cvButton.gameObject.SetActive(hasVoice);
            if (hasVoice)
            {
                // A click plays log.VoiceLabel through SoundManager; the subscription lasts as
                // long as this row.
                cvButton.OnClickAsObservable()
                    .Subscribe(_ => SoundManager.PlayVoice(log.VoiceLabel))
                    .AddTo(this);
            }
        }
    }
}
