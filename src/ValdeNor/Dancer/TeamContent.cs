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
