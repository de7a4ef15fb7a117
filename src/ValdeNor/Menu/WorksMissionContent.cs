/*
 * Fills one mission row with its description, reward count and reward item image, and shows the
 * check mark according to the mission state.
 */
using VELBEVEX;
using static VELBEVEX.Network.CommonMission;
using ValdeNor.Item;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    /// <summary>
    /// ミッションの内容を表示する
    /// </summary>
    public class WorksMissionContent : MonoBehaviour
    {
        // 達成済み表示
        [SerializeField]
        private Image checkMark;

        // 内容
        [SerializeField]
        private Text description;

        // アイテム表示用
        [SerializeField]
        private Transform itemParent = null;

        // アイテム数
        [SerializeField]
        private Text itemCountText = null;

        /// <summary>
        /// Size handed to CreateItemImage for the reward image.
        /// </summary>
        private Vector2 itemSize = new Vector2(50, 50);

        public void Set(MissionData data, System.Action endAction = null)
        {
            if (data == null)
            {
                return;
            }

            // The check mark is shown for every State except 2.
            checkMark.gameObject.SetActive(data.State != 2);
            description.text = data.MissionDescription;
            itemCountText.text = data.MissionReward.ItemCount.ToString();

            // endAction goes to CreateItemImage; when data is null the method returns early and
            // never calls it.
            ItemManager.Instance.CreateItemImage(data.MissionReward.ItemId, itemParent, itemSize, (ItemType)data.MissionReward.ItemType, endAction);
        }
    }
}
