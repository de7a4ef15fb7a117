/*
 * Holds only a response shape and defines no constructor or request body. The reply wraps one card
 * in CardInfoData, which holds a Common.CardData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// tutorial/gacha: the tutorial's draw.
    /// </summary>
    public class TutorialGacha : Command<TutorialGacha.ResponseBody, TutorialGacha.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Despite its list-like name, this holds one CardInfoData object, not an array, so
                /// the caller reads CardInfoList.CardInfo.
                /// </summary>
                [SerializeField] private CardInfoData card_info_list;

                public CardInfoData CardInfoList => this.card_info_list;

                /// <summary>
                /// The card drawn.
                /// </summary>
                [Serializable]
                public class CardInfoData
                {
                    [SerializeField] private Common.CardData card_info;

                    public Common.CardData CardInfo => this.card_info;
                }
            }
        }
    }
}
