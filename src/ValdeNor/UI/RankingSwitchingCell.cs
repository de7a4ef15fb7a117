/*
 * One rank tab toggle that asks its EventRankingPopup to reload ranking data when switched on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class RankingSwitchingCell : MonoBehaviour
    {
        [SerializeField]
        private Toggle rankToggle = default;
        [SerializeField]
        private Text rankText = default;

        private EventRankingPopup popup;

        private int rankId;

        public void Initialize(EventRankingPopup popup, int id,string rank ,bool isActive = false)
        {
            this.popup = popup;
            rankId = id;
            rankText.text = rank;
            // The listener is added before isOn is set, so isActive true fires OnSwitching at once
            // if the toggle was off.
            rankToggle.onValueChanged.AddListener(OnSwitching);
            rankToggle.isOn = isActive;
        }

        private void OnSwitching(bool isOn)
        {
            // A toggle that is on cannot be clicked off; it becomes interactable again when it
            // turns off.
            rankToggle.interactable = !isOn;
            if (isOn)
            {
                Debug.Log(rankId + "位です");
                popup.SetRankingData();
            }
        }
    }
}
