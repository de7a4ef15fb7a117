/*
 * Shows one row of the event mission list. Initialize copies a mission's id, text, progress and
 * status into the UI, subscribes the receive button and requests the reward icon, forwarding
 * endAction as the icon-load callback. ReceiveMission claims this mission from the server and
 * marks the row received. On completion, it tells the owning EventMission to add a follow-up cell
 * or just re-sort, then shows the reward popup. ChangeReceive is shared with the owner's bulk
 * path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;
using VELBEVEX.Network;
using UniRx;
using Game.Require;

namespace ValdeNor.UI
{
    using MissionState = MissionStatus;

    public class EventMissionCell : MonoBehaviour
    {
        [SerializeField] Text missionText;
        [SerializeField] Text itemCountText;
        [SerializeField] Button receiveButton;
        [SerializeField] GameObject receivedObj;
        [SerializeField] GameObject challengingImageObj;
        [SerializeField] Image filledImage;
        [SerializeField] Text achievementText;

        [SerializeField] GameObject dateFieldObj;
        [SerializeField] Text achievementDateText;
        [SerializeField] Transform itemParent;

        [SerializeField] Image leftBG;
        [SerializeField] Color receivedLeftBGColor;

        public int MissionId { get; private set; }

        /// <summary>
        /// Stored as an int and cast to the aliased MissionState enum. The owner reads it for
        /// sorting and for the bulk-receive check.
        /// </summary>
        public int MissionStatus { get; private set; }
        
        /// <summary>
        /// Owner used for the callbacks after a receive.
        /// </summary>
        Menu.EventMission eventMission;
        CommonMission.MissionData missionData;

        public void Initialize(Menu.EventMission eventMission, CommonMission.MissionData data, Action endAction = null)
        {
            this.eventMission = eventMission;
            this.missionData = data;

            MissionId = data.MissionId;
            missionText.text = data.MissionDescription;
            MissionStatus = data.State;

            itemCountText.text = data.MissionReward.ItemCount.ToString();

            achievementText.text = $"{data.AchievementNum} / {data.MaxAchievementNum}";
            // For example, 3 of 10 gives a fill of 0.3. A max of 0 makes the float division give
            // NaN or infinity rather than throw.
            filledImage.fillAmount = (float)data.AchievementNum / (float)data.MaxAchievementNum;

            SetCellStatus(MissionStatus);
            // Clicks call ReceiveMission, and the subscription lasts as long as this cell.
            receiveButton.OnClickAsObservable().Subscribe(_ => ReceiveMission()).AddTo(this);

            // endAction is the owner's counter callback, so the owner learns when this cell's icon
            // is ready.
            ItemManager.Instance.CreateItemImage(
                data.MissionReward.ItemId,
                itemParent,
                ItemManager.Instance.GetIconSize(ItemIconSize.Small),
                (ValdeNor.Item.ItemType)data.MissionReward.ItemType,
                endAction
                );
        }

        void SetCellStatus(int state)
        {
            // Receive enables the button, Challenging shows the challenging image, and End applies
            // the received look with the stored achievement date. Any other value changes nothing
            // here.
            var _status = (MissionState)state;

            if(_status == MissionState.Receive)
            {
                receiveButton.interactable = true;
            }
            // NOTE: 受取済みか、未達成のみの２種
            else if(_status == MissionState.Challenging)
            {
                challengingImageObj.SetActive(true);
                receiveButton.interactable = false;
            }
            else if(_status == MissionState.End)
            {
                ChangeReceive(missionData.AchievementDate);
            }
        }

        /// <summary>
        /// Used both on setup for missions already ended and after a successful receive. Setting
        /// the status to End makes the owner's sort and bulk check treat the cell as received.
        /// </summary>
        public void ChangeReceive(string dateStr)
        {
            dateFieldObj.SetActive(true);
            achievementDateText.text = dateStr;

            receiveButton.gameObject.SetActive(false);
            receivedObj.SetActive(true);

            // NOTE: 受取済みの色にする
            leftBG.color = receivedLeftBGColor;

            MissionStatus = (int)MissionState.End;
        }

        void ReceiveMission()
        {
            // A one-element array so it can be passed straight to CreateMissionCell. The slot
            // stays null when there is no next mission.
            CommonMission.MissionData[] _missionDatas = new CommonMission.MissionData[1];
            RewardData rewardData = null;

            var nwMissionReceive = new EventMissionReceive(MissionId);
            nwMissionReceive.OnRequestAsObservable<EventMissionReceive>()
                .Subscribe(nwData =>
                {
                    ChangeReceive(nwData.ResponseData.ReceiveDate);

                    rewardData = new RewardData(nwData.ResponseData.MissionReward); 

                    // A next mission with id 0 counts as none.
                    if (nwData.ResponseData.NextMission != null && nwData.ResponseData.NextMission.MissionId != 0)
                    {
                        _missionDatas[0] = nwData.ResponseData.NextMission;
                    }
                }, () => 
                {
                    // ミッション発生のためのデータが残留しているなら、そのディメンションを作成
                    if(_missionDatas[0] != null && _missionDatas[0].MissionId != 0)
                    {
                        eventMission.CreateMissionCell(_missionDatas);
                    }
                    // そうでないのならば、ソートを行う
                    else
                    {
                        eventMission.SortMissionList();
                    }

                    // Opens right after the cell creation or sort has been started.
                    DontDestroy<PopupManager>.Instance.OpenRewardPopup(rewardData, string.Empty);
                }).AddTo(this);
        }
    }
}
