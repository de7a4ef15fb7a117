/*
 * Client-side models for gacha data. LimitBoostInfo holds before-and-after pairs of a boost count
 * and a gauge value. CardInfoData flattens one server card entry, including its center skill and
 * whether it has a costume or killer trick, which GachaContent uses to pick preview movies.
 * GachaInfoData holds one cost option of a gacha with its integer codes cast to enums, and its Set
 * copies every field from another instance.
 */
using VELBEVEX.Network;

namespace ValdeNor.Gacha
{
    /// <summary>
    /// As a struct it is copied on assignment, so changing a copy leaves the original unchanged.
    /// </summary>
    public struct LimitBoostInfo
    {
        public LimitBoostInfo(bool isLimitBoost, int afterNum, int afterValue, int beforeNum, int beforeValue)
        {
            IsLimitBoost = isLimitBoost;
            AfterBoostNum = afterNum;
            AfterBoostGaugeValue = afterValue;
            BeforeBoostNum = beforeNum;
            BeforeBoostGaugeValue = beforeValue;
        }

        public bool IsLimitBoost { get; set; }

        public int AfterBoostNum { get; set; }

        public int AfterBoostGaugeValue { get; set; }

        public int BeforeBoostNum { get; set; }

        public int BeforeBoostGaugeValue { get; set; }
    }

    public class CardInfoData
    {
        /// <summary>
        /// Reads CardInfo and CardInfo.CenterSkill without null checks, so the server entry must
        /// carry both.
        /// </summary>
        public CardInfoData(GachaList.ResponseBody.BasicData.GachaData.CardInfoData data)
        {
            CardID = data.CardInfo.CardId;

            CardName = data.CardInfo.CardName;

            MaxLevel = data.CardInfo.MaxLevel;

            CharacterID = data.CardInfo.CharacterId;

            Rarity = data.CardInfo.Rarity;

            Active = data.CardInfo.Active;

            Stylish = data.CardInfo.Stylish;

            Elegant = data.CardInfo.Elegant;

            SkillID = data.CardInfo.CenterSkill.SkillId;

            SkillName = data.CardInfo.CenterSkill.SkillName;

            SkillDescrition = data.CardInfo.CenterSkill.SkillDescription;

            HaveClothes = data.HasCostume;

            HaveKillerTrick = data.HasKillerTrick;
        }

        public int CardID { get; set; }

        public string CardName { get; set; }

        public int MaxLevel { get; set; }

        public int CharacterID { get; set; }

        public int Rarity { get; set; }

        public int Active { get; set; }

        public int Stylish { get; set; }

        public int Elegant { get; set; }

        public int SkillID { get; set; }

        public string SkillName { get; set; }

        public string SkillDescrition { get; set; }

        public bool HaveClothes { get; set; }

        public bool HaveKillerTrick { get; set; }

    }

    public class GachaInfoData
    {
        /// <summary>
        /// Leaves every field at its default until Set copies values in.
        /// </summary>
        public GachaInfoData()
        {
        }

        /// <summary>
        /// Integers from the cost entry are cast to enums without range checks, so a code the enum
        /// does not define is kept as its number. gachaType and gachaTitle come from the parent
        /// gacha, not from the cost entry.
        /// </summary>
        public GachaInfoData(CommonGacha.CostData data, int gachaID, int gachaType, string gachaTitle)
        {
            GachaID = gachaID;

            GachaCountType = (GachaCountType)data.GachaCountType;
            DiscountType = (DiscountType)data.DiscountType;
            GachaType = (GachaType)gachaType;
            CostType = (CostType)data.CostType;

            CostValue = data.CostValue;
            DiscountNum = data.DiscountNum;
            RemainingDiscountNum = data.RemainingDiscountNum;
            DiscountValue = data.DiscountValue;

            TicketID = data.TicketId;
            GachaTitle = gachaTitle;
        }

        // ガチャID
        public int GachaID { get; set; }

        // ガチャ回数種別
        public GachaCountType GachaCountType { get; set; }

        // 割引区分
        public DiscountType DiscountType { get; set; }

        // ガチャ種別
        public GachaType GachaType { get; set; }

        // 費用種別
        public CostType CostType { get; set; }

        // 消費スター数
        public int CostValue { get; set; }

        // 割引回数(N回に1回)
        public int DiscountNum { get; set; }

        // 残り割引回数
        public int RemainingDiscountNum { get; set; }

        // 割引額
        public int DiscountValue { get; set; }

        // ガチャチケットID
        public int TicketID { get; set; }

        //ガチャタイトル
        public string GachaTitle { get; set; }

        // 複製
        public void Set(GachaInfoData data)
        {
            // Copies field by field, so this instance stays a separate object from data; data must
            // not be null.
            GachaID = data.GachaID;

            GachaCountType = data.GachaCountType;
            DiscountType = data.DiscountType;
            GachaType = data.GachaType;
            CostType = data.CostType;

            CostValue = data.CostValue;
            DiscountNum = data.DiscountNum;
            RemainingDiscountNum = data.RemainingDiscountNum;
            DiscountValue = data.DiscountValue;

            TicketID = data.TicketID;
            GachaTitle = data.GachaTitle;
        }
    }
}
