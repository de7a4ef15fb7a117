/*
 * Builds the dancer/voice_list request from one character id and describes the shape of its
 * answer, which is a list of voice ids with titles. The constructor wraps the id in a RequestBody
 * and hands it to the base Command. The base's type arguments tie this call to ResponseBody and
 * its BasicData.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// dancer/voice_list: the voices of a character.
    /// </summary>
    public class DancerVoiceList : Command<DancerVoiceList.ResponseBody, DancerVoiceList.ResponseBody.BasicData>
    {
        /// <summary>
        /// The id goes into the body unchanged; for example, new DancerVoiceList(3) builds a body
        /// whose character_id is 3.
        /// </summary>
        public DancerVoiceList(int characterId) : base(new RequestBody(characterId))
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
                [SerializeField] private DancerVoiceData[] dancer_voice_list;

                public DancerVoiceData[] DancerVoiceList => this.dancer_voice_list;

                /// <summary>
                /// A voice.
                /// </summary>
                [Serializable]
                public class DancerVoiceData
                {
                    [SerializeField] private int voice_id;
                    [SerializeField] private string title;

                    public int VoiceId => this.voice_id;
                    public string Title => this.title;
                }
            }
        }
    }
}
