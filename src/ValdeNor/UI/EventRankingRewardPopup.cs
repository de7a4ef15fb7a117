/*
 * Lists rewards for each ranking bracket from a server response. Initialize stores the response
 * and calls SetRewardData. SetRewardData writes the player's points and rank, turns each bracket
 * into a RankingRewardData, sums the content height and starts InfiniteScrollCustom with
 * SetRewardItem. Rows report through EventRewardBase. When maxCellNumber have reported,
 * isLoadedItemIcon turns true and the observable from Initialize emits once. SetRewardDataKari and
 * SetRewardItemKari build eight rows with random reward counts through numDic. The three buttons
 * close the popup and send 1, 2 or 3 on bgp.
 */
using UnityEngine;
using UnityEngine.UI;
using static VELBEVEX.Network.EventRankingRewardList;
using static VELBEVEX.Network.EventRankingRewardList.ResponseBody;
using UniRx;
using System.Collections.Generic;
using System;
using VELBEVEX.Network.Common;

namespace ValdeNor.UI
{
    /// <summary>
    /// イベント報酬ランキングポップアップを管理するスクリプト
    /// </summary>
    public class EventRankingRewardPopup : PopupBase
    {
        /// <summary>
        /// 閉じるボタン
        /// </summary>
        [SerializeField] Button closeButton;
        /// <summary>
        /// イベントポイント確認遷移ボタン
        /// </summary>
        [SerializeField] Button pointRewardButton;
        /// <summary>
        /// 報酬ランキングボタン
        /// </summary>
        [SerializeField] Button rankingButton;
        /// <summary>
        /// 獲得イベントポイントテキスト
        /// </summary>
        [SerializeField] Text pointText;
        /// <summary>
        /// 獲得ランキングテキスト
        /// </summary>
        [SerializeField] Text rankingText;

        /// <summary>
        /// 報酬項目リスト
        /// </summary>
        [SerializeField] InfiniteScrollCustom infiniteScrollCustom;
        /// <summary>
        /// 本来ベースにする報酬ランキングポップアップ項目のスクリプト
        /// </summary>
        [SerializeField] EventRewardBase rewardBase;
        /// <summary>
        /// 報酬項目ベース用のRectTransform
        /// </summary>
        [SerializeField] RectTransform baseRT;
        /// <summary>
        /// 報酬アイテム用のRectTransform
        /// </summary>
        [SerializeField] RectTransform cellRT;

        /// <summary>
        /// Set by Initialize before SetRewardData reads it; SetRewardData needs it to be set first.
        /// </summary>
        VELBEVEX.Network.EventRankingRewardList.ResponseBody.BasicData data;

        /// <summary>
        /// アイテムにセットするスプライトを格納しているディクショナリ
        /// </summary>
        public Dictionary<int, Sprite> iconDictionary = new Dictionary<int, Sprite>();

        /// <summary>
        /// Set once endCount equals maxCellNumber; watched by the observable from Initialize.
        /// </summary>
        bool isLoadedItemIcon;

        /// <summary>
        /// One entry per ranking bracket, rebuilt by SetRewardData.
        /// </summary>
        RankingRewardData[] rankingRewardArray;
        int endCount;
        int maxCellNumber;


        /// <summary>
        /// Maps row index to a random reward count. SetRewardDataKari adds keys 0–7 with Add, so a
        /// second run on the same instance throws on the existing keys.
        /// </summary>
        private Dictionary<int, int> numDic = new Dictionary<int, int>();

        /// <summary>
        /// 報酬ランキングデータのクラス
        /// </summary>
        public class RankingRewardData
        {
            /// <summary>
            /// Rank is kept as the server's text, so EventRewardBase shows it as the title
            /// unchanged.
            /// </summary>
            public RankingRewardData(string rank, VELBEVEX.Network.Common.RewardData[] datas)
            {
                Rank = rank;
                RewardDatas = new RewardData[datas.Length];
                for(int i = 0; i < datas.Length; i++)
                {
                    RewardDatas[i] = new RewardData(datas[i]);
                }
            }
            /// <summary>
            /// 順位
            /// </summary>
            public string Rank { get; private set; }

            public RewardData[] RewardDatas { get; private set; }
            
        }

        /// <summary>
        /// 送信する報酬データの設定
        /// </summary>
        private void SetRewardDataKari()
        {
            int count = 8;
            float size = 0;
            for (int i = 0; i < count; i++)
            {

                // The int overload of Random.Range excludes the upper bound, so each row gets 1 to
                // 4 cells.
                int num = UnityEngine.Random.Range(1, 5);
                numDic.Add(i, num);
                // Same height sum as SetRewardData. For example, header 100, cell 80 and num 3 add
                // 340, plus spacing on every row but the last.
                size += baseRT.sizeDelta.y;
                size += cellRT.sizeDelta.y * num;
                if (i != count - 1)
                {
                    size += infiniteScrollCustom.cellSpacing;
                }
            }
            infiniteScrollCustom.SetScrollRange(size);
            infiniteScrollCustom.Initialize(SetRewardItemKari, count);

        }

