// Stand-in for Firebase Cloud Messaging (Firebase is not available here): no device registers with
// the service, so no token or message ever arrives.
using System;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        /// <summary>Raised when the service gives this device its registration token.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}
