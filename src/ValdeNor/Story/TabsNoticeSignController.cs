/*
 * Shows or hides the unread badge on each story tab from the flags in UnreadData; there is no
 * badge for the still tab.
 */
using UnityEngine;

namespace ValdeNor.Story
{
    public class TabsNoticeSignController : MonoBehaviour
    {
        [SerializeField] GameObject mainTabNotice;
        [SerializeField] GameObject killerTrickTabNotice;
        [SerializeField] GameObject soulLinkTabNotice;
        [SerializeField] GameObject cardTabNotice;
        [SerializeField] GameObject eventTabNotice;

        /// <summary>
        /// Each flag drives exactly one badge, so every badge is set on every call.
        /// </summary>
        public void SetActiveNotices(UnreadData unreadData)
        {
            mainTabNotice.SetActive(unreadData.MainNotice);
            killerTrickTabNotice.SetActive(unreadData.KillerTrickNotice);
            soulLinkTabNotice.SetActive(unreadData.SoulLinkNotice);
            cardTabNotice.SetActive(unreadData.CardNotice);
            eventTabNotice.SetActive(unreadData.EventNotice);
        }
    }
}
