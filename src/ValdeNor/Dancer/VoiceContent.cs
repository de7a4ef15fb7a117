/*
 * One row of a dancer's voice list. SetVoice stores the voice ID and title and shows the inactive
 * look. Clicks on the play button are exposed as an observable for the owning controller.
 */
using CommonEnums;
using VELBEVEX.Network;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Dancer
{
    public class VoiceContent : MonoBehaviour
    {
        [SerializeField]
        private Text title = null;
        [SerializeField]
        private Button playButton = null;
        [SerializeField]
        private Image[] voiceContentImages = null;
        
        public int VoiceID => voiceID;

        private int voiceID = 0;
        
        public void SetVoice(DancerVoiceList.ResponseBody.BasicData.DancerVoiceData data)
        {
            voiceID = data.VoiceId;
            title.text = data.Title;
            SetVoiceContentImages(VoiceContentType.NotActive);
        }

        /// <summary>再生ボタンのクリック</summary>
        public System.IObservable<Unit> OnVoiceClickAsObservable()
        {
            return playButton.OnClickAsObservable();
        }

        public void SetVoiceContentImages(VoiceContentType contentType)
        {
            for (var i = 0; i < voiceContentImages.Length; i++)
            {
                // The enum's integer value picks which single image stays active. A value outside
                // the array's range hides them all.
                voiceContentImages[i].gameObject.SetActive((int)contentType == i);
            }
        }
    }
}
