/*
 * Holds per-card experience data for the result screen. CardTableData records one card level step
 * (level, required experience and the three stats) from either a local CardData or a server result
 * entry. GetCardData collects one card's level and experience before and after the result,
 * together with an ordered list of those steps. BridgeResultData fills GetCardData through
 * SetBeforeData, SetAfterCardData and CardExpTable.
 */
using System.Collections.Generic;
using ResultCardParamsData = VELBEVEX.Network.DanceResult.ResponseBody.BasicData.AfterCardData.ResultCardParamsData;


namespace ValdeNor.Menu
{
    /// <summary>
    /// カードデータ
    /// </summary>
    public class CardTableData
    {
        public CardTableData(ValdeNor.Card.CardData data)
        {
            Level = data.CardLevel;
            // Both constructors fill Exp from the source's NeedExp, not from a current-experience
            // value, so Exp here is the amount tied to that level step.
            Exp = data.NeedExp;
            Active = data.Active;
            Stylish = data.Stylish;
            Elegant = data.Elegant;
        }

        public CardTableData(ResultCardParamsData data)
        {
            Level = data.Level;
            Exp = data.NeedExp;
            Active = data.Active;
            Stylish = data.Stylish;
            Elegant = data.Elegant;
        }

        /// <summary>
        /// カードレベル
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 現在の経験値
        /// </summary>
        public int Exp { get; set; }

        /// <summary>
        /// Active
        /// </summary>
        public int Active { get; set; }

        /// <summary>
        /// Stylish
        /// </summary>
        public int Stylish { get; set; }

        /// <summary>
        /// Elegant
        /// </summary>
        public int Elegant { get; set; }
    }

    /// <summary>
    /// There is one instance per card in the result; CardExpTable stays null unless the server sent
    /// at least one step for that card.
    /// </summary>
    public class GetCardData
    {
        public GetCardData()
        {

        }

        /// <summary>
        /// 獲得カードのレベル
        /// </summary>
        public int AfterLevel { get; set; }
        /// <summary>
        /// 獲得カードの経験値
        /// </summary>
        public int AfterCardExp { get; set; }
        /// <summary>
        /// カード経験値の途中経過のテーブル
        /// </summary>
        public List<CardTableData> CardExpTable { get; set; }
        /// <summary>
        /// 実行前のレベル
        /// </summary>
        public int BeforeLevel { get; set; }
        /// <summary>
        /// リザルト前のカードの経験値
        /// </summary>
        public int BeforeCardExp { get; set; }
        /// <summary>
        /// 経験値セット
        /// </summary>
        public void SetBeforeData(int level, int cardExp)
        {
            BeforeLevel = level;
            BeforeCardExp = cardExp;
        }
        /// <summary>
        /// 経験値セット
        /// </summary>
        public void SetAfterCardData(int level, int cardExp)
        {
            AfterLevel = level;
            AfterCardExp = cardExp;
        }

        /// <summary>
        /// Finalizer: on collection it clears each slot of the step list, empties it and drops the
        /// reference; it does nothing when CardExpTable was never set.
        /// </summary>
        ~GetCardData()
        {
            if (CardExpTable != null)
            {
                for (int i = 0; i < CardExpTable.Count; i++)
                {
                    CardExpTable[i] = null;
                }
                CardExpTable.Clear();
                CardExpTable = null;
            }
        }
    }
}
