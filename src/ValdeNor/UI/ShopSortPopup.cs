/*
 * Popup of shop filter toggles in which toggleTypes[0] acts as an "all types" switch for the rest
 * of toggleTypes, and OK is enabled only while some type is selected. The first toggle is polled
 * every frame and pushed to the others, while any change to a type toggle runs CheckAllTypeToggle
 * to update the first toggle and the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

namespace ValdeNor.UI
{
    public class ShopSortPopup : PopupBase
    {
        [SerializeField]
        private Button okButton = default;
        [SerializeField]
        private Toggle allToggle = default;
        [SerializeField]
        private Toggle notExchangeToggle = default;
        [SerializeField]
        private Toggle[] toggleTypes = default;

        public ShopSortPopup Initialize()
        {
            return this;
        }

        protected override void InitializeUI()
        {
            okButton.onClick.AsObservable().SelectMany(_ => popAnim.Close()).Subscribe(__ =>
            {
                if (bgp != null)
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                }
            }).AddTo(this);

            allToggle.onValueChanged.AsObservable().Subscribe(a => { }).AddTo(this);
            notExchangeToggle.onValueChanged.AsObservable().Subscribe(a => { }).AddTo(this);
            // When the first toggle changes, every other type toggle is set to match it, and the
            // OK button follows.
            this.ObserveEveryValueChanged(_ => toggleTypes[0].isOn).Subscribe(flag =>
            {
                for (int i = 1; i < toggleTypes.Length; i++)
                {
                    toggleTypes[i].isOn = flag;
                    okButton.interactable = flag;
                }
            }).AddTo(this);
            toggleTypes.Select(a => a.onValueChanged.AsObservable()).Merge()
                .Subscribe(a => CheckAllTypeToggle()).AddTo(this);
        }
        /// <summary>
        /// ショップの全タイプのトグルのオンオフを確認する
        /// </summary>
        private void CheckAllTypeToggle()
        {
            // Index 0 is dropped so that only the individual type toggles are examined.
            var list = toggleTypes.ToList();
            list.RemoveAt(0);
            // With types A, B and C: all off turns the all toggle off and disables OK, all on
            // turns it on, and a mix only enables OK and leaves the all toggle as it was.
            if (!list.Exists(x => x.isOn))
            {
                toggleTypes[0].isOn = false;
                okButton.interactable = false;
            }
            else if (!list.Exists(x => !x.isOn))
            {
                toggleTypes[0].isOn = true;
                okButton.interactable = true;
            }
            else
            {
                okButton.interactable = true;
            }
        }
    }
}
