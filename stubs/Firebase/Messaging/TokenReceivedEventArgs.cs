// Stand-in for Firebase Cloud Messaging's TokenReceivedEventArgs (Firebase is not available here).
using System;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        /// <summary>The device's registration token.</summary>
        public string Token { get; private set; }
    }
}
