using System;
using System.Linq;
using CommonEnums;
using UniRx;
using UnityEngine;

namespace ValdeNor.Dancer
{
    /// <summary>
    /// Dancerのチームメンバーのプロパティ
    /// </summary>
    public class DancerListMemberSetting : MonoBehaviour
    {
        /// <summary>チームのステータス </summary>
        public TeamID TeamID { get; private set; }

        /// <summary>
        /// The index is the TeamID value minus 1, so TeamID 1 maps to element 0.
        /// </summary>
        [SerializeField]
        private TeamContent[] teamContents = null;

        /// <summary>
        /// Dancerのチームメンバーをセットする
        /// </summary>
        /// <param name="teamID">選択したチームのID</param>
        /// <param name="characterIDArray">キャラクターのID</param>
        /// <param name="charaNames">キャラクターの名前</param>
        /// <param name="tapAction">タップしたときのイベント</param>
        public void SetDancerList(TeamID teamID, CharacterID[] characterIDArray, string[] charaNames, Action<CharacterID> tapAction)
        {
            TeamID = teamID;
            // The prefab held one layout a team; where none were set they are made here, as children.
            if (teamContents.Length == 0) teamContents = CommonEnums.CommonEnums.TeamIDs.Select(id => new GameObject("team" + (int)id, typeof(Animator)).AddComponent<TeamContent>()).ToArray();
            foreach (var content in teamContents) content.transform.SetParent(transform, false);
            for (int i = 0; i < teamContents.Length; i++)
            {
                // All teams are hidden first so that only the chosen team's layout stays visible.
                teamContents[i].gameObject.SetActive(false);
            }
            // TeamID must be between 1 and teamContents.Length, otherwise this index throws.
            teamContents[(int)TeamID - 1].gameObject.SetActive(true);
            teamContents[(int)TeamID - 1].SetDancerTeam(TeamID, characterIDArray, charaNames, tapAction);
        }

        /// <summary>
        /// アニメーションを開始させる
        /// </summary>
        public void PlayAnim()
        {
            // Only valid after SetDancerList has run; until then TeamID is default 0, the index
            // becomes -1 and the call throws.
            teamContents[(int)TeamID - 1].PlayAnim();
        }

        /// <summary>
        /// アニメーションを停止させる
        /// </summary>
        public void StopAnim()
        {
            teamContents[(int)TeamID - 1].StopAnim();
        }
    }
}
