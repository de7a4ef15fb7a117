/*
 * Fills the details panel for the costume cell picked in the list. The name and description come
 * from the cell's CostumeData. A locked panel replaces the description when the costume is not
 * open, and a mark shows which room type is on screen. Clicks on the skill tree button are exposed
 * as an observable for the owning scene.
 */
using VELBEVEX.Excel;
using ValdeNor.LocalizeText;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Dancer
{
    public class CostumeDetails : MonoBehaviour
    {
        [SerializeField]
        private Button skillTreeButton = null;
        [SerializeField]
        private Text costumeNameText = null;
        [SerializeField]
        private Text costumeDescriptionText = null;
        [SerializeField]
        private GameObject notOpenDetails = null;
        [SerializeField]
        private Text skillTreeButtonText = null;
        [SerializeField]
        private Text notCostumeText = null;
        [SerializeField]
        private GameObject dressingRoomMark = null;
        [SerializeField]
        private GameObject changeCostumeMark = null;

        /// <summary>スキルツリーボタンのクリック</summary>
        public System.IObservable<Unit> SkillTreeButtonClick()
        {
            return skillTreeButton.OnClickAsObservable();
        }

        public void SetDetails(CostumeContent content, Menu.DressingRoomType roomType)
        {
            costumeNameText.text = content.costumeData.CostumeName;
            costumeDescriptionText.text = content.costumeData.CostumeDescription;
            costumeDescriptionText.gameObject.SetActive(content.IsOpenCostume);
            notOpenDetails.SetActive(!content.IsOpenCostume);

            // The button and lock texts are localized only for a locked costume. For an open one
            // they keep whatever they last held.
            if (!content.IsOpenCostume)
            {
                skillTreeButtonText.text = LocalizeTextManager.GetText(TextType.DressingRoom.DancerTreeButton);
                notCostumeText.text = LocalizeTextManager.GetText(TextType.DressingRoom.NotOpenCostume);
            }

            // Each mark follows one room type, so a value that is neither hides both.
            dressingRoomMark.SetActive(roomType == Menu.DressingRoomType.DressingRoom);
            changeCostumeMark.SetActive(roomType == Menu.DressingRoomType.ChangeCostume);
        }
    }
}
