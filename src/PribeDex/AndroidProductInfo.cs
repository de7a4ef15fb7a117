/*
 * Adapts a SkuDetails record to the ProductInfo shape, passing its text fields through unchanged
 * and converting the micro-unit price to a float.
 */
namespace PribeDex {
    internal class AndroidProductInfo : ProductInfo {
        SkuDetails info;

        public AndroidProductInfo (SkuDetails obj) {
            info = obj;
        }

        public override string productId {
            get { return info.sku; }
        }

        public override string title {
            get { return info.title; }
        }

        public override string description {
            get { return info.description; }
        }

        public override string displayedPrice {
            get { return info.price; }
        }

        public override string currency {
            get { return info.priceCurrencyCode; }
        }

        public override float price {
            // The amount is in millionths of the currency unit, so 1990000 becomes 1.99; dividing
            // happens in double before narrowing to float.
            get { return (float) (info.priceAmountMicros / 1000000.0); }
        }

    }
}
