/*
 * Holds the killer trick that is about to be performed: its ID, the acting team, the team
 * positions taking part, and trio, long-press and attribute values copied from KillerTrickMaster.
 * The master must be filled first with SetPlayerKillerTrick or SetRivalKillerTrick, because each
 * setter looks entries up there. The two Set overloads differ only in whether the ID is replaced.
 * Each setter copies the flags from the master at the moment it is called, so later changes to the
 * master do not show up here.
 */
using ValdeNor.Card;
using ValdeNor.Character;
using ValdeNor.Team;
using System;
using VELBEVEX.Network.Common;

namespace ValdeNor.DanceBattle.KillerTrick
{
    /// <summary>
    /// 発生する必殺技のクラス
    /// </summary>
    public class KillerTrickGenerateData
    {
        /// <summary>選択/敵の必殺技ID</summary>
        private int killerTrickID = -1;
        /// <summary>必殺技に参加するチームのID</summary>
        private TeamID teamID;
        /// <summary>発生させるセリフを設定する配列添え字内のインデックス</summary>
        private int[] indexes;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KillerTrickGenerateData()
        {
        }

        /// <summary>
        /// 必殺技ID
        /// </summary>
        public int KillerTrickID => killerTrickID;
        /// <summary>
        /// 必殺技に参加するチームのID
        /// </summary>
        public TeamID TeamID => teamID;
        /// <summary>
        /// 発生させるセリフを設定する配列添え字内のインデックス
        /// </summary>
        public int[] Indexes => indexes;
        /// <summary>
        /// 必殺技の属性
        /// </summary>
        public CardAttribute KillerTrickAttribute { get; private set; }
        /// <summary>
        /// 三人技かどうか
        /// </summary>
        public bool IsTrio { get; private set; }
        /// <summary>
        /// 長押し専用かどうか
        /// </summary>
        public bool IsLong { get; private set; }

        /// <summary>
        /// 必殺技IDの設定
        /// </summary>
        /// <param name="selectKtID"></param>
        public void SetKillerTrickID(int selectKtID)
        {
            // Only IsTrio and IsLong are refreshed; team, indexes and KillerTrickAttribute keep
            // their previous values. The lookup scans player entries by ID and yields null when
            // none matches, which makes the next line throw.
            killerTrickID = selectKtID;
            DancerKillerTrick dancerKillerTrick = KillerTrickMaster.GetPlayerKillerTrickWithoutAttribute(killerTrickID);
            IsTrio = dancerKillerTrick.KillerTrick.IsTrio;
            IsLong = dancerKillerTrick.KillerTrick.IsLong;
        }

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="selectKillerTrickID"></param>
        /// <param name="teamID"></param>
        /// <param name="indexes"></param>
        /// <param name="characterID"></param>
        public void Set(int selectKillerTrickID, TeamID teamID, int[] indexes, CommonEnums.CharacterID characterID = CommonEnums.CharacterID.Sora)
        {
            killerTrickID = selectKillerTrickID;
            this.teamID   = teamID;
            this.indexes  = indexes;

            // These defaults are always overwritten by one of the two branches below.
            bool isTrio = false;
            CardAttribute attribute = CardAttribute.Active;
            bool isLong = false;
            if (teamID == TeamID.Player)
            {
                // The player entry is chosen by characterID, which defaults to Sora when omitted.
                var playerKtData = KillerTrickMaster.GetPlayerKillerTrick(characterID, killerTrickID);
                isTrio = playerKtData.KillerTrick.IsTrio;
                attribute = playerKtData.Attribute;
                isLong = playerKtData.KillerTrick.IsLong;
            }
            else
            {
                // Any team other than Player uses the single stored rival trick, whatever
                // characterID is.
                var rivalKtData = KillerTrickMaster.GetRivalKillerTrick();
                isTrio    = rivalKtData.Data.KillerTrick.IsTrio;
                attribute = rivalKtData.Data.Attribute;
                isLong    = rivalKtData.Data.KillerTrick.IsLong;
            }
            IsTrio = isTrio;
            IsLong = isLong;
            KillerTrickAttribute = attribute;
        }

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="teamID"></param>
        /// <param name="indexes"></param>
        /// <param name="characterID"></param>
        public void Set(TeamID teamID, int[] indexes, CommonEnums.CharacterID characterID = CommonEnums.CharacterID.Sora)
        {
            // killerTrickID is kept as it is, so this overload relies on an earlier
            // SetKillerTrickID or Set call; otherwise it stays -1.
            this.teamID = teamID;
            this.indexes = indexes;

            bool isTrio = false;
            CardAttribute attribute = CardAttribute.Active;
            bool isLong = false;
            if (teamID == TeamID.Player)
            {
                var playerKtData = KillerTrickMaster.GetPlayerKillerTrick(characterID, killerTrickID);
                isTrio = playerKtData.KillerTrick.IsTrio;
                attribute = playerKtData.Attribute;
                isLong = playerKtData.KillerTrick.IsLong;
            }
            else
            {
                var rivalKtData = KillerTrickMaster.GetRivalKillerTrick();
                isTrio    = rivalKtData.Data.KillerTrick.IsTrio;
                attribute = rivalKtData.Data.Attribute;
                isLong    = rivalKtData.Data.KillerTrick.IsLong;
            }
            IsTrio = isTrio;
            IsLong = isLong;
            KillerTrickAttribute = attribute;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~KillerTrickGenerateData()
        {
            killerTrickID = -1;
            indexes = null;
        }
    }
}
