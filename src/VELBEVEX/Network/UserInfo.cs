/*
 * Holds the response shape for fetching everything the user holds. There is no request body and no
 * constructor, so it is built through the base's parameterless constructor. The reply's BasicData
 * gathers the user's name, rank, experience values, title, the free and paid star amounts and an
 * action value. It also carries the card, character, team and item lists plus a favourite team id.
 * Every member is a read-only property over a serialized field.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// user/info: all the user holds: values, cards, characters, teams and items.
    /// </summary>
    public class UserInfo : Command<UserInfo.ResponseBody, UserInfo.ResponseBody.BasicData>
    {
        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                [SerializeField] private string user_name;
                [SerializeField] private int rank;
                /// <summary>
                /// next_exp and next_max_exp are kept as the two ints sent, and this class computes
                /// nothing from them.
                /// </summary>
                [SerializeField] private int next_exp;
                [SerializeField] private int next_max_exp;
                [SerializeField] private int title_id;
                /// <summary>
                /// The free and paid star amounts arrive separately, so any total has to be added
                /// up by the reader.
                /// </summary>
                [SerializeField] private int free_star_value;
                [SerializeField] private int paid_star_value;
                /// <summary>
                /// This field uses the ValdeNor.User type rather than a Network.Common one.
                /// </summary>
                [SerializeField] private ValdeNor.User.UserActionValueData action_value;
                [SerializeField] private Common.CardData[] card_list;
                [SerializeField] private Common.CharacterData[] character_list;
                [SerializeField] private Common.TeamData[] team_list;
                [SerializeField] private int favorite_team_id;
                [SerializeField] private Common.ItemData[] item_list;

                public string UserName => this.user_name;
                public int Rank => this.rank;
                public int NextExp => this.next_exp;
                public int NextMaxExp => this.next_max_exp;
                public int TitleId => this.title_id;
                public int FreeStarValue => this.free_star_value;
                public int PaidStarValue => this.paid_star_value;
                public ValdeNor.User.UserActionValueData ActionValue => this.action_value;
                public Common.CardData[] CardList => this.card_list;
                public Common.CharacterData[] CharacterList => this.character_list;
                public Common.TeamData[] TeamList => this.team_list;
                public int FavoriteTeamId => this.favorite_team_id;
                public Common.ItemData[] ItemList => this.item_list;
            }
        }
    }
}
