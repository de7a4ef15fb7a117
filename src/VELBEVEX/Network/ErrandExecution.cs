/*
 * Builds the errand/execution request from a set of character ids and one errand id, and reads a
 * single int, remaining_time, back from the answer.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// errand/execution: sends two characters on an errand.
    /// </summary>
    public class ErrandExecution : Command<ErrandExecution.ResponseBody, ErrandExecution.ResponseBody.BasicData>
    {
        public ErrandExecution(int[] characterIds, int errandId) : base(new RequestBody(characterIds, errandId))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int[] character_ids;
            [SerializeField] private int errand_id;

            public RequestBody(int[] characterIds, int errandId)
            {
                // The array is kept by reference, not copied, so changes the caller makes to it
                // afterwards show up in this body.
                this.character_ids = characterIds;
                this.errand_id = errandId;
            }
        }

        [Serializable]
        public class ResponseBody : ApiResponse<ResponseBody.BasicData>
        {
            [Serializable]
            public class BasicData : ResponseDataBase
            {
                /// <summary>
                /// Kept as the raw int the answer carries; no unit conversion happens here.
                /// </summary>
                [SerializeField] private int remaining_time;

                public int RemainingTime => this.remaining_time;
            }
        }
    }
}
