/*
 * API command that trains a card with items. It sends the card id and an item list string, and the
 * response returns the card as it stands after training together with the training items.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// card/training: trains a card with items.
    /// </summary>
    public class CardTraining : Command<CardTraining.ResponseBody, CardTraining.ResponseBody.BasicData>
    {
        /// <summary>
        /// The item list is sent as one string, unchanged; its format is up to the caller.
        /// </summary>
        public CardTraining(int cardId, string useItemList) : base(new RequestBody(cardId, useItemList))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int card_id;
            /// <summary>
            /// Serialized under its own name, so the name is the key sent.
            /// </summary>
            [SerializeField] private string use_item_list;

            public RequestBody(int cardId, string useItemList)
            {
                this.card_id = cardId;
                this.use_item_list = useItemList;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// A full CardData, so callers can replace their copy of the card with this one.
                /// </summary>
                [SerializeField] private Common.CardData card_after_training;
                [SerializeField] private Common.ItemData[] training_item_list;

                public Common.CardData CardAfterTraining => this.card_after_training;
                public Common.ItemData[] TrainingItemList => this.training_item_list;
            }
        }
    }
}
