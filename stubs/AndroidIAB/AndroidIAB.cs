// Stand-in for the Android billing plugin's AndroidIAB (the store is not available here): the store
// lists products and records purchases, which stay owned until consumed. A purchase is answered
// unpaid (the user cancels) unless a test has set the next answer with SetNextPurchaseAnswer.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PribeDex
{
    public static class AndroidIAB
    {
        private static bool isReady = true;
        private static StoreAnswer nextAnswer = StoreAnswer.Cancel;
        private static int orderCount;
        private static readonly Dictionary<string, SkuDetails> catalog = new Dictionary<string, SkuDetails>();
        private static readonly List<Purchase> inventory = new List<Purchase>();

        /// <summary>Whether the store can take payments.</summary>
        public static bool canMakePayment()
        {
            return isReady;
        }

        /// <summary>
        /// Answers the details of the given products. A product no test has set is listed under its
        /// own id at 480 yen, the price the shop itself shows when the store lists nothing.
        /// </summary>
        public static void getItemDetails(string[] skus, Action<IabResult, List<ProductInfo>> callback)
        {
            if (!isReady)
            {
                callback(new IabResult(IabResult.Error, "billing service unavailable"), new List<ProductInfo>());
                return;
            }
            var products = new List<ProductInfo>();
            foreach (var sku in skus)
            {
                SkuDetails details;
                if (!catalog.TryGetValue(sku, out details))
                {
                    details = new SkuDetails { sku = sku, title = sku, description = string.Empty, price = "¥480", priceCurrencyCode = "JPY", priceAmountMicros = 480000000 };
                }
                products.Add(new SkuProductInfo(details));
            }
            callback(new IabResult(IabResult.Ok, "ok"), products);
        }

        /// <summary>
        /// Starts the store's purchase dialog. Returns false when the store cannot start it (not
        /// ready, or no product); otherwise the callback gets the answer set for this purchase.
        /// </summary>
        public static bool buyItem(ProductInfo product, string developerPayload, string obfuscatedAccountId, Action<IabResult, Purchase> callback)
        {
            if (!isReady || product == null)
            {
                return false;
            }
            var answer = nextAnswer;
            nextAnswer = StoreAnswer.Cancel;
            switch (answer)
            {
                case StoreAnswer.Paid:
                    var purchase = CreatePurchase(product.productId, developerPayload, obfuscatedAccountId, 0);
                    inventory.Add(purchase);
                    callback(new IabResult(IabResult.Ok, "ok"), purchase);
                    break;
                case StoreAnswer.Pending:
                    callback(new IabResult(IabResult.Pending, "pending in case of using parental control restriction."), CreatePurchase(product.productId, developerPayload, obfuscatedAccountId, 4));
                    break;
                case StoreAnswer.Error:
                    callback(new IabResult(IabResult.Error, "error with network."), null);
                    break;
                default:
                    callback(new IabResult(IabResult.UserCancelled, "cancel order."), null);
                    break;
            }
            return true;
        }

        /// <summary>Consumes an owned purchase, so that it leaves the inventory.</summary>
        public static void consumeItem(Purchase purchase, Action<IabResult, Purchase> callback)
        {
            int index = purchase == null ? -1 : inventory.FindIndex(p => p.purchaseToken == purchase.purchaseToken);
            if (index < 0)
            {
                callback(new IabResult(IabResult.Error, "item not owned"), purchase);
                return;
            }
            inventory.RemoveAt(index);
            callback(new IabResult(IabResult.Ok, "ok"), purchase);
        }

        /// <summary>Answers the purchases paid but not yet consumed.</summary>
        public static void getInventory(Action<IabResult, List<Purchase>> callback)
        {
            if (!isReady)
            {
                callback(new IabResult(IabResult.Error, "billing service unavailable"), new List<Purchase>());
                return;
            }
            callback(new IabResult(IabResult.Ok, "ok"), new List<Purchase>(inventory));
        }

        /// <summary>For tests: the answer the next purchase gets (afterwards purchases are cancelled again).</summary>
        public static void SetNextPurchaseAnswer(StoreAnswer answer)
        {
            nextAnswer = answer;
        }

        /// <summary>For tests: a purchase paid in an earlier run of the game that closed before consuming it.</summary>
        public static void AddUnfinishedPurchase(string productId)
        {
            inventory.Add(CreatePurchase(productId, string.Empty, string.Empty, 0));
        }

        /// <summary>For tests: whether the store can take payments.</summary>
        public static void SetCanMakePayment(bool ready)
        {
            isReady = ready;
        }

        /// <summary>For tests: a product's details as the store lists them.</summary>
        public static void SetProduct(SkuDetails details)
        {
            catalog[details.sku] = details;
        }

        /// <summary>For tests: the purchases paid but not yet consumed.</summary>
        public static IReadOnlyList<Purchase> Inventory
        {
            get { return inventory; }
        }

        /// <summary>For tests: a fresh store (ready, no products set, nothing owned, purchases cancelled).</summary>
        public static void Reset()
        {
            isReady = true;
            nextAnswer = StoreAnswer.Cancel;
            catalog.Clear();
            inventory.Clear();
        }

        private static Purchase CreatePurchase(string productId, string developerPayload, string obfuscatedAccountId, int purchaseState)
        {
            orderCount++;
            string orderId = string.Format("GPA.0000-0000-0000-{0:D5}", orderCount);
            string token = Guid.NewGuid().ToString("N");
            long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var json = new StringBuilder();
            json.Append('{');
            AppendField(json, "orderId", orderId).Append(',');
            AppendField(json, "packageName", Application.identifier).Append(',');
            AppendField(json, "productId", productId).Append(',');
            json.Append("\"purchaseTime\":").Append(time).Append(',');
            json.Append("\"purchaseState\":").Append(purchaseState).Append(',');
            AppendField(json, "developerPayload", developerPayload).Append(',');
            AppendField(json, "obfuscatedAccountId", obfuscatedAccountId).Append(',');
            AppendField(json, "purchaseToken", token);
            json.Append('}');
            return new Purchase(productId, orderId, token, developerPayload, time, purchaseState, json.ToString());
        }

        private static StringBuilder AppendField(StringBuilder json, string name, string value)
        {
            json.Append('"').Append(name).Append("\":\"");
            foreach (char c in value ?? string.Empty)
            {
                if (c == '"' || c == '\\') json.Append('\\').Append(c);
                else if (c < ' ') json.AppendFormat("\\u{0:x4}", (int)c);
                else json.Append(c);
            }
            return json.Append('"');
        }

        /// <summary>A listed product, read from its store details.</summary>
        private class SkuProductInfo : ProductInfo
        {
            private readonly SkuDetails info;

            public SkuProductInfo(SkuDetails info)
            {
                this.info = info;
            }

            public override string productId { get { return info.sku; } }
            public override string title { get { return info.title; } }
            public override string description { get { return info.description; } }
            public override string displayedPrice { get { return info.price; } }
            public override string currency { get { return info.priceCurrencyCode; } }
            public override float price { get { return (float)(info.priceAmountMicros / 1000000.0); } }
        }
    }
}
