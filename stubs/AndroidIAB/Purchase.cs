// Stand-in for the billing plugin's Purchase (the Android store plugin is not available here): one purchase the store has recorded, with its receipt.
namespace PribeDex
{
    public class Purchase
    {
        public string productId;
        public string orderId;
        public string purchaseToken;
        public string developerPayload;
        public long purchaseTime;
        /// <summary>0 purchased, 4 pending (the store's purchaseState).</summary>
        public int purchaseState;

        private readonly string originalJson;

        public Purchase(string productId, string orderId, string purchaseToken, string developerPayload, long purchaseTime, int purchaseState, string originalJson)
        {
            this.productId = productId;
            this.orderId = orderId;
            this.purchaseToken = purchaseToken;
            this.developerPayload = developerPayload;
            this.purchaseTime = purchaseTime;
            this.purchaseState = purchaseState;
            this.originalJson = originalJson;
        }

        /// <summary>The receipt the game sends to its server: the purchase data as the store wrote it.</summary>
        public string getReceipt()
        {
            return originalJson;
        }
    }
}
