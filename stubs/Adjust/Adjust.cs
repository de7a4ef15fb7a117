// Stand-in for the Adjust SDK's Adjust class (Adjust is not available here): no attribution service
// runs, so the device has no Adjust id.
namespace com.adjust.sdk
{
    public class Adjust
    {
        /// <summary>The Adjust device id; empty, as before the SDK has reported one.</summary>
        public static string getAdid()
        {
            return string.Empty;
        }
    }
}
