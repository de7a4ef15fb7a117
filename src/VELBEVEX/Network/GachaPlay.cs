/*
 * Builds the gacha/play request from a gacha id, a count type and a cost type, and describes what
 * comes back: the cards drawn, with the tickets, user data, limit boost state and cost list the
 * answer carries. The three ints are sent as raw codes, and nothing here checks them against the
 * costs listed by GachaList.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// gacha/play: draws a gacha and takes its cost.
    /// </summary>
    public class GachaPlay : Command<GachaPlay.ResponseBody, GachaPlay.ResponseBody.BasicData>
    {
        /// <summary>
        /// The arguments pass straight through to the RequestBody in the same order; swapping
        /// gachaCountType and costType would still compile but would fill the wrong fields.
        /// </summary>
        public GachaPlay(int gachaId, int gachaCountType, int costType) : base(new RequestBody(gachaId, gachaCountType, costType))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int gacha_id;
            [SerializeField] private int gacha_count_type;
            [SerializeField] private int cost_type;

            public RequestBody(int gachaId, int gachaCountType, int costType)
            {
                this.gacha_id = gachaId;
                this.gacha_count_type = gachaCountType;
                this.cost_type = costType;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private GachaCardData[] card_info_list;
                [SerializeField] private Common.ItemData[] ticket_list;
                [SerializeField] private Common.UserData user_data;
                /// <summary>
                /// One object here, where GachaList keeps the limit boost as two separate ints.
                /// </summary>
                [SerializeField] private Common.LimitBoostData limit_boost_info;
                [SerializeField] private CommonGacha.CostData[] cost_list;

                public GachaCardData[] CardInfoList => this.card_info_list;
                public Common.ItemData[] TicketList => this.ticket_list;
                public Common.UserData UserData => this.user_data;
                public Common.LimitBoostData LimitBoostInfo => this.limit_boost_info;
                public CommonGacha.CostData[] CostList => this.cost_list;

                /// <summary>
                /// A card drawn.
                /// </summary>
                [Serializable]
                public class GachaCardData
                {
                    /// <summary>
                    /// card_type sits beside card_info instead of inside it, so each drawn card
                    /// carries its type apart from the shared Common.CardData.
                    /// </summary>
                    [SerializeField] private int card_type;
                    [SerializeField] private Common.CardData card_info;
                    /// <summary>
                    /// A string kept as sent; nothing here parses it.
                    /// </summary>
                    [SerializeField] private string appearance_production_words;

                    public int CardType => this.card_type;
                    public Common.CardData CardInfo => this.card_info;
                    public string AppearanceProductionWords => this.appearance_production_words;
                }
            }
        }
    }
}
