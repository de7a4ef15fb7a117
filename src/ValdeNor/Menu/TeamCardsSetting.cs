/*
 * Fills a team card panel from a TeamDeck: it sets the team name, hides each slot's card, level
 * and name texts, and gives each slot image the sprite picked by its member's card ID.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Team;

namespace ValdeNor.Menu
{
    /// <summary>
    /// 編成カードを表示するクラス
    /// </summary>
    public class TeamCardsSetting : MonoBehaviour
    {
        /// <summary>
        /// チーム名表示テキスト
        /// </summary>
        [SerializeField]
        Text teamNameText;


        /// <summary>
        /// カードテキスト
        /// </summary>
        [SerializeField]
        Text[] cardText;

        /// <summary>
        /// カードレベル
        /// </summary>
        [SerializeField]
        Text[] levelText;

        /// <summary>
        /// カード名
        /// </summary>
        [SerializeField]
        Text[] cardNameText;

        /// <summary>
        /// カード画像
        /// </summary>
        [SerializeField]
        Image[] cardImages;
        /// <summary>
        /// カード画像のSprite
        /// </summary>
        [SerializeField]
        Sprite[] cardSprites;

        /// <summary>
        /// カードの設定
        /// </summary>
        /// <param name="team">表示するチーム</param>
        public void SetTeamCards(TeamDeck team)
        {
            teamNameText.text = team.TeamName;
            // Each of the four per-slot arrays needs at least TeamManager.MemberNum entries.
            for (int index = 0; index < TeamManager.MemberNum; ++index)
            {
                cardText[index].enabled = false;
                levelText[index].enabled = false;
                cardNameText[index].enabled = false;
                
                // CardID is 1-based here: CardID 1 picks cardSprites[0] and CardID 3 picks
                // cardSprites[2]; a CardID of 0 or above the sprite count is out of range.
                Sprite sprite = cardSprites[team.DancerDataList[index].CardID - 1];
                cardImages[index].sprite = sprite;
            }
        }
    }
}
