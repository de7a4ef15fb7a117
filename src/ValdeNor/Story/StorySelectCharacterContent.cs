/*
 * Shows one character entry in the character selection scroll: it displays the character's icon,
 * its soul link level and a notice marker, and it keeps the character ID and scroll position so
 * the footer controller can read them back from whichever entry is centered. SetCharacter fills
 * everything in one call, and SetNoticeSign can later toggle only the marker.
 */
using ValdeNor.Character;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Story
{

    public class StorySelectCharacterContent : MonoBehaviour
    {
        /// <summary>
        /// キャラクター画像
        /// </summary>
        [SerializeField]
        private Image characterImage;

        /// <summary>
        /// 魂の絆レベル表示テキスト
        /// </summary>
        [SerializeField]
        private Text soulLinkLevelText;

        /// <summary>
        /// 新近くキャラ吹き出し花丸
        /// </summary>
        [SerializeField]
        private GameObject noticeSign;

        /// <summary>
        /// キャラクターID
        /// </summary>
        public int CharacterID { get; private set; }
        /// <summary>
        /// Position of this entry in the footer controller's character ID array. The controller
        /// reads it back after scrolling to restore its current index.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// セット
        /// </summary>
        public void SetCharacter(int charaID,int index, int slLevel, bool notice)
        {
            CharacterID = charaID;
            Index = index;
            soulLinkLevelText.text = slLevel.ToString();
            // The icon is loaded by CharacterManager directly into this entry's Image.
            CharacterManager.Instance.LoadCharaIcon(charaID, characterImage);
            SetNoticeSign(notice);
        }

        /// <summary>
        /// NewSign表示切替え
        /// </summary>
        /// <param name="isActiveSign"></param>
        public void SetNoticeSign(bool isActiveSign)
        {
            noticeSign.SetActive(isActiveSign);
        }
    }
}
