/*
 * Command that asks for one character's costumes. The constructor wraps a character id in a
 * RequestBody. The response echoes that id alongside a list in which each entry pairs a card id
 * with a shared CostumeData and an open flag.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// dancer/costume: a character's costumes.
    /// </summary>
    public class DancerCostume : Command<DancerCostume.ResponseBody, DancerCostume.ResponseBody.BasicData>
    {
        public DancerCostume(int characterId) : base(new RequestBody(characterId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int character_id;

            public RequestBody(int characterId)
            {
                this.character_id = characterId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Because the response repeats character_id, a reply can be matched to the
                /// character that was requested.
                /// </summary>
                [SerializeField] private int character_id;
                [SerializeField] private DancerCostumeData[] dancer_costume_list;

                public int CharacterId => this.character_id;
                public DancerCostumeData[] DancerCostumeList => this.dancer_costume_list;

                /// <summary>
                /// A costume and whether it is open.
                /// </summary>
                [Serializable]
                public class DancerCostumeData
                {
                    [SerializeField] private int card_id;
                    [SerializeField] private Common.CostumeData dancer_costume;
                    /// <summary>
                    /// The open flag sits on each entry beside the costume data, so the list can
                    /// hold costumes that are not open.
                    /// </summary>
                    [SerializeField] private bool is_open_costume;

                    public int CardId => this.card_id;
                    public Common.CostumeData DancerCostume => this.dancer_costume;
                    public bool IsOpenCostume => this.is_open_costume;
                }
            }
        }
    }
}
