/*
 * Popup telling the player they lack star fragments for an item, showing the needed, owned and
 * missing counts. After the close animation it reports 1 for OK, or 0 for close or cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using VELBEVEX.Network;
using ValdeNor.LocalizeText;

namespace ValdeNor.UI
{
    public class StarLackPopup : PopupBase
    {
        [SerializeField]
        private Text cautionText = default;
        [SerializeField]
        private Text needCountText = default;
        [SerializeField]
        private Text possessionCountText = default;
        [SerializeField]
        private Text lackCountText = default;
        [SerializeField]
        private Button okButton = default;
        [SerializeField]
        private Button cancelButton = default;
        [SerializeField]
        private Button closeButton = default;

        /// <summary>
        /// Every button goes through here, so the result is sent only after the close animation
        /// finishes, and the stream then completes.
        /// </summary>
        private void ClosePopup(int num)
        {
            popAnim.Close().Subscribe(__ =>
            {
                bgp.OnNext(num);
                bgp.OnCompleted();
            }).AddTo(this);
        }

        public StarLackPopup Initialize(string name, int needCount, int possessionCount)
        {
            cautionText.text = string.Format(LocalizeTextManager.GetText(TextType.Shop.StarLackDescription), name);
            needCountText.text = needCount.ToString();
            possessionCountText.text = possessionCount.ToString();
            // For example, needing 120 with 45 owned shows 75; an owned count that already covers
            // the need shows zero or a negative number.
            int lackCount = needCount - possessionCount;
            lackCountText.text = lackCount.ToString();

            return this;
        }

        protected override void InitializeUI()
        {
            okButton.onClick.AsObservable().Subscribe(_ => { ClosePopup(1); }).AddTo(this);
            closeButton.onClick.AsObservable().Subscribe(_ => { ClosePopup(0); }).AddTo(this);
            cancelButton.onClick.AsObservable().Subscribe(_ => { ClosePopup(0); }).AddTo(this);
        }
    }
}
