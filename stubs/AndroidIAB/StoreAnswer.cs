// Stand-in for the store's purchase dialog (the Android store plugin is not available here): the answers a purchase can get, chosen by a test.
namespace PribeDex
{
    public enum StoreAnswer
    {
        /// <summary>The user closes the store's dialog without paying (the default answer).</summary>
        Cancel,
        /// <summary>The user pays; the purchase is recorded with a receipt until it is consumed.</summary>
        Paid,
        /// <summary>The purchase waits for a parent's approval (parental control); nothing is paid yet.</summary>
        Pending,
        /// <summary>The store cannot be reached.</summary>
        Error
    }
}
