// Stand-in for the billing plugin's IabResult (the Android store plugin is not available here): the store's answer code and message.
namespace PribeDex
{
    public class IabResult
    {
        /// <summary>Answer codes: 0 OK, -1 error, -3 pending (parental approval), -1005 cancelled by the user.</summary>
        public const int Ok = 0;
        public const int Error = -1;
        public const int Pending = -3;
        public const int UserCancelled = -1005;

        public int code;
        public string message;

        public IabResult(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public bool isSuccess()
        {
            return code == Ok;
        }

        public override string ToString()
        {
            return string.Format("IabResult: {0} ({1})", code, message);
        }
    }
}
