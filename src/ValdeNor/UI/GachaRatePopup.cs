/*
 * Shows a gacha's rates as a popup with one tab per discharge condition. Initialize clones a tab
 * toggle and a rate panel for every condition in the same index order, so tab i controls panel i.
 * It then hides the tab template and turns on the tab at selectIndex. Each tab's subscription
 * swaps the visible panel through ChangeRateContent, with selectIndex as the only state they
 * share. ProbabilityCardData holds one card's fields taken from the response data.
 */
using System.Collections.Generic;
using static VELBEVEX.Network.GachaRate;
using static VELBEVEX.Network.GachaRate.ResponseBody;
using ValdeNor.Gacha;
using ValdeNor.LocalizeText;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class ProbabilityCardData
    {
        public ProbabilityCardData(BasicData.DischargeConditionsData.AppearanceProbabilityData.CardData data)
        {
            CardID = data.CardId;
            CardName = data.CardName;
            Rate = data.Rate;
            SortWeighting = data.SortWeighting;
            PickupType = data.PickupType;
        }

        public int CardID { get; set; }
        public string CardName { get; set; }
        public string Rate { get; set; }
        public int SortWeighting { get; set; }
        public int PickupType { get; set; }
    }

    public class GachaRatePopup : PopupBaseCustom<Unit>
    {
        [SerializeField]
        private Button closeButton = null;


        [SerializeField]
        private ToggleContent gachaTitleContent = null;
        [SerializeField]
        private Transform gachaTitleContentParent = null;

        [SerializeField]
        private GachaRateContent gachaRateContent = null;
        [SerializeField]
        private Transform gachaRateContentParent = null;

        [SerializeField]
        private Text gachaTitleText = null;

        private List<ToggleContent> titleContentList = new List<ToggleContent>();
        private List<GachaRateContent> gachaRateContentList = new List<GachaRateContent>();
        private int selectIndex = 0;

        /// <summary>
        /// Returns this so the caller can chain calls after setup.
        /// </summary>
        public GachaRatePopup Initialize(BasicData data, string title, GachaType gachaType)
        {
            gachaTitleText.text = title;
            // The tab template is turned on so its clones start active, and the rate template is
            // turned off so every panel clone starts hidden until chosen.
            gachaTitleContent.gameObject.SetActive(true);
            gachaRateContent.gameObject.SetActive(false);
            // The scene's tab group lets the template stay off, so its clones start off.
            if (gachaTitleContent.group != null) { gachaTitleContent.group.allowSwitchOff = true; gachaTitleContent.isOn = false; }

            // An empty DischargeConditionsList creates no tabs or panels, and the check below then
            // selects nothing.
            for (int i = 0; i < data.DischargeConditionsList.Length; i++)
            {
                CreateTitleContent(i, data.DischargeConditionsList[i].ConditionsType);
                CreateRateContent(
                    data.DischargeConditionsList[i],
                    gachaType
                );
            }
            gachaTitleContent.gameObject.SetActive(false);
            if (titleContentList.Count > 0)
            {
                // selectIndex is 0 here, so if turning the first tab on raises its subscription,
                // ChangeRateContent(0) runs without the tap sound.
                titleContentList[selectIndex].SetIsOn();
            }
            return this;
        }

        /// <summary>
        /// 通常枠、10の倍数UP枠切り替え用
        /// </summary>
        /// <param name="index"></param>
        /// <param name="conditionsType"></param>
        private void CreateTitleContent(int index, int conditionsType)
        {
            ToggleContent c = GameObject.Instantiate<ToggleContent>(gachaTitleContent, gachaTitleContentParent);
            // ConditionsType 1 gets the normal tab name and any other value gets the tens-bonus
            // name, the same split GachaRateContent uses for its caution.
            string title = conditionsType == 1 ? LocalizeTextManager.GetText(TextType.GachaRate.TabNameNomal) : LocalizeTextManager.GetText(TextType.GachaRate.TabNameTensBonus);

            c.Set(title);
            // Switching a tab off is ignored; only the tab turned on acts, and the tap sound plays
            // only when it differs from the current selection. AddTo(this) ends the subscription
            // with the popup.
            c.OnValueChangedAsObservable().Subscribe(isOn =>
            {
                if (isOn)
                {
                    //選択したIndexがひとつ前と違う時タップ音鳴らす
                    if (selectIndex != index)
                    {
                        CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString());
                    }
                    ChangeRateContent(index);
                }
            }).AddTo(this);
            titleContentList.Add(c);
        }

        /// <summary>
        /// 確率情報作成
        /// </summary>
        /// <param name="data"></param>
        /// <param name="gachaType"></param>
        private void CreateRateContent(
            BasicData.DischargeConditionsData data,
            GachaType gachaType
        )
        {
            GachaRateContent c = GameObject.Instantiate<GachaRateContent>(gachaRateContent, gachaRateContentParent);
            c.Set(data, gachaType);
            gachaRateContentList.Add(c);
        }

        /// <summary>
        /// 通常枠、10の倍数UP枠切り替え用
        /// </summary>
        /// <param name="index"></param>
        private void ChangeRateContent(int index)
        {
            // Hides the current panel before showing the chosen one; choosing the same index hides
            // and shows the same panel, leaving it visible.
            gachaRateContentList[selectIndex].gameObject.SetActive(false);
            selectIndex = index;
            gachaRateContentList[selectIndex].gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            // Only the lists are emptied; the cloned objects are not destroyed here.
            titleContentList.Clear();
            gachaRateContentList.Clear();
        }
    }
}
