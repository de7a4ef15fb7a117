/*
 * Fills one item of the character scroll with a character's icon and name and keeps its
 * CharacterID, which CardList reads from the centred item to decide whose cards to list.
 */
using CommonEnums;
using ValdeNor.Character;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    /// <summary>
    /// カードリストのキャラクター項目の設定
    /// </summary>
    public class CardListCharacterSetting : MonoBehaviour
    {
        [SerializeField]
        private Image characterImage = default;
        [SerializeField]
        private Text characterName = default;

        public CharacterID CharacterID { get; private set; }

        public void SetCharacter(CharacterID characterID)
        {
            this.CharacterID = characterID;
            CharacterManager.Instance.LoadCharaIcon((int)characterID, this.characterImage);
            this.characterName.text = CommonEnums.CommonEnums.GetCharacterName(characterID);
        }
    }
}
