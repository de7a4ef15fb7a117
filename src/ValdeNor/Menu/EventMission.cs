/*
 * Shows an event's mission list. Init requests the event's missions, builds one EventMissionCell
 * per mission and calls base.Init only after every cell reports its reward icon loaded. A single
 * receive in a cell and BulkReceiveMission both lead back here, through CreateMissionCell for
 * follow-up missions or SortMissionList otherwise. Cells are kept ordered by status, then by
 * mission id, and the bulk button is enabled only while some cell is receivable.
 */
using DG.Tweening;
using Game.Require;
using VELBEVEX.Network;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Item;

using ValdeNor.UI;

namespace ValdeNor.Menu
{
    public partial class EventMission : MenuChildScene
    {
        [SerializeField] Image backgroundImage;
        [SerializeField] Button bulkButton;
        [SerializeField] Transform content;
        [SerializeField] EventMissionCell eventMissionCell;
        [SerializeField] Text durationText;

        /// <summary>
        /// Init watches this flag. It turns true once every cell's icon callback has fired, or at
        /// once when there are no missions.
        /// </summary>
        bool isLoadedBGImage;

        List<CommonMission.MissionData> missionList = new List<CommonMission.MissionData>();
        /// <summary>
        /// Holds every cell created, including later follow-up cells. Sorting and the bulk receive
        /// work on this list.
        /// </summary>
        List<EventMissionCell> cellList = new List<EventMissionCell>();

        /// <summary>
        /// Stays 0 when SceneData is missing or is not EventSceneData.
        /// </summary>
        int eventId;

        public override void Init(Action initEndEvent = null)
        {
            SetEventMissionData();

            // ObserveEveryValueChanged checks the flag every frame. The filter and Take(1) make
            // base.Init run exactly once, the first time the flag is true.
            this.ObserveEveryValueChanged(_ => isLoadedBGImage)
                .Where(_flag => _flag is true)
                .Take(1)
                .Subscribe(__ => 
                {
                    base.Init(initEndEvent);
                }).AddTo(this);
        }

        void SetEventMissionData()
        {
            if (SceneData != null && SceneData is EventSceneData eventSceneData)
            {
                eventId = eventSceneData.EventId;
            }

            var nwEventMissionList = new EventMissionList(eventId);
            nwEventMissionList.OnRequestAsObservable<EventMissionList>()
                .Subscribe(nwData =>
                {
                    durationText.text = nwData.ResponseData.Duration;

                    // Sorts by State, then by MissionId, e.g. (state 2, id 5), (1, 9), (1, 3)
                    // becomes (1, 3), (1, 9), (2, 5).
                    missionList = nwData.ResponseData.MissionList
                        .OrderBy(x => x.State)
                        .ThenBy(y => y.MissionId)
                        .ToList();

                }, () => 
                {
                    // Runs in OnCompleted, so the cells are built from the sorted list set in
                    // OnNext.
                    SetUIs();
                    InitMissionCells();
                }).AddTo(this);
            
        }

        /// <summary>
        /// If missionList is empty no callback ever fires, so isLoadedBGImage is set directly and
        /// base.Init still runs.
        /// </summary>
        void InitMissionCells()
        {
            // The callbacks share this counter through the closure. With 3 missions, the flag
            // flips on the third icon callback, whatever order they arrive in.
            int endCount = 0;
            for (int i = 0; i < missionList.Count; i++)
            {
                var _cell = Instantiate(eventMissionCell);
                _cell.gameObject.SetActive(true);
                _cell.transform.SetParent(content, false);

                cellList.Add(_cell);

                _cell.Initialize(this, missionList[i],
                () =>
                {
                        endCount++;

                        if (endCount == missionList.Count)
                        {
                            isLoadedBGImage = true;
                        }
                });
            }

            if (missionList.Count == 0)
            {
                isLoadedBGImage = true;
            }

            // Sets the bulk button's starting state. SortMissionList re-evaluates it after each
            // receive.
            var hasReceiveCount = cellList.Any(x => x.MissionStatus == (int)MissionStatus.Receive);

            bulkButton.interactable = hasReceiveCount;
        }

