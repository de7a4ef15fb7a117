/*
 * Turns one dance-result response into the model the result screen reads: rank experience before
 * and after, score rank, win flag, reward arrays, per-card experience and level-ups, soul-link
 * progress and level-ups, and any unlocked short story. Each "before" value comes from local state
 * (UserMaster.UserData, TeamManager's current team, CharacterManager soul links), while each
 * "after" value comes from the response, so a level-up is found by comparing the two. RankUpData,
 * CardLevelUpData and SoulLinkLevelUpData are the small records that ResultPopup's Initialize
 * overloads display. The second constructor differs by computing the score rank from score and
 * difficulty.
 */
using System.Collections.Generic;
using ValdeNor.Card;
using ValdeNor.Character;
using ValdeNor.Team;
using ValdeNor.UI;
using ValdeNor.User;
using BasicData = VELBEVEX.Network.DanceResult.ResponseBody.BasicData;


namespace ValdeNor.Menu
{
    /// <summary>
    /// It is built once per result, and optional sections stay null when the response lacks them,
    /// so readers of GetItemArray, MainStoryRewards, SoulLinkStoryRewards, WorksMissionRewards,
    /// GetCardData, ResulSoulLinkList, RankUpData and both level-up lists have to handle null.
    /// </summary>
    public class BridgeResultData
    {
        /// <summary>
        /// Use this constructor when the server supplies ScoreRank, the win flag, the full-combo
        /// flag and LimitBoostRate. It has to run before local user, team and soul-link data take
        /// on this result's values; otherwise each before value already equals its after value and
        /// no level-up records are made.
        /// </summary>
        public BridgeResultData(BasicData data)
        {
            // Only this constructor sets LimitBoostRate; the other leaves it 0.
            LimitBoostRate = data.LimitBoostRate;

            //スコアランク
            ScoreRank = data.ScoreRank;

            //勝敗結果
            IsWin = data.WinningOrLosing;

            //フルコンボフラグ
            IsFullCombo = data.IsFullCombo;

            //獲得ランク経験値
            GetExp = data.GetRankExp;

            //リザルト後のランク
            AfterRank = data.AfterRank;

            //リザルト後の経験値
            AfterExp = data.AfterRankExp;

            //リザルト後のランクにおける最大値
            AfterMaxExp = data.RankExpList[data.RankExpList.Length - 1].NeedExp;

            // AfterMaxExp above indexes the last RankExpList entry, so RankExpList must hold at
            // least one entry. ExpTable keeps every entry as a (Rank, NeedExp) pair in response
            // order; for example, entries {3,500} and {4,800} give AfterMaxExp 800 and two pairs.
            ExpTable = new List<KeyValuePair<int, int>>(data.RankExpList.Length);
            for (int i = 0; i < data.RankExpList.Length; i++)
            {
                ExpTable.Add(new KeyValuePair<int, int>(data.RankExpList[i].Rank, data.RankExpList[i].NeedExp));
            }

            //リザルト前のランク
            BeforeRank = UserMaster.UserData.Rank;

            //リザルト前の経験値
            BeforeExp = UserMaster.UserData.NextExp;
            // BeforeExp and BeforeMaxExp are the user's NextExp and NextMaxExp as they stand when
            // the constructor runs.
            BeforeMaxExp = UserMaster.UserData.NextMaxExp;

            //ランクアップしているか？
            if (UserMaster.UserData.Rank < data.AfterRank)
            {
                // A RankUpData is created only when the local rank is below the response's
                // AfterRank; an equal or higher local rank leaves RankUpData null.
                RankUpData = new RankUpData(UserMaster.UserData.Rank, data.AfterRank);
            }

            //特殊ダンス
            if (data.MainStoryRewardList != null && data.MainStoryRewardList.Length > 0)
            {
                // Reward arrays are allocated only for non-null, non-empty lists, so an empty list
                // in the response leaves the property null rather than a zero-length array.
                MainStoryRewards = new RewardData[data.MainStoryRewardList.Length];

                for (int i = 0; i < data.MainStoryRewardList.Length; i++)
                {
                    MainStoryRewards[i] = new RewardData(data.MainStoryRewardList[i]);
                }
            }

            //アイテム情報
            if (data.ResultItemList != null && data.ResultItemList.Length > 0)
            {
                GetItemArray = new RewardData[data.ResultItemList.Length];
                for (int i = 0; i < GetItemArray.Length; i++)
                {
                    GetItemArray[i] = new RewardData(data.ResultItemList[i]);
                }
            }
            //カード
            if (data.AfterCardList != null)
            {
                // Unlike the reward arrays, these are created whenever AfterCardList is non-null,
                // so an empty AfterCardList gives an empty level-up list and a zero-length
                // GetCardData array.
                CardLevelUpDataList = new List<CardLevelUpData>();

                GetCardData = new GetCardData[data.AfterCardList.Length];
                for (int i = 0; i < data.AfterCardList.Length; i++)
                {
                    GetCardData[i] = new GetCardData();
                    // Cards are matched by index: entry i of AfterCardList is paired with dancer i
                    // of the current team. Both must therefore be in the same order, and the team
                    // must have at least as many dancers as the response has cards.
                    CardData beforeCardData = TeamManager.Instance.CurrentTeam.DancerDataList[i].GetCardData();

                    //レベルアップ前の情報
                    GetCardData[i].SetBeforeData(beforeCardData.CardLevel, beforeCardData.Exp);

                    //レベルアップ後の情報
                    GetCardData[i].SetAfterCardData(data.AfterCardList[i].CardLevel, data.AfterCardList[i].CardExp);

                    //カードレベルアップ判定
                    if (beforeCardData.CardLevel < data.AfterCardList[i].CardLevel)
                    {
                        // A level-up takes its after stats from the last ResultCardParamsList
                        // entry, so that list must be non-empty whenever the card's level rose;
                        // earlier entries are not used for this record.
                        CardLevelUpData cardLevelUpData = new CardLevelUpData(beforeCardData,
                                                                              data.AfterCardList[i].CardLevel,
                                                                              data.AfterCardList[i].ResultCardParamsList[data.AfterCardList[i].ResultCardParamsList.Length-1].Active,
                                                                              data.AfterCardList[i].ResultCardParamsList[data.AfterCardList[i].ResultCardParamsList.Length-1].Stylish,
                                                                              data.AfterCardList[i].ResultCardParamsList[data.AfterCardList[i].ResultCardParamsList.Length-1].Elegant
                                                                              );
                        CardLevelUpDataList.Add(cardLevelUpData);

                    }

                    //カード経験値テーブル
                    if (data.AfterCardList[i].ResultCardParamsList != null && data.AfterCardList[i].ResultCardParamsList.Length > 0)
                    {
                        // CardExpTable keeps every step in response order; when there are no steps
                        // it stays null for that card.
                        GetCardData[i].CardExpTable = new List<CardTableData>();
                        for (int j = 0; j < data.AfterCardList[i].ResultCardParamsList.Length; j++)
                        {
                            GetCardData[i].CardExpTable.Add(new CardTableData(data.AfterCardList[i].ResultCardParamsList[j]));
                        }
                    }
                }
            }
            //ソウルリンク
            if (data.ResultSoulLinkList != null)
            {
                SoulLinkLevelUpList = new List<SoulLinkLevelUpData>();

                // Each wrapper copies the server data. The inner loop then fills the before level
                // and experience, which the response does not carry, from the local soul link of
                // that character pair.
                ResulSoulLinkList = new ResultSoulLinkList[data.ResultSoulLinkList.Length];
                for (int i = 0; i < data.ResultSoulLinkList.Length; i++)
                {
                    ResulSoulLinkList[i] = new ResultSoulLinkList(data.ResultSoulLinkList[i]);

                    for (int j = 0; j < ResulSoulLinkList[i].TargetSoulLinkList.Length; j++)
                    {
                        // Both IDs are cast to CommonEnums.CharacterID for the lookup, and the
                        // result is dereferenced directly, so CharacterManager must know every
                        // pair in the response.
                        SoulLinkData soulLink = CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)ResulSoulLinkList[i].CharacterID, (CommonEnums.CharacterID)ResulSoulLinkList[i].TargetSoulLinkList[j].TargetID);
                        ResulSoulLinkList[i].TargetSoulLinkList[j].BeforeSoulLinkExp = soulLink.CurrentExp;
                        ResulSoulLinkList[i].TargetSoulLinkList[j].BeforeSoulLinkLevel = soulLink.Level;

                        // A record is added only when the server's after level exceeds the local
                        // level, so one character with several targets can yield several records.
                        // For example, a local level of 2 and an AfterSoulLinkLevel of 3 give
                        // BeforeLevel 2 and AfterLevel 3.
                        if (soulLink.Level < data.ResultSoulLinkList[i].TargetSoulLinkList[j].AfterSoulLinkLevel)
                        {
                            SoulLinkLevelUpData soulLinkLevelUpData = new SoulLinkLevelUpData();
                            soulLinkLevelUpData.MyCharaID = ResulSoulLinkList[i].CharacterID;
                            soulLinkLevelUpData.TargetCharaID = ResulSoulLinkList[i].TargetSoulLinkList[j].TargetID;
                            soulLinkLevelUpData.BeforeLevel = soulLink.Level;
                            soulLinkLevelUpData.AfterLevel = data.ResultSoulLinkList[i].TargetSoulLinkList[j].AfterSoulLinkLevel;
                            SoulLinkLevelUpList.Add(soulLinkLevelUpData);
                        }
                    }
                }
            }

