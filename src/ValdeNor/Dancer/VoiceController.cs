/*
 * Controls a dancer's voice panel. It builds one row per voice from a hidden template, remembers
 * the row last clicked, and keeps the play state with the ID of the voice playing. As a scenario
 * message view, it writes scenario messages into its text and ignores shake requests. Clearing
 * resets both the text and the play state. On destroy, it stops the voice sound category when it
 * still counts a voice as playing.
 */
using CRI.Adx2;
using VELBEVEX.Network;
using ValdeNor.Scenario;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ValdeNor.Dancer
{
    /// <summary>
    /// キャラクターボイスのアクティブフィールドのコントローラー
    /// </summary>
    public class VoiceController : MonoBehaviour, IScenarioMessageView
    {
        [SerializeField]
        private  VoiceContent contentObj = null;
        [SerializeField]
        private Transform contentParent = null;
        [SerializeField]
        private Text scenarioText = null;
        [SerializeField]
        private Transform voiceField = null;
        [SerializeField]
        private Text notVoiceText = null;
        
        /// <summary> 再生中かどうか </summary>
        public bool IsPlaying
        {
            get => isPlaying;
            set => isPlaying = value;
        }

        /// <summary> 再生中ボイスのID </summary>
        public int PlayVoiceID
        {
            get => playVoiceID;
            set => playVoiceID = value;
        }

        private bool isPlaying = false;
        private int playVoiceID = 0;

        private VoiceContent voiceContent;

        private void Start()
        {
            ClearVoiceScenario();
        }
        
        /// <summary>
        /// 表示、非表示を設定する
        /// </summary>
        /// <param name="isActive">表示、非表示</param>
        public void SetActive(bool isActive)
        {
            voiceField.gameObject.SetActive(isActive);
            // The template row stays hidden. SetVoiceList activates it only while making clones.
            contentObj.gameObject.SetActive(false);
        }

        /// <summary>
        /// 選択したボイスのIDを取得する
        /// </summary>
        /// <returns>ボイスID</returns>
        public int GetVoiceID()
        {
            // Returns 0 until a row has been clicked.
            return voiceContent != null ? voiceContent.VoiceID : 0;
        }

        /// <summary>
        /// 選択したボイス画像を変更する
        /// </summary>
        /// <param name="contentType">アクティブ、非アクティブ</param>
        public void SetVoiceContentImages(VoiceContentType contentType)
        {
            if (voiceContent != null)
            {
                voiceContent.SetVoiceContentImages(contentType);
            }
        }

        /// <summary>
        /// ボイスリストを反映する
        /// </summary>
        /// <param name="data">ボイスのデータ</param>
        /// <param name="tapAction">タップしたときのアクション</param>
        public void SetVoiceList(DancerVoiceList.ResponseBody.BasicData data, Action<VoiceContent> tapAction)
        {
            // An empty list shows the "no voice" text; a null list leaves that text as it was and
            // adds no rows.
            if(data.DancerVoiceList == null)
                return;
            // An empty list shows the no-voice text, and a non-empty one hides it.
            notVoiceText.gameObject.SetActive(data.DancerVoiceList.Length == 0);
            // Activated so that the clones start active, and hidden again after the loop.
            contentObj.gameObject.SetActive(true);
            
            foreach (DancerVoiceList.ResponseBody.BasicData.DancerVoiceData voice in data.DancerVoiceList)
            {
                var content = Instantiate(contentObj, contentParent);
                content.SetVoice(voice);
                
                // The clicked row becomes the selection before tapAction runs, so the callback can
                // already read it through GetVoiceID.
                content.OnVoiceClickAsObservable().Subscribe(_ =>
                {
                    voiceContent = content;
                    tapAction.Invoke(content);
                }).AddTo(this);
            }
            
            contentObj.gameObject.SetActive(false);
        }
        /// <summary>
        /// ボイスシナリオのテキストをクリアする
        /// </summary>
        public void ClearVoiceScenario()
        {
            scenarioText.text = string.Empty;
            ClearVoice();
        }

        /// <summary>
        /// ボイスを再生した時に値を更新する
        /// </summary>
        public void PlayVoice()
        {
            isPlaying = true;
            playVoiceID = GetVoiceID();
            
            // Needs a clicked row. With none, voiceContent is still null at this point.
            voiceContent.SetVoiceContentImages(VoiceContentType.Active);
        }

        public void ClearVoice()
        {
            isPlaying = false;
            playVoiceID = 0;
        }

        /// <summary>
        /// The slot argument is not used. Every message replaces the whole text.
        /// </summary>
        public void ShowMessage(string message, int slot) {
            scenarioText.text = message;
        }

        public void ShakeWindow(float duration) { }

        private void OnDestroy()
        {
            if (isPlaying)
            {
                // Stops the voice category only when this controller counts a voice as playing.
                SoundManager.Stop(SoundCategory.VOICE);
            }
            
            voiceContent = null;
        }
    }
}
