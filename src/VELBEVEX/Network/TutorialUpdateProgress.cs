/*
 * Sends one progress int to record how far the tutorial has got. The reply is read as an
 * EmptyResponse, and the value passes through unchecked.
 */
using System;
using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// tutorial/update_progress: records the tutorial's progress.
    /// </summary>
    public class TutorialUpdateProgress : Command<EmptyResponse, EmptyResponse.BasicData>
    {
        public TutorialUpdateProgress(int progress) : base(new RequestBody(progress))
        {
        }

        [Serializable]
        public class RequestBody : ApiRequest
        {
            [SerializeField] private int progress;

            public RequestBody(int progress)
            {
                this.progress = progress;
            }
        }
    }
}
