// Stand-in for VoxelBusters Native Plugins' Billing (in-app purchases): there is no store here,
// so billing answers unpaid. The product list request finds no products, and every purchase
// finishes with an error, its product id and no receipt, so the game credits nothing. Only a
// test's own call to BillingStandIn.CompleteNextPurchase makes the next purchase of that product
// go through.
// Results arrive on the main thread at the start of the next frame.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class Billing
    {
        public delegate void RequestForBillingProductsCompletion(BillingProduct[] products, string error);

        public delegate void BuyProductCompletion(BillingTransaction transaction);

        public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;

        public static event BuyProductCompletion DidFinishProductPurchaseEvent;

        internal const string Unavailable = "The store is not available";

        static Billing()
        {
            // A reset world starts with no listeners, as a new process would.
            Engine.Resetting += () =>
            {
                DidFinishRequestForBillingProductsEvent = null;
                DidFinishProductPurchaseEvent = null;
            };
        }

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            Engine.Post(() =>
            {
                if (DidFinishRequestForBillingProductsEvent != null)
                {
                    DidFinishRequestForBillingProductsEvent(new BillingProduct[0], Unavailable);
                }
            });
        }

        public void BuyProduct(BillingProduct product)
        {
            BillingTransaction transaction = BillingStandIn.TakePurchase(product);
            Engine.Post(() =>
            {
                if (DidFinishProductPurchaseEvent != null)
                {
                    DidFinishProductPurchaseEvent(transaction);
                }
            });
        }
    }

    /// <summary>A store product as configured in the plugin's settings.</summary>
    public class BillingProduct
    {
        public string ProductIdentifier { get; set; }
        public string LocalizedPrice { get; set; }
        public float Price { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencySymbol { get; set; }

        /// <summary>The game's analytics transaction id for the purchase under way.</summary>
        public string FireRoosterTx { get; set; }
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; internal set; }
        public string TransactionIdentifier { get; internal set; }
        public DateTime TransactionDateUTC { get; internal set; }
        public string TransactionReceipt { get; internal set; }
        public string RawPurchaseData { get; internal set; }
        public string Error { get; internal set; }
    }

    /// <summary>
    /// Stand-in only, for tests: no start, setting or game code calls it. Marks the next purchase
    /// of one product as made.
    /// </summary>
    public static class BillingStandIn
    {
        static string _nextPurchase;

        public static void CompleteNextPurchase(string productId)
        {
            _nextPurchase = productId;
        }

        internal static BillingTransaction TakePurchase(BillingProduct product)
        {
            var transaction = new BillingTransaction { TransactionDateUTC = DateTime.UtcNow, ProductIdentifier = product == null ? null : product.ProductIdentifier };
            if (product != null && _nextPurchase != null && product.ProductIdentifier == _nextPurchase)
            {
                _nextPurchase = null;
                transaction.TransactionIdentifier = Guid.NewGuid().ToString();
                transaction.RawPurchaseData = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    orderId = transaction.TransactionIdentifier,
                    productId = product.ProductIdentifier,
                    purchaseTime = new DateTimeOffset(transaction.TransactionDateUTC).ToUnixTimeMilliseconds(),
                    purchaseState = 0
                });
                transaction.TransactionReceipt = string.Empty;
            }
            else
            {
                transaction.Error = Billing.Unavailable + ": the purchase was not made";
            }
            return transaction;
        }
    }
}
