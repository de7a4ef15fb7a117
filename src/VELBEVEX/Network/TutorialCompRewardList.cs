/*
 * Holds only a response shape, because this command defines no request body of its own. Without a
 * constructor, it is built through the base class's parameterless constructor. The reply lists the
 * cards offered, each with an id, a name and a character id.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// tutorial/comp_reward_list: the cards to choose from at the end of the tutorial.
    /// </summary>
    public class TutorialCompRewardList : Command<TutorialCompRewardList.ResponseBody, TutorialCompRewardList.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// The offered cards arrive in the order the server sends them, and this class
                /// neither sorts nor filters them.
                /// </summary>
                [SerializeField] private RewardData[] reward_list;

                public RewardData[] RewardList => this.reward_list;

                /// <summary>
                /// A card to choose.
                /// </summary>
                [Serializable]
                public class RewardData
                {
                    /// <summary>
                    /// The card_id read here is the value to hand to TutorialGetReward when the
                    /// user picks this card.
                    /// </summary>
                    [SerializeField] private int card_id;
                    [SerializeField] private string card_name;
                    [SerializeField] private int character_id;

                    public int CardId => this.card_id;
                    public string CardName => this.card_name;
                    public int CharacterId => this.character_id;
                }
            }
        }
    }
}
