/*
 * One logged message with its speaker, text and voice cue, set once in the constructor and
 * read-only afterwards. ScenarioPlayer adds one for every message it shows or fast-forwards.
 */
namespace ValdeNor.Scenario
{
    /// <summary>
    /// ログに残すメッセージ1件。ボイスのない行は VoiceLabel が空。
    /// </summary>
    public class MessageLogData
    {
        public MessageLogData(string charaName, string message, string voiceLabel)
        {
            CharaName = charaName;
            Message = message;
            VoiceLabel = voiceLabel;
        }

        /// <summary>話者名（地の文は空）</summary>
        public string CharaName { get; private set; }

        /// <summary>メッセージ本文</summary>
        public string Message { get; private set; }

        /// <summary>ボイスのキュー名</summary>
        public string VoiceLabel { get; private set; }
    }
}
