/*
 * Shortcut button for a skill tree that shows a tree icon and an "open/total" panel count. On each
 * request it hands out the next panel ID from its list in round-robin order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

namespace ValdeNor.SkillTree
{
    /// <summary>
    /// ショートカットのコンテンツクラスです
    /// </summary>
    public class ShortcutContent : MonoBehaviour
    {
        [SerializeField]
        private Button nodeButton = default;
        [SerializeField]
        private Image icon = default;
        [SerializeField]
        private Text countText = default;

        /// <summary>
        /// Cursor into panelIDList for the next GetPanelID call; it is reset to 0 whenever a new
        /// list is set.
        /// </summary>
        private int currentIndex = default;
        private List<ShortcutPanelInfo> panelIDList = new List<ShortcutPanelInfo>();

        /// <summary>
        /// ショートカットのデータを設定します。
        /// </summary>
        /// <param name="infoList">パネル一覧</param>
        /// <param name="treeIcon">ツリーのアイコンのスプライト</param>
        public void SetShortcut(List<ShortcutPanelInfo> infoList, Sprite treeIcon)
        {
            icon.sprite = treeIcon;
            // The caller's list object is kept rather than copied, so when OnDestroy clears it,
            // the caller's list is emptied as well.
            panelIDList = infoList;
            currentIndex = 0;
            int openCount = 0;
            for (int i = 0; i < panelIDList.Count; i++)
            {
                if (panelIDList[i].IsOpen)
                {
                    openCount++;
                }
            }
            // For example, five panels of which two are open show "2/5".
            countText.text = string.Format("{0}/{1}", openCount, panelIDList.Count);
        }

        /// <summary>
        /// ショートカットのクリック
        /// </summary>
        public System.IObservable<Unit> OnClick()
        {
            return nodeButton.OnClickAsObservable();
        }

        /// <summary>
        /// 表示するパネルIDを取得する。
        /// </summary>
        /// <returns>パネルID</returns>
        public int GetPanelID()
        {
            // Every entry is returned in turn whether it is open or not, and an empty list throws
            // here; with three entries, successive calls return indexes 0, 1, 2, then 0 again.
            var panelID = panelIDList[currentIndex].PanelID;
            currentIndex++;
            if (currentIndex >= panelIDList.Count)
            {
                currentIndex = 0;
            }
            return panelID;
        }

        private void OnDestroy()
        {
            panelIDList.Clear();
            panelIDList = null;
        }
    }
}
