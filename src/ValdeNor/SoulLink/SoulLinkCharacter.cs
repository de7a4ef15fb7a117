/*
 * One face button in the soul link character list. The first SetCharacter overload loads the
 * character's icon and clears focus. The second shows the pair's combined soul link level, sets
 * the fill to the left side's share and stores the tap callback that OnTap calls with this
 * character's ID.
 */
using ValdeNor.Character;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.SoulLink
{
    public class SoulLinkCharacter : MonoBehaviour
    {
        [SerializeField]
        private Image faceIcon;
        [SerializeField]
        private Button faceButton;
        [SerializeField]
        private Text soulLinkText;
        [SerializeField]
        private Image fillLeft;
        [SerializeField]
        private GameObject focusObj;

        private Action<int> tapAction;

        private int characterID;

        public int CharacterID { get { return characterID; } }

        public void SetCharacter(int charaID)
        {
            characterID = charaID;
            CharacterManager.Instance.LoadCharaIcon(charaID, faceIcon);

            SetFocusTarget(false);
        }

        public void SetCharacter(int leftSoulLinkLevel, int rightSoulLinkLevel, Action<int> tapAction = null)
        {
            // The text shows the sum of both directions' levels.
            int total = leftSoulLinkLevel + rightSoulLinkLevel;
            soulLinkText.text = total.ToString();
            // Left 3 and right 1 give a total of 4 and a fill of 0.75. If both are 0, the float
            // division is 0/0 and yields NaN.
            fillLeft.fillAmount = (float)leftSoulLinkLevel / total;

            this.tapAction = tapAction;
        }

        public void SetFocusTarget(bool isFocus)
        {
            focusObj.SetActive(isFocus);
        }

        private void OnTap(Unit _)
        {
            if (tapAction != null)
                tapAction.Invoke(characterID);
        }
    }
}
