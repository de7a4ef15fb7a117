/*
 * Builds one SoulLinkCharacter per character and refreshes them for a chosen pair.
 * InitCharacterList turns the template on, clones it once for each of the first GetCharacterCount
 * entries of CharacterIDs, then hides it again. SetCharacterList hides the target's own face,
 * marks the selected face and fills every other face with the soul link levels between that
 * character and the target.
 */
using UnityEngine;
using ValdeNor.Character;
using System;

namespace ValdeNor.SoulLink
{
    public class SoulLinkCharacterList : MonoBehaviour
    {
        [SerializeField]
        private Transform characterFaceParent;
        [SerializeField]
        private SoulLinkCharacter contentItem;

        private SoulLinkCharacter[] soulLinkCharacters;

        /// <summary>
        /// Last applied pair. A call with the same selected and target IDs returns early, and then
        /// the tap callback is not replaced either.
        /// </summary>
        private int selectID = 0;
        private int targetID = 0;

        public void InitCharacterList()
        {
            contentItem.gameObject.SetActive(true);

            CommonEnums.CharacterID[] list = new CommonEnums.CharacterID[CharacterManager.Instance.GetCharacterCount()];
            var charaIDs = CommonEnums.CommonEnums.CharacterIDs;

            for (int i = 0; i < list.Length; i++)
                list[i] = charaIDs[i];

            soulLinkCharacters = new SoulLinkCharacter[list.Length];

            foreach (CommonEnums.CharacterID id in list)
                CreateContent((int)id);

            contentItem.gameObject.SetActive(false);
        }

        public void CreateContent(int charaID)
        {
            var content = Instantiate(contentItem, characterFaceParent);
            content.SetCharacter(charaID);

            // Faces are stored by ID minus one, so IDs must run from 1 up to the list length: ID 1
            // goes to index 0.
            soulLinkCharacters[charaID - 1] = content;
        }

        public void SetCharacterList(bool isSelectLeft, int[] actorsID, Action<int> tapAction)
        {
            // With isSelectLeft, actorsID[0] is the selected character and actorsID[1] is the
            // target. Otherwise the roles are reversed.
            int newSelect = (isSelectLeft ? actorsID[0] : actorsID[1]);
            int newTarget = (isSelectLeft ? actorsID[1] : actorsID[0]);

            if (selectID == newSelect && targetID == newTarget)
                return;

            selectID = newSelect;
            targetID = newTarget;

            for (int i = 0; i < soulLinkCharacters.Length; i++)
            {
                if (soulLinkCharacters[i].CharacterID == targetID)
                {
                    soulLinkCharacters[i].gameObject.SetActive(false);
                    continue;
                }

                // right is this face's link toward the target and left is the target's link toward
                // this face. The order they are passed in flips with isSelectLeft.
                int right = CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)soulLinkCharacters[i].CharacterID, (CommonEnums.CharacterID)targetID).Level;
                int left = CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)targetID, (CommonEnums.CharacterID)soulLinkCharacters[i].CharacterID).Level;

                soulLinkCharacters[i].gameObject.SetActive(true);
                soulLinkCharacters[i].SetFocusTarget(selectID == soulLinkCharacters[i].CharacterID);

                if (isSelectLeft)
                    soulLinkCharacters[i].SetCharacter(left, right, tapAction);
                else
                    soulLinkCharacters[i].SetCharacter(right, left, tapAction);
            }
        }
    }
}
