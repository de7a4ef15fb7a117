/*
 * Holds the shared key, session id and server timestamp that are carried from one request to the
 * next.
 */
using UnityEngine;
using UnityEngine.Networking;


namespace VELBEVEX.Network
{
    /// <summary>
    /// ネットワーク全般に関わる情報
    /// </summary>
    public class NetworkActivity
    {
        public NetworkActivity(string sharedKey)
        {
            SharedKey = sharedKey;
        }

        public string SharedKey { get; private set; }
        public string SessionId { get; private set; }
        public long TimeStamp { get; private set; }

        /// <summary>
        /// Timestamp is always replaced. An empty or null key or session id leaves the previous
        /// value in place, so SessionId stays null until a non-empty one arrives.
        /// </summary>
        public void Update(string sharedKey, string sessionId, long timeStamp)
        {
            TimeStamp = timeStamp;

            if (!string.IsNullOrEmpty(sharedKey)) { SharedKey = sharedKey; }
            if (!string.IsNullOrEmpty(sessionId)) { SessionId = sessionId; }
        }
    }
}
