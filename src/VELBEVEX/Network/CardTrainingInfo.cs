/*
 * API command that reads what a card's training screen needs. It sends the card id, and the
 * response exposes the training items, the values the skill tree adds, and one entry per card
 * level giving the exp to the next level and the three values.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// card/training_info: a card's training table and the training items.
    /// </summary>
    public class CardTrainingInfo : Command<CardTrainingInfo.ResponseBody, CardTrainingInfo.ResponseBody.BasicData>
    {
        /// <summary>
        /// Only the card id is sent; the level table comes back whole.
        /// </summary>
        public CardTrainingInfo(int cardId) : base(new RequestBody(cardId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            /// <summary>
            /// Serialized under its own name, so the name is the key sent.
            /// </summary>
            [SerializeField] private int card_id;

            public RequestBody(int cardId)
            {
                this.card_id = cardId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The same ItemData type that CardTraining returns after training.
                /// </summary>
                [SerializeField] private Common.ItemData[] training_item_list;
                /// <summary>
                /// A single object, not per level: the skill tree's three values.
                /// </summary>
                [SerializeField] private SkillTreeParamsData skill_tree_params;
                /// <summary>
                /// One entry per level; the order is the order the server sends.
                /// </summary>
                [SerializeField] private CardParamsData[] card_params_list;

                public Common.ItemData[] TrainingItemList => this.training_item_list;
                public SkillTreeParamsData SkillTreeParams => this.skill_tree_params;
                public CardParamsData[] CardParamsList => this.card_params_list;

                /// <summary>
                /// The values the skill tree adds.
                /// </summary>
                [Serializable]
                public class SkillTreeParamsData
                {
                    [SerializeField] private int active;
                    [SerializeField] private int stylish;
                    [SerializeField] private int elegant;

                    public int Active => this.active;
                    public int Stylish => this.stylish;
                    public int Elegant => this.elegant;
                }

                /// <summary>
                /// A level of the card and its values.
                /// </summary>
                [Serializable]
                public class CardParamsData
                {
                    [SerializeField] private int level;
                    /// <summary>
                    /// next_exp is stored per level and is a plain int.
                    /// </summary>
                    [SerializeField] private int next_exp;
                    /// <summary>
                    /// active, stylish and elegant are the same three values CardData and the skill
                    /// tree results carry.
                    /// </summary>
                    [SerializeField] private int active;
                    [SerializeField] private int stylish;
                    [SerializeField] private int elegant;

                    public int Level => this.level;
                    public int NextExp => this.next_exp;
                    public int Active => this.active;
                    public int Stylish => this.stylish;
                    public int Elegant => this.elegant;
                }
            }
        }
    }
}
