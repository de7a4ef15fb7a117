/*
 * For each member of the current team, shows the character icon and a bond level taken from that
 * member and the next one in the team.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Character;
using ValdeNor.Team;

namespace ValdeNor.Menu
{
    /// <summary>
    /// チームの絆水晶Lvを表示するクラス
    /// </summary>
    public class TeamSoulLinkView : MonoBehaviour
    {
        /// <summary>
        /// キャラアイコン
        /// </summary>
        [SerializeField]
        Image[] faiceImages = new Image[3];

        /// <summary>
        /// 絆水晶レベルのテキスト
        /// </summary>
        [SerializeField]
        Text[] soulLinkLevelTexts = new Text[3];

        /// <summary>
        /// チームの絆水晶Lvの設定
        /// 現在の編成チーム(メインのチーム)から
        /// </summary>
        public void SetTeamSoulLink()
        {
            for (int index = 0; index < TeamManager.MemberNum; ++index)
            {
                // index番目のキャラ
                CommonEnums.CharacterID centerCharID = TeamManager.Instance.CurrentTeam.DancerDataList[index].GetCharacterData().CharacterID;
                // 隣のキャラ
                CommonEnums.CharacterID otherCharID = TeamManager.Instance.CurrentTeam.DancerDataList[(index + 1) % 3].GetCharacterData().CharacterID;
                SoulLinkData data1 = CharacterManager.Instance.GetSoulLink(centerCharID, otherCharID);
                SoulLinkData data2 = CharacterManager.Instance.GetSoulLink(otherCharID, centerCharID);

                // The link is looked up in both directions and summed, so levels 2 and 3 display
                // as 5.
                int level = data1.Level + data2.Level;
                soulLinkLevelTexts[index].text = level.ToString();

                // キャラアイコンの設定
                CharacterManager.Instance.LoadCharaIcon((int)centerCharID, faiceImages[index]);
            }
        }
    }
}
