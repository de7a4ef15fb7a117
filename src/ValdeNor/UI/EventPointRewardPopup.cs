/*
 * Builds a scrollable list of event-point reward tiers from a server response and reports when the
 * first visible rows have finished loading. Initialize stores the response, fills the point text
 * and shows or hides the ranking button. SetRewardData turns each tier into a PointRewardData,
 * sums the total content height and starts InfiniteScrollCustom with SetRewardItem as the cell
 * callback. Each row is filled by EventRewardBase, which reports back when its reward cells are
 * done. When maxCellNumber rows have reported, isLoadedItemIcon turns true, and the observable
 * from Initialize emits once. The close and ranking handlers play the close animation and then
 * send 1 or 2 on bgp.
 */
using UnityEngine;
using UnityEngine.UI;
using static VELBEVEX.Network.EventPointRewardList.ResponseBody;
using UniRx;
using System.Collections.Generic;
using System;
using VELBEVEX.Network.Common;

namespace ValdeNor.UI
{
    /// <summary>
    /// イベントポイント報酬リストを管理するポップアップスクリプト
    /// </summary>
    public class EventPointRewardPopup : PopupBase
    {
        /// <summary>
        /// 閉じるボタン
        /// </summary>
        [SerializeField] Button closeButton;
        /// <summary>
        /// ランキング確認に移るボタン
        /// </summary>
        [SerializeField] Button rankingButton;
        /// <summary>
        /// 報酬項目リスト
        /// </summary>
        [SerializeField] InfiniteScrollCustom infiniteScrollCustom;
        /// <summary>
        /// 獲得報酬条件値(イベントポイント)テキスト
        /// </summary>
        [SerializeField] Text pointText;
        /// <summary>
        /// ポイント項目ベース用のRectTransform
        /// </summary>
        [SerializeField] RectTransform baseRT;
        /// <summary>
        /// 報酬アイテム用のRectTransform
        /// </summary>
        [SerializeField] RectTransform cellRT;

        /// <summary>
        /// One entry per reward tier. It is rebuilt by SetRewardData and read by index in
        /// SetRewardItem.
        /// </summary>
        PointRewardData[] pointRewardArray;

        VELBEVEX.Network.EventPointRewardList.ResponseBody.BasicData data;

        /// <summary>
        /// アイテムにセットするスプライト
        /// </summary>
        public Dictionary<KeyValuePair<int, int>, Sprite> iconDictionary = new Dictionary<KeyValuePair<int, int>, Sprite>();

        /// <summary>
        /// Turns true once endCount reaches maxCellNumber; the observable from Initialize waits on
        /// this flag.
        /// </summary>
        bool isLoadedItemIcon;
        /// <summary>
        /// Counts rows whose reward cells have all reported. SetRewardData resets it to zero before
        /// the list is rebuilt.
        /// </summary>
        int endCount;
        int maxCellNumber;
        
        /// <summary>
        /// Tier data for one list row. The constructor builds a new RewardData from each network
        /// reward, so a null reward array would throw.
        /// </summary>
        public class PointRewardData
        {
            public PointRewardData(int point, bool isReceived, VELBEVEX.Network.Common.RewardData[] datas)
            {
                RequiredPoint = point;
                IsReceivedReward = isReceived;
                RewardDatas = new RewardData[datas.Length];
                for (int i = 0;i<datas.Length;i++)
                {
                    RewardDatas[i] = new RewardData(datas[i]);
                }
            }
            public int RequiredPoint { get; private set; }

            public bool IsReceivedReward { get; private set; }

            public RewardData[] RewardDatas { get; private set; }
        }

