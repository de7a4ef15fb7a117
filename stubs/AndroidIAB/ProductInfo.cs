// Stand-in for the billing plugin's ProductInfo (the Android store plugin is not available here): a store product as the shop shows it.
namespace PribeDex
{
    public abstract class ProductInfo
    {
        public abstract string productId { get; }
        public abstract string title { get; }
        public abstract string description { get; }
        /// <summary>The price as the store formats it for display, e.g. "¥480".</summary>
        public abstract string displayedPrice { get; }
        /// <summary>ISO 4217 code, e.g. "JPY".</summary>
        public abstract string currency { get; }
        public abstract float price { get; }
    }
}
