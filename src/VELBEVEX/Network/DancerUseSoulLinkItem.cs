/*
 * Command that spends a soul link item. The constructor packs a character id, a target id and an
 * item id into a RequestBody. The response reports a pleasure rating, the soul link item list, a
 * Common.TargetSoulLinkData for the link, any killer tricks gained and any rewards.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// dancer/use_soul_link_item: gives a present to grow a soul link.
    /// </summary>
    public class DancerUseSoulLinkItem : Command<DancerUseSoulLinkItem.ResponseBody, DancerUseSoulLinkItem.ResponseBody.BasicData>
    {
        public DancerUseSoulLinkItem(int characterId, int targetId, int itemId) : base(new RequestBody(characterId, targetId, itemId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int character_id;
            /// <summary>
            /// target_id and character_id are separate ids, and the constructor does not check that
            /// they differ.
            /// </summary>
            [SerializeField] private int target_id;
            [SerializeField] private int item_id;

            public RequestBody(int characterId, int targetId, int itemId)
            {
                this.character_id = characterId;
                this.target_id = targetId;
                this.item_id = itemId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private int pleasure_rating;
                [SerializeField] private Common.ItemData[] soul_link_item_list;
                [SerializeField] private Common.TargetSoulLinkData character_soul_link;
                /// <summary>
                /// Inside BasicData the bare name KillerTrickResultData resolves to the nested
                /// empty subclass, so this array is typed to it rather than to
                /// Common.KillerTrickResultData. Both serialize the same fields.
                /// </summary>
                [SerializeField] private KillerTrickResultData[] killer_trick_result_list;
                [SerializeField] private Common.RewardData[] soul_link_reward_list;

                public int PleasureRating => this.pleasure_rating;
                public Common.ItemData[] SoulLinkItemList => this.soul_link_item_list;
                public Common.TargetSoulLinkData CharacterSoulLink => this.character_soul_link;
                public KillerTrickResultData[] KillerTrickResultList => this.killer_trick_result_list;
                public Common.RewardData[] SoulLinkRewardList => this.soul_link_reward_list;

                /// <summary>
                /// A killer trick the soul link gave.
                /// </summary>
                [Serializable]
                public class KillerTrickResultData : Common.KillerTrickResultData
                {
                }
            }
        }
    }
}
