/*
 * Builds a tappable list of one character's killer tricks by cloning a template item, orders it by
 * trick type, and shows the description of the tapped trick. SetKillerTrickList clones the
 * template under contentParent once per trick, with TapKillerTrick as each clone's tap callback,
 * and then sorts. selectID is the state TapKillerTrick uses to move the highlight from one item to
 * the next. Each call to SetKillerTrickList adds to contentList without clearing it, and OnDestroy
 * destroys the clones.
 */
using VELBEVEX;
using VELBEVEX.Excel;
using ValdeNor.Character;
using ValdeNor.Menu;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Dancer
{
    public class KillerTrickListUI : MonoBehaviour
    {
        [SerializeField]
        private GameObject killerTrickField;

        [SerializeField]
        private Transform contentParent = null;

        [SerializeField]
        private KillerTrickItem killerTrickContent = null;

        [SerializeField]
        private Text discriptionText;

        private List<KillerTrickItem> contentList = new List<KillerTrickItem>();

        private int selectID = -1;

        private void Awake()
        {
            // The template is only a source for clones, so it stays hidden, and the description
            // stays empty until a trick is tapped.
            killerTrickContent.gameObject.SetActive(false);
            discriptionText.text = string.Empty;
        }

        public void SetActive(bool isActive)
        {
            killerTrickField.gameObject.SetActive(isActive);
        }

        public void SetKillerTrickList(CommonEnums.CharacterID charaID)
        {
            KillerTrick[] killerTrickArray = CharacterManager.Instance.GetCharacterData(charaID).KillerTrickArray;
            // Clones copy the template's active state, so the template is switched on while
            // cloning and off again afterwards, which leaves the clones visible and the template
            // hidden.
            killerTrickContent.gameObject.SetActive(true);
            for (int i = 0; i < killerTrickArray.Length; i++)
            {
                KillerTrickItem content = Instantiate(killerTrickContent, contentParent);
                content.SetKillerTrickItem(killerTrickArray[i], TapKillerTrick);
                contentList.Add(content);
            }
            killerTrickContent.gameObject.SetActive(false);
            SortContentList();
        }

        private void TapKillerTrick(KillerTrick trick)
        {
            // Finds the item highlighted by the previous tap. Before the first tap, selectID is
            // -1.
            KillerTrickItem beforeContent = contentList.FirstOrDefault(c => c.KillerTrick.KillerTrickID == selectID);

            if (beforeContent != null)
            {
                beforeContent.SetActiveImage(false);
            }

            selectID = trick.KillerTrickID;

            KillerTrickItem content = contentList.FirstOrDefault(c => c.KillerTrick.KillerTrickID == selectID);

            if (content != null)
            {
                content.SetActiveImage(true);
            }
            discriptionText.text = trick.Description;
        }

        private void SortContentList()
        {
            // Sorts in ascending order of the numeric TrickType value. List.Sort is not stable, so
            // tricks of the same type may come out in any order.
            contentList.Sort((a, b) => (int)a.KillerTrick.TrickType - (int)b.KillerTrick.TrickType);
            for (int i = 0; i < contentList.Count; i++)
            {
                // Sibling order sets the on-screen order, so each clone is moved to its sorted
                // position.
                contentList[i].transform.SetSiblingIndex(i);
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < contentList.Count; i++)
            {
                Destroy(contentList[i].gameObject);
                contentList[i] = null;
            }
            contentList.Clear();
            contentList = null;
        }
    }
}
