/*
 * Shows an event ranking list under a row of switching cells, plus four buttons. Initialize builds
 * ten switching cells and returns an observable that emits once isLoadedTitleIcon turns true. That
 * flag is set only by the completion callbacks wired in SetRankingItem. Those run only after
 * SetRankingData or SetKariData has started the scroller, so one of them must run for the
 * observable to fire. SetRankingData asks the server for the player's rank and points and makes a
 * single row from them and the user's own data. The close, point and reward buttons each close the
 * popup and send 1, 2 or 3 on bgp.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections.Generic;

namespace ValdeNor.UI
{
    /// <summary>
    /// 報酬ランキングポップアップのスクリプト
    /// </summary>
    public class EventRankingPopup : PopupBase
    {
        /// <summary>
        /// 閉じるボタン
        /// </summary>
        [SerializeField] Button closeButton;
        /// <summary>
        /// ポイント確認遷移ボタン
        /// </summary>
        [SerializeField] Button eventPointButton;
        /// <summary>
        /// 報酬確認遷移ボタン
        /// </summary>
        [SerializeField] Button rankingRewardButton;
        /// <summary>
        /// ボーダーランキングボタン
        /// </summary>
        [SerializeField] Button borderRankingButton;
        /// <summary>
        /// 獲得ポイントテキスト
        /// </summary>
        [SerializeField] Text pointText;
        /// <summary>
        /// ランキングテキスト
        /// </summary>
        [SerializeField] Text rankingText;
        /// <summary>
        /// ランキング項目リスト
        /// </summary>
        [SerializeField] InfiniteScroll infiniteScroll;
        /// <summary>
        /// データ切り替え項目の親Transform
        /// </summary>
        [SerializeField] Transform switchingContent;
        /// <summary>
        /// データ切り替えプレハブ
        /// </summary>
        [SerializeField] RankingSwitchingCell switchingCell;
        /// <summary>
        /// アイテムにセットするスプライトを格納しているディクショナリ
        /// </summary>
        public Dictionary<int, Sprite> titleIconDictionary = new Dictionary<int, Sprite>();

        /// <summary>
        /// ランキングのデータのクラス
        /// </summary>
        public class RankingData
        {
            /// <summary>
            /// Stores the values as given; the properties cannot be changed afterwards.
            /// </summary>
            public RankingData(int rank, string name, int point, int coachRank, int id)
            {
                Rank = rank;
                PlayerName = name;
                EventPoint = point;
                CoachRank = coachRank;
                TitleId = id;
            }
            /// <summary>
            /// 順位
            /// </summary>
            public int Rank { get; private set; }
            /// <summary>
            /// プレイヤー名
            /// </summary>
            public string PlayerName { get; private set; }
            /// <summary>
            /// イベントポイント
            /// </summary>
            public int EventPoint { get; private set; }
            /// <summary>
            /// プレイヤーランク
            /// </summary>
            public int CoachRank { get; private set; }
            /// <summary>
            /// 称号
            /// </summary>
            public int TitleId { get; private set; }
        }

        /// <summary>
        /// Replaced as a whole by SetKariData or SetRankingData and read by index in
        /// SetRankingItem.
        /// </summary>
        RankingData[] rankingArray;


        /// <summary>
        /// Counts RankingCell completions. When it equals maxCellNumber, isLoadedTitleIcon is set.
        /// </summary>
        int endCount;
        int maxCellNumber;
        bool isLoadedTitleIcon;

        
        /// <summary>
        /// 各ボタンのポップアップを閉じる処理
        /// </summary>
        /// <param name="num"></param>
        private void ClosePopup(int num)
        {
            // Shared by the button handlers. When the close animation completes, num is sent on
            // bgp and bgp is completed.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(num);
                    bgp.OnCompleted();
                }).AddTo(this);
        }
        
        /// <summary>
        /// テスト用のランキングデータの設定
        /// </summary>
        private void SetKariData()
        {
            // Row i gets rank i, the name "No.i", i×100 points, coach rank i and title 2. For
            // example, row 5 is rank 5, "No.5", 500 points.
            int length = 300;
            rankingArray = new RankingData[length];
            for (int i = 0; i < length; i++)
            {
                rankingArray[i] = new RankingData(i, "No." + i, i * 100, i, 2);
            }
            // The smaller of 300 and the scroller's item count, for example 10.
            maxCellNumber = rankingArray.Length > infiniteScroll.instantateItemCount ? infiniteScroll.instantateItemCount : rankingArray.Length;
            // This scroller takes an item count as its range, unlike InfiniteScrollCustom, which
            // takes a pixel height.
            infiniteScroll.SetScrollRange(rankingArray.Length);
            infiniteScroll.Initialize(SetRankingItem, rankingArray.Length);
        }

        /// <summary>
        /// スクロールアイテムに情報をセット
        /// </summary>
        /// <param name="trans">項目の格納先のtransform</param>
        /// <param name="index">項目のインデックス</param>
        private void SetRankingItem(Transform trans, int index)
        {
            // Items past the end of the array, or with a negative index, are hidden.
            if (index < 0 || index >= rankingArray.Length)
            {
                trans.gameObject.SetActive(false);
                return;
            }
            else
            {
                trans.gameObject.SetActive(true);
                RankingCell rankingCell = trans.GetComponent<RankingCell>();
                if (rankingArray.Length > 0)
                {
                    // While the flag is false, each cell gets a callback that counts toward
                    // maxCellNumber. Once it is true, cells get null.
                    if (!isLoadedTitleIcon)
                    {
                        rankingCell.Initialize(this, rankingArray[index], () => {
                            endCount++;
                            if (endCount == maxCellNumber)
                            {
                                isLoadedTitleIcon = true;
                            }
                        });
                    }
                    else
                    {
                        rankingCell.Initialize(this, rankingArray[index], null);
                    }
                }
            }
            
        }

        /// <summary>
        /// データ切り替え項目の初期化
        /// </summary>
        private void SetSwitchingCells()
        {
            // Exactly one of the ten cells, the first, is created with isfirst true.
            bool isfirst = true;
            for (int i = 0; i < 10; i++)
            {
                // Each clone is parented with worldPositionStays false, so it keeps its prefab
                // layout under switchingContent, and is then made active.
                RankingSwitchingCell cell = Instantiate(switchingCell);
                cell.transform.SetParent(switchingContent, false);
                cell.gameObject.SetActive(true);
                // Cell i gets index i and the label "No.i".
                cell.Initialize(this, i, "No." + i, isfirst);
                if (isfirst)
                {
                    isfirst = false;
                }
            }

        }

        /// <summary>
        /// ランキングデータの設定
        /// </summary>
        public void SetRankingData()
        {
            // The player's own row, from the server's ranking answer and the player's data.
            new VELBEVEX.Network.EventRankingRewardList().OnRequestAsObservable<VELBEVEX.Network.EventRankingRewardList>().Subscribe(nwData =>
            {
                // The array always holds one row, so maxCellNumber is at most 1, and the first
                // cell to report sets the loaded flag.
                rankingArray = new[] { new RankingData(nwData.ResponseData.RankOrder, User.UserMaster.UserData.UserName, nwData.ResponseData.EventPoint, User.UserMaster.UserData.Rank, User.UserMaster.UserData.TitleID) };
                maxCellNumber = rankingArray.Length > infiniteScroll.instantateItemCount ? infiniteScroll.instantateItemCount : rankingArray.Length;
                // The range is the row count, here 1.
                infiniteScroll.SetScrollRange(rankingArray.Length);
                infiniteScroll.Initialize(SetRankingItem, rankingArray.Length);
            }).AddTo(this);
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        public IObservable<Unit> Initialize()
        {
            Subject<Unit> closSubject = new Subject<Unit>();
            SetSwitchingCells();

            // Emits once, when the title-icon flag first turns true, then completes. The
            // subscription ends with this object.
            this.ObserveEveryValueChanged(_ => isLoadedTitleIcon)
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
            // Every subscription is tied to this object with AddTo, so each ends when the popup is
            // destroyed.
            closeButton.OnClickAsObservable().Subscribe(OnCloseButtonClick).AddTo(this);
            eventPointButton.OnClickAsObservable().Subscribe(OnEventPointButtonClick).AddTo(this);
            rankingRewardButton.OnClickAsObservable().Subscribe(OnRankingRewardButtonClick).AddTo(this);
            borderRankingButton.OnClickAsObservable().Subscribe(OnBorderRankingButtonClick).AddTo(this);
        }

        /// <summary>
        /// 閉じるボタン押下時の処理
        /// </summary>
        private void OnCloseButtonClick(Unit unit)
        {
            // Code 1 means closed.
            ClosePopup(1);
        }

        /// <summary>
        /// ポイント確認遷移ボタン押下時の処理
        /// </summary>
        private void OnEventPointButtonClick(Unit unit)
        {
            // Code 2 means go to event points.
            ClosePopup(2);
        }

        /// <summary>
        /// 報酬確認遷移ボタン押下時の処理
        /// </summary>
        private void OnRankingRewardButtonClick(Unit unit)
        {
            // Code 3 means go to ranking rewards.
            ClosePopup(3);
        }

        /// <summary>
        /// ボーダーランキングボタン押下時の処理
        /// </summary>
        private static void OnBorderRankingButtonClick(Unit unit)
        {
        }


    }
}
