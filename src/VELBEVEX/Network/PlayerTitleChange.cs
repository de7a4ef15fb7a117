/*
 * Defines the call that sets the user's title by id; it uses EmptyResponse, so the change is
 * confirmed only by the call itself and no data comes back.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// player/title_change: changes the user's title.
    /// </summary>
    public class PlayerTitleChange : Command<EmptyResponse, EmptyResponse.BasicData>
    {
        public PlayerTitleChange(int titleId) : base(new RequestBody(titleId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int title_id;

            public RequestBody(int titleId)
            {
                this.title_id = titleId;
            }
        }
    }
}