            //ソウルリンクストーリー報酬
            if (data.SoulLinkRewardList != null && data.SoulLinkRewardList.Length > 0)
            {
                SoulLinkStoryRewards = new RewardData[data.SoulLinkRewardList.Length];
                for (int i = 0; i < data.SoulLinkRewardList.Length; i++)
                {
                    SoulLinkStoryRewards[i] = new RewardData(data.SoulLinkRewardList[i]);
                }
            }

            //功績の達成
            if (data.MissionRewardList != null && data.MissionRewardList.Length > 0)
            {
                WorksMissionRewards = new RewardData[data.MissionRewardList.Length];
                for (int i = 0; i < WorksMissionRewards.Length; i++)
                {
                    WorksMissionRewards[i] = new RewardData(data.MissionRewardList[i]);
                }
            }

            //ショートストーリー解放
            if (data.ShortStory != null && data.ShortStory.ShortStoryId != 0 && data.ShortStory.CharacterId != 0)
            {
                // A short story counts as unlocked only when ShortStory is present and both its
                // story ID and character ID are non-zero; otherwise IsShortStory stays false and
                // both IDs stay 0.
                IsShortStory = true;
                ShortStoryID = data.ShortStory.ShortStoryId;
                ShortStoryCharaID = data.ShortStory.CharacterId;
            }
        }



        /// <summary>
        /// This constructor computes the score rank from score and difficulty and takes the win
        /// flag from the caller; it never sets LimitBoostRate or IsFullCombo, so they stay 0 and
        /// false. Everything after the score rank matches the first constructor, including the need
        /// to run before local data is updated and the index pairing of cards to dancers.
        /// </summary>
        public BridgeResultData(BasicData data, int score, bool isWin, DanceBattle.MusicDifficulty musicDifficulty)
        {
            //スコアランク
            int rank = 1;
            // Thresholds are strict greater-than tests, and a score at or below the lowest
            // threshold stays rank 1. For example, a Hard score of 350000 fails > 500000 and >
            // 350000 but passes > 200000, giving rank 3; the same score on Easy passes > 200000
            // and gets rank 5.
            switch (musicDifficulty)
            {
                case DanceBattle.MusicDifficulty.Hard:
                    if (score > 500000)
                    {
                        rank = 5;
                    }
                    else if (score > 350000)
                    {
                        rank = 4;
                    }
                    else if (score > 200000)
                    {
                        rank = 3;
                    }
                    else if (score > 100000)
                    {
                        rank = 2;
                    }
                    break;
                case DanceBattle.MusicDifficulty.Easy:
                    if (score > 200000)
                    {
                        rank = 5;
                    }
                    else if (score > 150000)
                    {
                        rank = 4;
                    }
                    else if (score > 100000)
                    {
                        rank = 3;
                    }
                    else if (score > 50000)
                    {
                        rank = 2;
                    }
                    break;
                // Any difficulty other than Hard and Easy uses this table. For example, a score of
                // exactly 140000 is not above 140000 but is above 80000, so it gets rank 2.
                default:
                    if (score > 300000)
                    {
                        rank = 5;
                    }
                    else if (score > 200000)
                    {
                        rank = 4;
                    }
                    else if (score > 140000)
                    {
                        rank = 3;
                    }
                    else if (score > 80000)
                    {
                        rank = 2;
                    }
                    break;
            }
            // ScoreRank always ends between 1 and 5 on this path.
            ScoreRank = rank;

            //勝敗結果
            IsWin = isWin;

            //獲得ランク経験値
            GetExp = data.GetRankExp;

            //リザルト後のランク
            AfterRank = data.AfterRank;

            //リザルト後の経験値
            AfterExp = data.AfterRankExp;

            //リザルト後のランクにおける最大値
            AfterMaxExp = data.RankExpList[data.RankExpList.Length - 1].NeedExp;

            ExpTable = new List<KeyValuePair<int, int>>(data.RankExpList.Length);
            for (int i = 0; i < data.RankExpList.Length; i++)
            {
                ExpTable.Add(new KeyValuePair<int, int>(data.RankExpList[i].Rank, data.RankExpList[i].NeedExp));
            }

            //リザルト前のランク
            BeforeRank = UserMaster.UserData.Rank;

            //リザルト前の経験値
            BeforeExp = UserMaster.UserData.NextExp;
            BeforeMaxExp = UserMaster.UserData.NextMaxExp;

            //ランクアップしているか？
            if (UserMaster.UserData.Rank < data.AfterRank)
            {
                RankUpData = new RankUpData(UserMaster.UserData.Rank, data.AfterRank);
            }

            //特殊ダンス
            if (data.MainStoryRewardList != null && data.MainStoryRewardList.Length > 0)
            {
                MainStoryRewards = new RewardData[data.MainStoryRewardList.Length];

                for (int i = 0; i < data.MainStoryRewardList.Length; i++)
                {
                    MainStoryRewards[i] = new RewardData(data.MainStoryRewardList[i]);
                }
            }

            //アイテム情報
            if (data.ResultItemList != null && data.ResultItemList.Length > 0)
            {
                GetItemArray = new RewardData[data.ResultItemList.Length];
                for (int i = 0; i < GetItemArray.Length; i++)
                {
                    GetItemArray[i] = new RewardData(data.ResultItemList[i]);
                }
            }
            //カード
            if (data.AfterCardList != null)
            {
                CardLevelUpDataList = new List<CardLevelUpData>();

                GetCardData = new GetCardData[data.AfterCardList.Length];
                for (int i = 0; i < data.AfterCardList.Length; i++)
                {
                    GetCardData[i] = new GetCardData();
                    // As in the first constructor, AfterCardList[i] is paired with dancer i of the
                    // current team.
                    CardData beforeCardData = TeamManager.Instance.CurrentTeam.DancerDataList[i].GetCardData();

                    //レベルアップ前の情報
                    GetCardData[i].SetBeforeData(beforeCardData.CardLevel, beforeCardData.Exp);

                    //レベルアップ後の情報
                    GetCardData[i].SetAfterCardData(data.AfterCardList[i].CardLevel, data.AfterCardList[i].CardExp);

                    //カードレベルアップ判定
                    if (beforeCardData.CardLevel < data.AfterCardList[i].CardLevel)
                    {
                        CardLevelUpData cardLevelUpData = new CardLevelUpData(beforeCardData,
                                                                              data.AfterCardList[i].CardLevel,
                                                                              data.AfterCardList[i].ResultCardParamsList[data.AfterCardList[i].ResultCardParamsList.Length - 1].Active,
                                                                              data.AfterCardList[i].ResultCardParamsList[data.AfterCardList[i].ResultCardParamsList.Length - 1].Stylish,
                                                                              data.AfterCardList[i].ResultCardParamsList[data.AfterCardList[i].ResultCardParamsList.Length - 1].Elegant
                                                                              );
                        CardLevelUpDataList.Add(cardLevelUpData);

                    }

                    //カード経験値テーブル
                    if (data.AfterCardList[i].ResultCardParamsList != null && data.AfterCardList[i].ResultCardParamsList.Length > 0)
                    {
                        GetCardData[i].CardExpTable = new List<CardTableData>();
                        for (int j = 0; j < data.AfterCardList[i].ResultCardParamsList.Length; j++)
                        {
                            GetCardData[i].CardExpTable.Add(new CardTableData(data.AfterCardList[i].ResultCardParamsList[j]));
                        }
                    }
                }
            }
            //ソウルリンク
            if (data.ResultSoulLinkList != null)
            {
                SoulLinkLevelUpList = new List<SoulLinkLevelUpData>();

                ResulSoulLinkList = new ResultSoulLinkList[data.ResultSoulLinkList.Length];
                for (int i = 0; i < data.ResultSoulLinkList.Length; i++)
                {
                    ResulSoulLinkList[i] = new ResultSoulLinkList(data.ResultSoulLinkList[i]);

                    for (int j = 0; j < ResulSoulLinkList[i].TargetSoulLinkList.Length; j++)
                    {
                        // As above, the local soul link supplies the before values, so it must
                        // exist for every pair in the response.
                        SoulLinkData soulLink = CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)ResulSoulLinkList[i].CharacterID, (CommonEnums.CharacterID)ResulSoulLinkList[i].TargetSoulLinkList[j].TargetID);
                        ResulSoulLinkList[i].TargetSoulLinkList[j].BeforeSoulLinkExp = soulLink.CurrentExp;
                        ResulSoulLinkList[i].TargetSoulLinkList[j].BeforeSoulLinkLevel = soulLink.Level;

                        if (soulLink.Level < data.ResultSoulLinkList[i].TargetSoulLinkList[j].AfterSoulLinkLevel)
                        {
                            SoulLinkLevelUpData soulLinkLevelUpData = new SoulLinkLevelUpData();
                            soulLinkLevelUpData.MyCharaID = ResulSoulLinkList[i].CharacterID;
                            soulLinkLevelUpData.TargetCharaID = ResulSoulLinkList[i].TargetSoulLinkList[j].TargetID;
                            soulLinkLevelUpData.BeforeLevel = soulLink.Level;
                            soulLinkLevelUpData.AfterLevel = data.ResultSoulLinkList[i].TargetSoulLinkList[j].AfterSoulLinkLevel;
                            SoulLinkLevelUpList.Add(soulLinkLevelUpData);
                        }
                    }
                }
            }

            //ソウルリンクストーリー報酬
            if (data.SoulLinkRewardList != null && data.SoulLinkRewardList.Length > 0)
            {
                SoulLinkStoryRewards = new RewardData[data.SoulLinkRewardList.Length];
                for (int i = 0; i < data.SoulLinkRewardList.Length; i++)
                {
                    SoulLinkStoryRewards[i] = new RewardData(data.SoulLinkRewardList[i]);
                }
            }

            //功績の達成
            if (data.MissionRewardList != null && data.MissionRewardList.Length > 0)
            {
                WorksMissionRewards = new RewardData[data.MissionRewardList.Length];
                for (int i = 0; i < WorksMissionRewards.Length; i++)
                {
                    WorksMissionRewards[i] = new RewardData(data.MissionRewardList[i]);
                }
            }

            //ショートストーリー解放
            if (data.ShortStory != null && data.ShortStory.ShortStoryId != 0 && data.ShortStory.CharacterId != 0)
            {
                IsShortStory = true;
                ShortStoryID = data.ShortStory.ShortStoryId;
                ShortStoryCharaID = data.ShortStory.CharacterId;
            }
        }

        /// <summary>
        /// スコアランク
        /// </summary>
        public int ScoreRank { get; set; }

        /// <summary>
        /// 勝敗結果
        ///
        /// WinningOrLosing
        ///   勝敗結果、1：勝利、2：敗北
        /// </summary>
        public bool IsWin { get; set; }

        /// <summary>
        /// フルコンボフラグ
        /// </summary>
        public bool IsFullCombo { get; set; }

        /// <summary>
        /// 獲得ランク経験値
        ///
        /// GetRankExp
        ///   プレイヤーの獲得ランク経験値
        /// </summary>
        public int GetExp { get; set; }

        /// <summary>
        /// リザルト後のランク
        ///
        /// AfterRank
        ///   リザルト実行後のプレイヤーのランク値
        /// </summary>
        public int AfterRank { get; set; }

        /// <summary>
        /// リザルト後の経験値
        ///
        /// AfterRankExp
        ///   リザルト実行後のプレイヤーのランク経験値
        /// </summary>
        public int AfterExp { get; set; }

        /// <summary>
        /// The last NeedExp in the response's rank table, set by both constructors.
        /// </summary>
        public int AfterMaxExp { get; set; }

        /// <summary>
        /// リザルト前後計算用テーブル
        /// </summary>
        public List<KeyValuePair<int, int>> ExpTable { get; set; }

        /// <summary>
        /// 獲得したアイテム情報
        ///
        /// ResultItemList
        ///   実行により発生した獲得出来たアイテム情報
        /// </summary>
        public RewardData[] GetItemArray { get; set; }


        /// <summary>
        /// カード情報
        ///
        /// AfterCardList
        ///   カードレベル情報
        ///     レベルアップしたカード情報
        /// </summary>
        public GetCardData[] GetCardData { get; set; }

        /// <summary>
        /// ソウルリンク情報
        ///
        /// SoulLinkList
        ///   リザルト実行後のソウルリンク共鳴状況
        /// </summary>
        public ResultSoulLinkList[] ResulSoulLinkList { get; set; }

        /// <summary>
        /// ショートストーリーを開放するか
        /// </summary>
        public bool IsShortStory { get; set; }

        /// <summary>
        /// 開放されたショートストーリーのID
        /// </summary>
        public int ShortStoryID { get; set; }

        /// <summary>
        /// 開放されたショートストーリーのキャラクターID
        /// </summary>
        public int ShortStoryCharaID { get; set; }

        /// <summary>
        /// ランクの上がった量
        /// </summary>
        public RankUpData RankUpData { get; set; }

        /// <summary>
        /// カードレベルアップ情報リスト
        /// </summary>
        public List<CardLevelUpData> CardLevelUpDataList { get; set; }

        /// <summary>
        /// ソウルリンクレベルアップ情報リスト
        /// </summary>
        public List<SoulLinkLevelUpData> SoulLinkLevelUpList { get; set; }

        /// <summary>
        /// 特殊ダンス
        /// </summary>
        public RewardData[] MainStoryRewards { get; set; }

        /// <summary>
        /// ソウルリンクストーリー報酬獲得
        /// </summary>
        public RewardData[] SoulLinkStoryRewards { get; set; }

        /// <summary>
        /// 功績の達成報酬獲得
        /// </summary>
        public RewardData[] WorksMissionRewards { get; set; }

        /// <summary>
        /// ランクブーストが発動した率
        /// </summary>
        public int LimitBoostRate { get; set; }

        /// <summary>
        /// リザルト前のランク
        /// </summary>
        public int BeforeRank { get; set; }

        /// <summary>
        /// リザルト前の経験値
        /// </summary>
        public int BeforeExp { get; set; }

        /// <summary>
        /// The user's NextMaxExp, read when the constructor ran.
        /// </summary>
        public int BeforeMaxExp { get; set; }

        /// <summary>
        /// Finalizer: on collection it clears each array and list slot and drops the references;
        /// the null checks skip sections that were never filled.
        /// </summary>
        ~BridgeResultData()
        {
            ExpTable = null;

            if (GetItemArray != null)
            {
                for (int i = 0; i < GetItemArray.Length; i++)
                {
                    GetItemArray[i] = null;
                }
                GetItemArray = null;
            }
            if (GetCardData != null)
            {
                for (int i = 0; i < GetCardData.Length; i++)
                {
                    GetCardData[i] = null;
                }
                GetCardData = null;
            }

            if (ResulSoulLinkList != null)
            {
                for (int i = 0; i < ResulSoulLinkList.Length; i++)
                {
                    ResulSoulLinkList[i] = null;
                }
                ResulSoulLinkList = null;
            }

            RankUpData = null;
            if (CardLevelUpDataList != null)
            {
                for (int i = 0; i < CardLevelUpDataList.Count; i++)
                {
                    CardLevelUpDataList[i] = null;
                }
                CardLevelUpDataList.Clear();
                CardLevelUpDataList = null;
            }

            if (SoulLinkLevelUpList != null)
            {
                for (int i = 0; i < SoulLinkLevelUpList.Count; i++)
                {
                    SoulLinkLevelUpList[i] = null;
                }
                SoulLinkLevelUpList.Clear();
                SoulLinkLevelUpList = null;
            }

            if (MainStoryRewards != null)
            {
                for (int i = 0; i < MainStoryRewards.Length; i++)
                {
                    MainStoryRewards[i] = null;
                }
                MainStoryRewards = null;
            }

            if (SoulLinkStoryRewards != null)
            {
                for (int i = 0; i < SoulLinkStoryRewards.Length; i++)
                {
                    SoulLinkStoryRewards[i] = null;
                }
                SoulLinkStoryRewards = null;
            }

            if (WorksMissionRewards != null)
            {
                for (int i = 0; i < WorksMissionRewards.Length; i++)
                {
                    WorksMissionRewards[i] = null;
                }
                WorksMissionRewards = null;
            }
        }
    }

    /// <summary>
    /// Holds the rank before and after the result; it is created only when the rank rose and is
    /// shown by ResultPopup's rank-up panel.
    /// </summary>
    public class RankUpData
    {
        public RankUpData(int before, int after)
        {
            BeforeRank = before;
            AfterRank = after;
        }

        public int BeforeRank { get; set; }

        public int AfterRank { get; set; }
    }

    public class CardLevelUpData
    {
        /// <summary>
        /// Keeps its own CardData instance, filled from beforeData through SetCardData, instead of
        /// holding the passed reference, plus the after level and stats; ResultPopup shows both
        /// sides.
        /// </summary>
        public CardLevelUpData(CardData beforeData, int level, int active, int stylish, int elegant)
        {
            BeforeCardData = new CardData();
            BeforeCardData.SetCardData(beforeData, true);
            AfterLevel = level;
            AfterActive = active;
            AfterStylish = stylish;
            AfterElegant = elegant;
        }

        public CardData BeforeCardData { get; set; }

        public int AfterLevel { get; set; }
        public int AfterActive { get; set; }
        public int AfterStylish { get; set; }
        public int AfterElegant { get; set; }

        ~CardLevelUpData()
        {
            BeforeCardData = null;
        }
    }

    /// <summary>
    /// A plain record that BridgeResultData fills field by field, one per character pair whose
    /// soul-link level rose; ResultPopup shows its two icons and levels.
    /// </summary>
    public class SoulLinkLevelUpData
    {
        public SoulLinkLevelUpData()
        {

        }

        public int MyCharaID { get; set; }
        public int TargetCharaID { get; set; }
        public int BeforeLevel { get; set; }
        public int AfterLevel { get; set; }
    }
}
