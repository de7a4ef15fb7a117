/*
 * Carries a network failure as an error level plus numeric ids. It is built either from a
 * client-side error type or from a server error id whose hundred-thousands part selects the level.
 */
using System;
using UnityEngine;


namespace VELBEVEX.Network
{
    public class NetworkException : Exception
    {
        private string message = string.Empty;

        public NetworkException()
        {
            this.ClientErrorType = ClientErrorType.Unknown;
            ErrorId = -1;
        }

        public NetworkException(ClientErrorType errorType)
        {
            this.ClientErrorType = errorType;
            // Timeouts and WWW errors are warnings; every other client error type is critical.
            switch (this.ClientErrorType)
            {
                case ClientErrorType.Timeout:
                case ClientErrorType.WWW:
                    this.ErrorLevel = ErrorLevel.Warning;
                    break;
                default:
                    this.ErrorLevel = ErrorLevel.Critical;
                    break;
            }

            ErrorId = errorType.GetHashCode();
        }

        public NetworkException(int serverErrorId)
        {
            this.Initialize(serverErrorId);
        }

        public ErrorLevel ErrorLevel { get; private set; }

        public ClientErrorType ClientErrorType { get; private set; }

        public int ErrorId { get; private set; }

        public int ErrorCode { get; private set; }

        /// <summary>
        /// Stays empty until SetMessage is called, since no message is passed to the base
        /// Exception.
        /// </summary>
        public override string Message { get { return this.message; } }

        private void Initialize(int errorId)
        {
            // Integer division splits the id; for example, 300042 gives (ErrorLevel)3 and an
            // ErrorCode of 42. A level of None becomes Critical, and ErrorCode is then computed
            // from Critical's number, so it can be negative.
            this.ErrorLevel = (ErrorLevel)(errorId / 100000);
            if (this.ErrorLevel == ErrorLevel.None)
            {
                this.ClientErrorType = ClientErrorType.Unknown;
                this.ErrorLevel = ErrorLevel.Critical;
            }

            ErrorId = errorId;
            this.ErrorCode = errorId - ((int)this.ErrorLevel * 100000);
        }

        public void SetMessage(string message)
        {
            this.message = message;
        }
    }
}