        /// <summary>
        /// スクロールアイテムに情報をセット
        /// </summary>
        /// <param name="trans">項目の格納先のtransform</param>
        /// <param name="index">項目のインデックス</param>
        private void SetRewardItem(Transform trans, int index)
        {
            // Scroll items whose index falls outside the tier array are hidden instead of filled.
            if (index < 0 || index >= pointRewardArray.Length)
            {
                trans.gameObject.SetActive(false);
                return;
            }
            else
            {
                trans.gameObject.SetActive(true);
                EventRewardBase rewardBase = trans.GetComponent<EventRewardBase>();
                if (pointRewardArray.Length > 0)
                {
                    // Until the flag is set, each filled row gets a completion callback. With 20
                    // tiers and an instantateItemCount of 8, maxCellNumber is 8, so the eighth row
                    // to finish sets the flag. After that, rows are filled with no callback.
                    if (!isLoadedItemIcon)
                    {
                        rewardBase.Initialize(this, pointRewardArray[index], baseRT, cellRT, () => {
                            endCount++;
                            if (maxCellNumber == endCount)
                            {
                                isLoadedItemIcon = true;
                            }
                        });
                    }
                    else
                    {
                        rewardBase.Initialize(this, pointRewardArray[index], baseRT, cellRT);
                    }
                }
            }

        }

        /// <summary>
        /// 報酬データの整理
        /// </summary>
        private void SetRewardData(VELBEVEX.Network.EventPointRewardList.ResponseBody.BasicData data)
        {

            // Restarts the completion count so a rebuilt list can set the loaded flag again.
            endCount = 0;
            float size = 0;
            int length = data.PointRewardList.Length;
            pointRewardArray = new PointRewardData[length];
            for (int i = 0; i < length; i++)
            {
                pointRewardArray[i] = new PointRewardData(data.PointRewardList[i].RequiredPoint,data.PointRewardList[i].IsReceivedReward, data.PointRewardList[i].RewardList);
                // Each tier adds its header height plus one cell height per reward, with spacing
                // only between tiers. For example, header 100, cell 80, spacing 10, and two tiers
                // with 3 and 1 rewards: 100+240+10+100+80 = 530.
                size += baseRT.sizeDelta.y;
                size += cellRT.sizeDelta.y * data.PointRewardList[i].RewardList.Length;
                if (i != length - 1)
                {
                    size += infiniteScrollCustom.cellSpacing;
                }
            }
            // The smaller of the tier count and the scroller's item count. With no tiers this is
            // 0, no row ever reports, and the loaded flag stays false.
            maxCellNumber = pointRewardArray.Length > infiniteScrollCustom.instantateItemCount ? infiniteScrollCustom.instantateItemCount : pointRewardArray.Length;
            // The scroll range is a pixel height here: the sum built above.
            infiniteScrollCustom.SetScrollRange(size);
            infiniteScrollCustom.Initialize(SetRewardItem, pointRewardArray.Length);

        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> Initialize(VELBEVEX.Network.EventPointRewardList.ResponseBody.BasicData data,bool isActive = false)
        {
            Subject<Unit> closSubject = new Subject<Unit>();
            this.data = data;

            // For example, 1500 points shows as "1500 Pt".
            pointText.text = string.Format("{0} Pt", this.data.EventPoint);
            // The ranking button is shown only when isActive is true; the default hides it.
            rankingButton.gameObject.SetActive(isActive);

            SetRewardData(this.data);

            // The flag is checked every frame. The first true value emits once and completes the
            // subject, and the subscription ends with this object.
            this.ObserveEveryValueChanged(_ => isLoadedItemIcon)
                .Where(_flag => _flag)
                .Take(1)
                .Subscribe(__ =>
                {
                    closSubject.OnNext(Unit.Default);
                    closSubject.OnCompleted();
                }).AddTo(this);

            // Callers get only the observable side, so they cannot push values into the subject.
            return closSubject.AsObservable();
        }

        /// <summary>
        /// 閉じるボタン押下時の処理
        /// </summary>
        private void OnCloseButtonClick(Unit unit)
        {
            // After the close animation ends, bgp gets 1 and is completed.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                }).AddTo(this);
        }

        /// <summary>
        /// ランキングボタン押下時の処理
        /// </summary>
        private void OnRankingButtonClick(Unit unit)
        {
            // Same as closing, but sends 2 so the caller can tell the ranking button was pressed.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(2);
                    bgp.OnCompleted();
                }).AddTo(this);
        }


    }
}
