/*
 * Holds one card's display values in a mutable object. One of three SetCardData overloads fills
 * it, copying from another CardData, a network card record or a CardInfoData. The Update methods
 * then patch it as level, experience and skill-tree results arrive. Every SetCardData overload
 * leaves IllustData non-null, so SetIllustData and the sprite lookups can dereference it. Copying
 * from another CardData shares its IllustData object instead of duplicating it, so sprites loaded
 * through one copy are visible to every copy that shares it.
 */
using UnityEngine;
using VELBEVEX;
using ValdeNor.Gacha;

namespace ValdeNor.Card
{
    /// <summary>
    /// カードのデータ（UIで扱いやすい型にまとめ）
    /// </summary>
    public class CardData
    {
        /// <summary>
        /// <see cref="VELBEVEX.Network.Common.CardData"/>をCardUIで使いやすくしている
        /// ステータスなど変更される可能性があるので、そのダイアログで必要なパラメータは全て代入
        /// </summary>
        public CardData()
        {
        }

        public int CardID { get; private set; }
        public string CardName { get; private set; }
        public int CharacterID { get; private set; }
        public CardAttribute Attribute { get; private set; }
        public int CardLevel { get; private set; }
        public int MaxLevel { get; private set; }
        public int Exp { get; private set; }
        public int NeedExp { get; set; }
        public int Rarity { get; private set; }
        public int Active { get; private set; }
        public int Stylish { get; private set; }
        public int Elegant { get; private set; }
        public int BreakthroughLimit { get; private set; }
        public int SkillTreeOpenRate { get; private set; }
        public int CenterSkillID { get; private set; }
        public string CenterSkillName { get; private set; }
        public string CenterSkillDescription { get; private set; }
        /// <summary>衣装を獲得したか</summary>
        public bool IsIllustChanged { get; private set; }
        public bool IsTeamIllustChanged { get; private set; }
        /// <summary>
        /// Shared sprite container. It counts as cached only after SetData has copied sprites into
        /// it and no Release has run since.
        /// </summary>
        public CardResourceData IllustData { get; private set; }

        public bool IsCachedIllustData()
        {
            return IllustData != null && IllustData.IsCached;
        }

        #region Update Values

        public void UpdateCardExp(int exp)
        {
            Exp = exp;
        }

        public void UpdateLevelUp(
            int level, int exp, int needExp, int active, int stylish, int elegant)
        {
            CardLevel = level;
            Exp = exp;
            NeedExp = needExp;
            Active = active;
            Stylish = stylish;
            Elegant = elegant;
        }

        public void UpdateSkillTreeData(
            VELBEVEX.Network.CardSkillTreeOpen.ResponseBody.BasicData.CardResultData data)
        {
            Active = data.Active;
            Stylish = data.Stylish;
            Elegant = data.Elegant;
        }

        public void UpdateSkillTreeData(
            VELBEVEX.Network.CardSkillTreeBulkOpen.ResponseBody.BasicData.CardResultData data)
        {
            Active = data.Active;
            Stylish = data.Stylish;
            Elegant = data.Elegant;
        }

        public void UpdateSkillTreeOpenRate(VELBEVEX.Network.CardSkillTreeOpen.ResponseBody.BasicData data)
        {
            SkillTreeOpenRate = data.SkillTreeOpenRate;
        }

        public void UpdateSkillTreeOpenRate(
            VELBEVEX.Network.CardSkillTreeBulkOpen.ResponseBody.BasicData data)
        {
            SkillTreeOpenRate = data.SkillTreeOpenRate;
        }

        /// <summary>
        /// Marks the costume as obtained and empties the current sprites, which belong to the old
        /// costume. The next display then finds IsCachedIllustData false and reloads.
        /// </summary>
        public void GetIllustChanged()
        {
            IsIllustChanged = true;
            if (IllustData != null)
                IllustData.Release();
        }

        public void SetIllustChanged(bool isChanged)
        {
            IsTeamIllustChanged = isChanged;
            if (IllustData != null)
                IllustData.Release();
        }

        /// <summary>
        /// Fills the existing container in place instead of replacing it, so every CardData sharing
        /// this IllustData sees the new sprites. A prior SetCardData is required, because a
        /// CardData built only by the constructor has no container.
        /// </summary>
        public void SetIllustData(CardResourceData data)
        {
            IllustData.SetData(data);
        }

        #endregion

        #region Set Values

