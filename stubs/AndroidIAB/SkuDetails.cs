// Stand-in for the billing plugin's SkuDetails (the Android store plugin is not available here): a product's details as the store lists them.
namespace PribeDex
{
    public class SkuDetails
    {
        public string sku;
        public string title;
        public string description;
        /// <summary>The formatted price, e.g. "¥480".</summary>
        public string price;
        public string priceCurrencyCode;
        /// <summary>The price in millionths of the currency unit: 480 yen is 480000000.</summary>
        public long priceAmountMicros;
    }
}
