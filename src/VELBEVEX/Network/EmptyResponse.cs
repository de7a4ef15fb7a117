using System;

namespace VELBEVEX.Network
{
    /// <summary>
    /// The answer of a command whose callers read nothing but the session values.
    /// </summary>
    [Serializable]
    public class EmptyResponse : ApiResponse<EmptyResponse.BasicData>
    {
        [Serializable]
        public class BasicData : CommandBase.ResponseDataBase
        {
        }
    }
}