        /// <summary>
        /// Sends the ids of all receivable cells in one request. The response marks those cells
        /// received and builds the rewards. On completion, either follow-up cells are added, which
        /// sort once their icons load, or the list is sorted at once; then the reward popup opens.
        /// </summary>
        void BulkReceiveMission()
        {
            // ミッションセルリストからステータスが受取可能だったものを抽出
            var _receiveArray = cellList.Where(x => x.MissionStatus == (int)MissionStatus.Receive).ToArray();

            // ミッションIDをリストにして、配列に変換
            var _missionIdArray = _receiveArray.Select(y => y.MissionId).ToArray();

            // Declared outside the callbacks so OnCompleted can read what OnNext filled in.
            RewardData[] _rewardArray = null;
            CommonMission.MissionData[] missionArray = null;

            var nwBulkReceive = new EventMissionBulkReceive(_missionIdArray);
            nwBulkReceive.OnRequestAsObservable<EventMissionBulkReceive>()
                .Subscribe(nwData =>
                {
                    // A null or empty next-mission list leaves missionArray null, which leads to
                    // the plain sort path.
                    if (nwData.ResponseData.NextMissionList != null && nwData.ResponseData.NextMissionList.Length > 0)
                    {
                        missionArray = new CommonMission.MissionData[nwData.ResponseData.NextMissionList.Length];
                        
                        for (int i = 0; i < nwData.ResponseData.NextMissionList.Length; i++)
                        {
                            missionArray[i] = nwData.ResponseData.NextMissionList[i];
                        }
                    }

                    for (int i = 0; i < _receiveArray.Length; i++)
                    {
                        // ChangeReceive sets each cell's status to End, so these cells no longer
                        // count as receivable when the bulk button is re-evaluated.
                        _receiveArray[i].ChangeReceive(nwData.ResponseData.ReceiveDate);
                    }

                    // 報酬データを作成
                    _rewardArray = new RewardData[nwData.ResponseData.MissionRewardList.Length];

                    for (int i = 0; i < nwData.ResponseData.MissionRewardList.Length; i++)
                    {
                        _rewardArray[i] = new RewardData(nwData.ResponseData.MissionRewardList[i]);
                    }

                }, () => 
                {
                    if(missionArray != null && missionArray.Length > 0)
                    {
                        CreateMissionCell(missionArray);
                    }
                    else
                    {
                        SortMissionList();
                    }

                    // The popup opens right away and does not wait for new cells' icons to finish.
                    DontDestroy<PopupManager>.Instance.OpenRewardPopup(_rewardArray, string.Empty);
                }).AddTo(this);
        }

        /// <summary>
        /// Appends one cell per mission and delays sorting until all their icons have loaded. With
        /// an empty array, no cell is made and no sort runs.
        /// </summary>
        public void CreateMissionCell(CommonMission.MissionData[] datas)
        {
            // Each call has its own counter, so overlapping calls from different cells count
            // separately.
            int endCount = 0;

            for (int i = 0; i < datas.Length; i++)
            {
                var _cell = Instantiate(eventMissionCell);
                _cell.gameObject.SetActive(true);
                _cell.transform.SetParent(content, false);

                cellList.Add(_cell);

                _cell.Initialize(this, datas[i], () => {
                    endCount++;

                    if(endCount == datas.Length)
                    {
                        SortMissionList();
                    }
                });
            }
        }

        public void SortMissionList()
        {
            var _outputList = cellList
                .OrderBy(x => x.MissionStatus)
                .ThenBy(y => y.MissionId)
                .ToList();

            for (int i = 0; i < _outputList.Count; i++)
            {
                // Sibling order under content sets the display order, so position i in the sorted
                // list becomes child i.
                _outputList[i].transform.SetSiblingIndex(i);
            }

            var hasReceiveCount = _outputList.Any(x => x.MissionStatus == (int)MissionStatus.Receive);

            bulkButton.interactable = hasReceiveCount;
        }
    }
}
