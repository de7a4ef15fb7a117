using UnityEngine;

namespace VELBEVEX.Network
{
    /// <summary>
    /// A command whose answer is TResponse carrying TData. Its ApiName comes from its class name by
    /// the rule written in NetworkManager.
    /// </summary>
    public abstract class Command<TResponse, TData> : CommandBase
        where TResponse : ApiResponse<TData>
        where TData : CommandBase.ResponseDataBase, new()
    {
        protected Command() : this(new ApiRequest())
        {
        }

        protected Command(ApiRequest request)
        {
            Request = request;
            ApiName = NetworkManager.ApiNameOf(GetType().Name);
        }

        /// <summary>
        /// The answer's data; null until an answer came.
        /// </summary>
        public TData ResponseData
        {
            get { return ResponseBase == null ? null : (TData)ResponseBase.Data; }
        }

        public override void SetResponseBody(string json)
        {
            ResponseBase = JsonUtility.FromJson<TResponse>(json);
        }
    }
}