        /// <summary>
        /// スクロールアイテムに情報をセット
        /// </summary>
        /// <param name="trans">項目の格納先のtransform</param>
        /// <param name="index">項目のインデックス</param>
        private void SetRewardItemKari(Transform trans, int index)
        {
            // The bound is the dictionary's size, 8 after SetRewardDataKari.
            if (index < 0 || index >= numDic.Count)
            {
                trans.gameObject.SetActive(false);
                return;
            }
            else
            {
                trans.gameObject.SetActive(true);
                EventRewardBase rewardBase = trans.GetComponent<EventRewardBase>();
                if (numDic.Count > 0)
                {
                    // Uses the count-only overload, which builds that many empty reward cells
                    // under a sample header.
                    rewardBase.Initialize(numDic[index]);
                }
            }

        }

        /// <summary>
        /// スクロールアイテムに情報をセット
        /// </summary>
        /// <param name="trans">項目の格納先のtransform</param>
        /// <param name="index">項目のインデックス</param>
        private void SetRewardItem(Transform trans, int index)
        {
            // Hides items whose index is outside the bracket array.
            if (index < 0 || index >= rankingRewardArray.Length)
            {
                trans.gameObject.SetActive(false);
                return;
            }
            else
            {
                trans.gameObject.SetActive(true);
                EventRewardBase rewardBase = trans.GetComponent<EventRewardBase>();
                if (rankingRewardArray.Length > 0)
                {
                    // Rows filled before the flag is set carry a callback. The maxCellNumber-th
                    // completion sets the flag.
                    if (!isLoadedItemIcon)
                    {
                        rewardBase.Initialize(this, rankingRewardArray[index], baseRT, cellRT, () => {
                            endCount++;
                            if (maxCellNumber == endCount)
                            {
                                isLoadedItemIcon = true;
                            }
                        });
                    }
                    else
                    {
                        rewardBase.Initialize(this, rankingRewardArray[index], baseRT, cellRT);
                    }
                }
            }

        }

        /// <summary>
        /// 報酬データの整理
        /// </summary>
        private void SetRewardData()
        {
            // For example, 1200 points and rank 12 show as "1200 Pt" and "12 位".
            pointText.text = string.Format("{0} Pt", data.EventPoint);
            rankingText.text = string.Format("{0} 位", data.RankOrder);

            // Reset so the completion count starts fresh for the new list.
            endCount = 0;
            float size = 0;
            int length = data.RankingRewardList.Length;
            rankingRewardArray = new RankingRewardData[length];
            for (int i = 0; i < length; i++)
            {
                rankingRewardArray[i] = new RankingRewardData(data.RankingRewardList[i].RewardOrder, data.RankingRewardList[i].RewardList);
                // The content height adds each bracket's header and its cells, with spacing
                // between brackets but not after the last.
                size += baseRT.sizeDelta.y;
                size += cellRT.sizeDelta.y * data.RankingRewardList[i].RewardList.Length;
                if (i != length - 1)
                {
                    size += infiniteScrollCustom.cellSpacing;
                }
            }
            // The smaller of the bracket count and the scroller's item count. With no brackets
            // this is 0, and the loaded flag never turns true.
            maxCellNumber = rankingRewardArray.Length > infiniteScrollCustom.instantateItemCount ? infiniteScrollCustom.instantateItemCount : rankingRewardArray.Length;
            infiniteScrollCustom.SetScrollRange(size);
            infiniteScrollCustom.Initialize(SetRewardItem, rankingRewardArray.Length);

        }

        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> Initialize(VELBEVEX.Network.EventRankingRewardList.ResponseBody.BasicData data)
        {
            Subject<Unit> closSubject = new Subject<Unit>();
            this.data = data;

            SetRewardData();

            // Checked every frame. The first true value emits once and completes the subject.
            this.ObserveEveryValueChanged(_ => isLoadedItemIcon)
                .Where(_flag => _flag)
                .Take(1)
                .Subscribe(__ =>
                {
                    closSubject.OnNext(Unit.Default);
                    closSubject.OnCompleted();
                }).AddTo(this);

            return closSubject.AsObservable();
        }

        /// <summary>The buttons, as the scene joined them.</summary>
        protected override void InitializeUI()
        {
            // Subscriptions end with this object through AddTo.
            closeButton.OnClickAsObservable().Subscribe(OnCloseButtonClick).AddTo(this);
            pointRewardButton.OnClickAsObservable().Subscribe(OnPointRewardButtonClick).AddTo(this);
            rankingButton.OnClickAsObservable().Subscribe(OnRankingButtonClick).AddTo(this);
        }

        /// <summary>
        /// 閉じるボタン押下時の処理
        /// </summary>
        private void OnCloseButtonClick(Unit unit)
        {
            // After the close animation, bgp gets 1 (closed) and is completed.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                }).AddTo(this);
        }

        /// <summary>
        /// イベントポイント確認遷移ボタン押下時の処理
        /// </summary>
        private void OnPointRewardButtonClick(Unit unit)
        {
            // Sends 2, for the event-point view.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(2);
                    bgp.OnCompleted();
                }).AddTo(this);
        }

        /// <summary>
        /// 報酬ランキングボタン押下時の処理
        /// </summary>
        private void OnRankingButtonClick(Unit unit)
        {
            // Sends 3, for the ranking view.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(3);
                    bgp.OnCompleted();
                }).AddTo(this);
        }


    }
}
