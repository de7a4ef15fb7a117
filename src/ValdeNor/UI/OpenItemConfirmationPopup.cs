/*
 * Confirmation popup for opening a skill tree item, showing either an aqua cost or a list of
 * star-fragment costs and reporting the player's choice through the popup result stream.
 * Initialize fills the texts and picks the layout, then returns the popup for chaining.
 * InitializeUI wires both buttons so that each waits for the close animation before reporting. OK
 * sends 1 and then completes, while close completes with no value, so the caller tells them apart
 * by whether a value arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.LocalizeText;
using System.Collections.Generic;
using ValdeNor.SkillTree;

namespace ValdeNor.UI
{
    /// <summary>
    /// 開拓確認ポップアップを制御するクラスです。
    /// </summary>
    public class OpenItemConfirmationPopup : PopupBase
    {
        [SerializeField]
        private Button closeButton = default;
        [SerializeField]
        private Button okButton = default;
        [SerializeField]
        private Text titleText = default;
        [SerializeField]
        private Text useText = default;
        [SerializeField]
        private Text useRainbowText = default;
        [SerializeField]
        private Text useAquaText = default;
        [SerializeField]
        private GameObject dropsField = default;
        [SerializeField]
        private GameObject rainbowObj = default;
        [SerializeField]
        private StarDustSetting dropSetting = default;
        [SerializeField]
        private GameObject aquaField = default;
        [SerializeField]
        private SkillTreeItemContent aquaContent = default;

        /// <summary>
        /// OpenItemConfirmationPopupの初期化を行います。
        /// </summary>
        /// <param name="contentList">表示する星のかけら一覧</param>
        /// <param name="starValue">消費するアクア</param>
        /// <param name="isUseStar">アクアを使用するか</param>
        /// <param name="isUseRainbow">レインボーを使用するか</param>
        public OpenItemConfirmationPopup Initialize(List<SkillTreeItemContent> contentList, int starValue, bool isUseStar, bool isUseRainbow)
        {
            titleText.text = LocalizeTextManager.GetText(TextType.SkillTree.OpenUseTitle);
            useText.text = LocalizeTextManager.GetText(TextType.SkillTree.OpenUseText);
            useRainbowText.text = LocalizeTextManager.GetText(TextType.SkillTree.OpenUseRainbow);
            useAquaText.text = LocalizeTextManager.GetText(TextType.SkillTree.OpenUseAqua);
            // The two cost areas are exclusive: isUseStar shows the aqua field and hides the drops
            // field, and false does the reverse.
            dropsField.SetActive(!isUseStar);
            aquaField.SetActive(isUseStar);
            // The rainbow marker appears only with the drops layout, so isUseRainbow has no
            // visible effect when isUseStar is true.
            rainbowObj.SetActive(isUseRainbow && !isUseStar);
            if (isUseStar)
            {
                // starValue is used only in the aqua layout, and contentList only in the drops
                // layout.
                aquaContent.SetItemNeedCount(starValue, false, false);
            }
            else
            {
                dropSetting.SetStarDust(contentList);
            }

            return this;
        }

        protected override void InitializeUI()
        {
            closeButton.onClick.AsObservable().SelectMany(_ => popAnim.Close()).Subscribe(__ =>
            {
                // When bgp is null, the close still animates but nothing is reported.
                if (bgp != null)
                {
                    bgp.OnCompleted();
                }
            }).AddTo(this);

            okButton.onClick.AsObservable().SelectMany(_ => popAnim.Close()).Subscribe(__ =>
            {
                if (bgp != null)
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                }
            }).AddTo(this);
        }
    }
}
