/*
 * Unity component that shows a reward's title and toggles an icon marking it as received, using a
 * text and image assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class RewardTitleBase : MonoBehaviour
    {
        [SerializeField] Text titleText;
        [SerializeField] Image receivedIcon;

        /// <summary>
        /// 報酬名を設定する
        /// </summary>
        public void SetTitleText(string title)
        {
            titleText.text = title;
        }

        public void SetReceivedIcon(bool isActive)
        {
            // With no icon assigned, the call does nothing.
            if(receivedIcon != null)
            {
                receivedIcon.gameObject.SetActive(isActive);
            }
        }
    }
}
