/*
 * Defines the call that claims a single present. The constructor wraps the present id in a
 * RequestBody and hands it to the Command base, so a request cannot be built without an id. The
 * response data reports what was granted in three separate parts, a reward, a card and a limit
 * boost, next to two integer codes. Callers read the part they need through the read-only getters.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// home/present_get: receives a present.
    /// </summary>
    public class HomePresentGet : Command<HomePresentGet.ResponseBody, HomePresentGet.ResponseBody.BasicData>
    {
        public HomePresentGet(int presentId) : base(new RequestBody(presentId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// Unity serializes this field under its own name, so renaming it changes the key the
            /// present id is sent under.
            /// </summary>
            [SerializeField] private int present_id;

            public RequestBody(int presentId)
            {
                this.present_id = presentId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// card_type and receive_message_type are kept as raw ints with no mapping here, so
                /// their meaning rests with whoever reads CardType and ReceiveMessageType.
                /// </summary>
                [SerializeField] private int card_type;
                [SerializeField] private int receive_message_type;
                [SerializeField] private Common.RewardData present_info;
                [SerializeField] private Common.CardData card_info;
                [SerializeField] private Common.LimitBoostData limit_boost_info;

                public int CardType => this.card_type;
                public int ReceiveMessageType => this.receive_message_type;
                public Common.RewardData PresentInfo => this.present_info;
                public Common.CardData CardInfo => this.card_info;
                public Common.LimitBoostData LimitBoostInfo => this.limit_boost_info;
            }
        }
    }
}
