/*
 * Builds the gacha/rate request for one gacha id and describes its answer in three nested levels.
 * Each kind of draw holds chances by rarity, and each rarity holds the chance of every card in it.
 * Every chance is a string, so none is parsed or summed here. The nesting must match the answer's
 * shape for Unity's serializer to fill the lists.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// gacha/rate: the chances of a gacha.
    /// </summary>
    public class GachaRate : Command<GachaRate.ResponseBody, GachaRate.ResponseBody.BasicData>
    {
        public GachaRate(int gachaId) : base(new RequestBody(gachaId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int gacha_id;

            public RequestBody(int gachaId)
            {
                this.gacha_id = gachaId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private DischargeConditionsData[] discharge_conditions_list;

                public DischargeConditionsData[] DischargeConditionsList => this.discharge_conditions_list;

                /// <summary>
                /// The chances of one kind of draw.
                /// </summary>
                [Serializable]
                public class DischargeConditionsData
                {
                    /// <summary>
                    /// A raw int code kept as sent; nothing here maps it to named kinds of draw.
                    /// </summary>
                    [SerializeField] private int conditions_type;
                    [SerializeField] private AppearanceProbabilityData[] appearance_probability_list;

                    public int ConditionsType => this.conditions_type;
                    public AppearanceProbabilityData[] AppearanceProbabilityList => this.appearance_probability_list;

                    /// <summary>
                    /// The chance of a rarity and of each card of it.
                    /// </summary>
                    [Serializable]
                    public class AppearanceProbabilityData
                    {
                        [SerializeField] private int rarity;
                        /// <summary>
                        /// A string, not a number; it is not parsed here, and nothing checks it
                        /// against the card rates listed below it.
                        /// </summary>
                        [SerializeField] private string rate;
                        /// <summary>
                        /// This CardData is the class nested just below, not Common.CardData;
                        /// inside this scope the short name resolves to the nested one.
                        /// </summary>
                        [SerializeField] private CardData[] card_list;

                        public int Rarity => this.rarity;
                        public string Rate => this.rate;
                        public CardData[] CardList => this.card_list;

                        /// <summary>
                        /// The chance of a card.
                        /// </summary>
                        [Serializable]
                        public class CardData
                        {
                            [SerializeField] private int card_id;
                            [SerializeField] private string card_name;
                            /// <summary>
                            /// Each card has its own rate string beside its rarity's rate, and the
                            /// two are kept independent.
                            /// </summary>
                            [SerializeField] private string rate;
                            /// <summary>
                            /// Only stored; the list is not sorted by it here.
                            /// </summary>
                            [SerializeField] private int sort_weighting;
                            /// <summary>
                            /// A raw int code kept as sent; nothing here maps it to named values.
                            /// </summary>
                            [SerializeField] private int pickup_type;

                            public int CardId => this.card_id;
                            public string CardName => this.card_name;
                            public string Rate => this.rate;
                            public int SortWeighting => this.sort_weighting;
                            public int PickupType => this.pickup_type;
                        }
                    }
                }
            }
        }
    }
}
