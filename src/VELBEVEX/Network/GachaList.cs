/*
 * Describes the answer to gacha/list, a call with no body of its own, since the implicit
 * constructor calls the base's parameterless one. The answer lists every gacha with its texts,
 * period, costs and cards. It also carries the user's tickets, the user data and two limit boost
 * values. GachaPlay's answer uses the same Common.ItemData, Common.UserData and
 * CommonGacha.CostData types for those parts.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// gacha/list: the gachas, the tickets and the stars.
    /// </summary>
    public class GachaList : Command<GachaList.ResponseBody, GachaList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private GachaData[] gacha_list;
                [SerializeField] private Common.ItemData[] ticket_list;
                [SerializeField] private Common.UserData user_data;
                /// <summary>
                /// Two plain ints here, while GachaPlay's answer carries the limit boost as one
                /// Common.LimitBoostData object.
                /// </summary>
                [SerializeField] private int limit_boost_num;
                [SerializeField] private int limit_boost_gauge_value;

                public GachaData[] GachaList => this.gacha_list;
                public Common.ItemData[] TicketList => this.ticket_list;
                public Common.UserData UserData => this.user_data;
                public int LimitBoostNum => this.limit_boost_num;
                public int LimitBoostGaugeValue => this.limit_boost_gauge_value;

                /// <summary>
                /// A gacha.
                /// </summary>
                [Serializable]
                public class GachaData
                {
                    [SerializeField] private int gacha_id;
                    /// <summary>
                    /// gacha_type and bonus_type stay raw int codes; nothing here maps them to
                    /// named kinds.
                    /// </summary>
                    [SerializeField] private int gacha_type;
                    [SerializeField] private string gacha_title;
                    [SerializeField] private string gacha_description;
                    /// <summary>
                    /// A string kept as sent, not parsed into dates.
                    /// </summary>
                    [SerializeField] private string duration;
                    [SerializeField] private int bonus_type;
                    /// <summary>
                    /// A gacha can hold several costs; the array is kept exactly as the answer
                    /// sends it.
                    /// </summary>
                    [SerializeField] private CommonGacha.CostData[] cost_list;
                    [SerializeField] private CardInfoData[] card_info_list;

                    public int GachaId => this.gacha_id;
                    public int GachaType => this.gacha_type;
                    public string GachaTitle => this.gacha_title;
                    public string GachaDescription => this.gacha_description;
                    public string Duration => this.duration;
                    public int BonusType => this.bonus_type;
                    public CommonGacha.CostData[] CostList => this.cost_list;
                    public CardInfoData[] CardInfoList => this.card_info_list;

                    /// <summary>
                    /// A card the gacha gives.
                    /// </summary>
                    [Serializable]
                    public class CardInfoData
                    {
                        /// <summary>
                        /// The card is wrapped together with two flags rather than flattened, so
                        /// the card details come from Common.CardData and only has_costume and
                        /// has_killer_trick live here.
                        /// </summary>
                        [SerializeField] private Common.CardData card_info;
                        [SerializeField] private bool has_costume;
                        [SerializeField] private bool has_killer_trick;

                        public Common.CardData CardInfo => this.card_info;
                        public bool HasCostume => this.has_costume;
                        public bool HasKillerTrick => this.has_killer_trick;
                    }
                }
            }
        }
    }
}
