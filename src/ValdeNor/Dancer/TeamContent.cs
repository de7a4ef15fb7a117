using CommonEnums;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Dancer
{
    /// <summary>
    /// The layout of one team's members, with an animator that runs only while this team is centred
    /// in the carousel.
    /// </summary>
    public class TeamContent : MonoBehaviour
    {
        [SerializeField]
        private Text[] characterName = null;
        [SerializeField]
        private Button[] characterButton = null;
        [SerializeField]
        private Button[] characterNameButton = null;
        [SerializeField]
        private Animator anim = null;
        
        /// <summary>
        /// チームのメンバーをセットする. The buttons keep only this call's listener, since the
        /// carousel sets the same item again for another team.
        /// </summary>
        /// <param name="teamID">チームID</param>
        /// <param name="characterIDArray">メンバーのキャラクターID</param>
        /// <param name="charaNames">メンバーの名前</param>
        /// <param name="tapAction">キャラクターか名前をタップしたときのイベント</param>
        public void SetDancerTeam(TeamID teamID, CharacterID[] characterIDArray, string[] charaNames, System.Action<CharacterID> tapAction)
        {
            // The prefab held a name, a button and a name button a member, and the animator; where none were set they are made here.
            if (characterName == null || characterName.Length == 0) { characterName = Parts<Text>("characterName"); characterButton = Parts<Button>("characterButton"); characterNameButton = Parts<Button>("characterNameButton"); anim = GetComponent<Animator>(); }
            for (int i = 0; i < characterName.Length; i++)
            {
                var characterID = characterIDArray[i];
                characterName[i].text = charaNames[i];
                characterButton[i].onClick.RemoveAllListeners();
                characterButton[i].onClick.AddListener(() => tapAction(characterID));
                characterNameButton[i].onClick.RemoveAllListeners();
                characterNameButton[i].onClick.AddListener(() => tapAction(characterID));
            }
        }
        
        /// <summary>メンバー数の部品を、この子として作る</summary>
        private T[] Parts<T>(string name) where T : Component
        {
            var parts = new T[Team.TeamManager.MemberNum];
            for (int i = 0; i < parts.Length; i++) { parts[i] = new GameObject(name + i, typeof(T)).GetComponent<T>(); parts[i].transform.SetParent(transform, false); }
            return parts;
        }

        /// <summary>
        /// アニメーションを開始させる
        /// </summary>
        public void PlayAnim()
        {
            // The "AnimStart" parameter name must match the Animator controller exactly.
            anim.SetBool("AnimStart", true);
        }

        /// <summary>
        /// アニメーションを停止させる
        /// </summary>
        public void StopAnim()
        {
            anim.SetBool("AnimStart", false);
        }
    }
}
