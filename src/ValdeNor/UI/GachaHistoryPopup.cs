/*
 * Popup that lists past gacha draws. Initialize takes the history response and shows a notice when
 * the list is empty. It clones one GachaHistoryContent row per entry under contentParent and
 * returns the popup for chaining. OnTapClose plays the close animation and then completes the
 * popup's result stream.
 */
using VELBEVEX.Network;
using ValdeNor.Gacha;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class GachaHistoryPopup : PopupBaseCustom<Unit>
    {
        [SerializeField]
        private Button closeButton = default;

        [SerializeField]
        private GachaHistoryContent gachaHistoryContent;

        [SerializeField]
        private Transform contentParent;

        [SerializeField]
        private Text notHistoryText;

        public GachaHistoryPopup Initialize(GachaHistory.ResponseBody.BasicData data)
        {
            // 過去看視出来ない
            notHistoryText.gameObject.SetActive(data.GachaHistoryList.Length == 0);
            // The row template is switched on so that clones start active, then hidden again so
            // only filled rows show.
            gachaHistoryContent.gameObject.SetActive(true);
            foreach (var gachaData in data.GachaHistoryList)
            {
                var gHistoryContent = Instantiate(gachaHistoryContent, contentParent);

                gHistoryContent.Set(gachaData);
            }
            gachaHistoryContent.gameObject.SetActive(false);
            return this;
        }

        private void OnTapClose(Unit _)
        {
            // result is checked for null before completing; completing it ends the stream that
            // callers of the popup subscribe to.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    if (result != null)
                    {
                        result.OnCompleted();
                    }
                }).AddTo(this);
        }
    }
}
