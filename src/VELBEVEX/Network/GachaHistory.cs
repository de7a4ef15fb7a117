/*
 * Describes the answer to gacha/history, which sends no body: with no constructor declared, the
 * implicit one calls the base's parameterless constructor. The answer is a list of draws, each
 * with a date, the gacha's title and the cards it gave. Every card carries its name, type, rarity
 * and limit break count.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// gacha/history: the user's draws.
    /// </summary>
    public class GachaHistory : Command<GachaHistory.ResponseBody, GachaHistory.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private GachaHistoryData[] gacha_history_list;

                public GachaHistoryData[] GachaHistoryList => this.gacha_history_list;

                /// <summary>
                /// A draw.
                /// </summary>
                [Serializable]
                public class GachaHistoryData
                {
                    /// <summary>
                    /// A string kept as sent; entries are not sorted or parsed by date here.
                    /// </summary>
                    [SerializeField] private string date;
                    /// <summary>
                    /// Only the title is stored, with no gacha id, so a draw can't be tied back to
                    /// a GachaList entry by id from this data.
                    /// </summary>
                    [SerializeField] private string gacha_title;
                    [SerializeField] private HistoryCardData[] card_list;

                    public string Date => this.date;
                    public string GachaTitle => this.gacha_title;
                    public HistoryCardData[] CardList => this.card_list;
                }

                /// <summary>
                /// A card drawn.
                /// </summary>
                [Serializable]
                public class HistoryCardData
                {
                    [SerializeField] private string card_name;
                    [SerializeField] private int card_type;
                    [SerializeField] private int rarity;
                    [SerializeField] private int limit_break_count;

                    public string CardName => this.card_name;
                    public int CardType => this.card_type;
                    public int Rarity => this.rarity;
                    public int LimitBreakCount => this.limit_break_count;
                }
            }
        }
    }
}