        /// <summary>
        /// When isIllustData is false, IsTeamIllustChanged and IllustData keep this instance's own
        /// values, so stats can be refreshed without dropping sprites cached here.
        /// </summary>
        public void SetCardData(CardData data, bool isIllustData = true)
        {
            CardID = data.CardID;
            CardName = data.CardName;
            CharacterID = data.CharacterID;
            Attribute = data.Attribute;
            CardLevel = data.CardLevel;
            MaxLevel = data.MaxLevel;
            Exp = data.Exp;
            NeedExp = data.NeedExp;
            Rarity = data.Rarity;
            Active = data.Active;
            Stylish = data.Stylish;
            Elegant = data.Elegant;
            BreakthroughLimit = data.BreakthroughLimit;
            SkillTreeOpenRate = data.SkillTreeOpenRate;
            CenterSkillID = data.CenterSkillID;
            CenterSkillName = data.CenterSkillName;
            CenterSkillDescription = data.CenterSkillDescription;
            IsIllustChanged = data.IsIllustChanged;
            if (isIllustData)
            {
                IsTeamIllustChanged = data.IsTeamIllustChanged;
                // The reference is assigned, not copied, so a Release through either CardData
                // clears the sprites for both.
                IllustData = data.IllustData;
            }
            if (IllustData == null)
                IllustData = ScriptableObject.CreateInstance<CardResourceData>();
        }

        /// <summary>
        /// An existing IllustData is left untouched, so reapplying server data (as
        /// CardManager.UpdateCardData does) keeps cached sprites even when the costume flag
        /// changes.
        /// </summary>
        public void SetCardData(VELBEVEX.Network.Common.CardData data)
        {
            CardID = data.CardId;
            CardName = data.CardName;
            CardLevel = data.CardLevel;
            MaxLevel = data.MaxLevel;
            Exp = data.CardExp;
            NeedExp = data.NeedExp;
            CharacterID = data.CharacterId;
            Rarity = data.Rarity;
            Attribute = (CardAttribute)data.CardAttribute;
            Active = data.Active;
            Stylish = data.Stylish;
            Elegant = data.Elegant;
            BreakthroughLimit = data.LimitBreakCount;
            SkillTreeOpenRate = data.SkillTreeOpenRate;
            CenterSkillID = data.CenterSkill.SkillId;
            CenterSkillName = data.CenterSkill.SkillName;
            CenterSkillDescription = data.CenterSkill.SkillDescription.FormatNewLine();
            IsIllustChanged = data.IsIllustChanged;
            IsTeamIllustChanged = data.IsIllustChanged;
            if (IllustData == null)
                IllustData = ScriptableObject.CreateInstance<CardResourceData>();
        }

        /// <summary>
        /// Fills only the values a CardInfoData carries. Level, experience, attribute, limit-break
        /// count, skill-tree rate and the team costume flag keep what this instance already held,
        /// which are defaults on a fresh object.
        /// </summary>
        public void SetCardData(CardInfoData data)
        {
            CardID = data.CardID;
            CardName = data.CardName;
            CharacterID = data.CharacterID;
            MaxLevel = data.MaxLevel;
            Rarity = data.Rarity;
            Active = data.Active;
            Stylish = data.Stylish;
            Elegant = data.Elegant;
            CenterSkillID = data.SkillID;
            CenterSkillName = data.SkillName;
            CenterSkillDescription = data.SkillDescrition;
            IsIllustChanged = true;
            if (IllustData == null)
                IllustData = ScriptableObject.CreateInstance<CardResourceData>();
        }

        #endregion

        public int[] GetCurrentParams()
        {
            return new[] {Active, Stylish, Elegant};
        }

        public int GetAllParams()
        {
            // Sort key for CardManager.GetHighParamCardDatas; for example, 120, 80 and 100 give
            // 300.
            return Active + Stylish + Elegant;
        }

        /// <summary>
        /// Returns the prefix up to and including the first full-width '］'. For "［Xy］Zw" the
        /// bracket is at index 3, so Substring(0, 4) gives "［Xy］". No bracket (-1) or a bracket at
        /// index 0 gives an empty string.
        /// </summary>
        public string GetOnlyCardName()
        {
            var startIndex = CardName.IndexOf('］');
            if (startIndex > 0)
            {
                return CardName.Substring(0, startIndex + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Only drops this object's reference and does not call Release, so a container shared with
        /// other copies keeps its sprites.
        /// </summary>
        ~CardData()
        {
            if (IllustData != null)
                IllustData = null;
        }
    }
}
