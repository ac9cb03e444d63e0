/*
 * Builds the "transactionCompleted" analytics event at version 1. Ten keys cover the scene and
 * flow, the store, the product's id, name and price, the currency, the transaction id, and the
 * receipt date and info. Each key has one chained setter that calls AddParam once and returns
 * this. SetReceiptDate is the only setter that transforms its input, turning a DateTime into UTC
 * text. The key set matches EventTransactionInitiated exactly, and EventTransactionFailed apart
 * from its tx_error key.
 */
using System;

namespace DRAVETIA.Event
{
    /// <summary>
    /// Inform that a transaction on the game has been completed.
    /// </summary>
    public sealed class EventTransactionCompleted : EventEntity<EventTransactionCompleted>
    {

        private const string EVENT_NAME = "transactionCompleted";
        private const int EVENT_VERSION = 1;

        internal const string REPR_SCENE_NAME = "scene_name";
        internal const string REPR_FLOW_NAME = "flow_name";
        internal const string REPR_STORE = "store";
        internal const string REPR_PRODUCT_ID = "product_id";
        internal const string REPR_PRODUCT_NAME = "product_name";
        /// <summary>
        /// product_price is an int, so the caller must convert a price with a fractional part
        /// before it can be passed in.
        /// </summary>
        internal const string REPR_PRODUCT_PRICE = "product_price";
        internal const string REPR_CURRENCY_TYPE = "currency_type";
        internal const string REPR_TRANSACTION_ID = "tx_id";
        internal const string REPR_RECEIPT_DATE = "receipt_date";
        internal const string REPR_RECEIPT_INFO = "receipt_info";

        public EventTransactionCompleted() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventTransactionCompleted SetSceneName(string sceneName)
        {
            this.AddParam(EventTransactionCompleted.REPR_SCENE_NAME, sceneName);
            return this;
        }
        public EventTransactionCompleted SetFlowName(string flowName)
        {
            this.AddParam(EventTransactionCompleted.REPR_FLOW_NAME, flowName);
            return this;
        }
        /// <summary>
        /// The store id goes under the key "store".
        /// </summary>
        public EventTransactionCompleted SetStoreId(string storeId)
        {
            this.AddParam(EventTransactionCompleted.REPR_STORE, storeId);
            return this;
        }
        public EventTransactionCompleted SetProductId(string productId)
        {
            this.AddParam(EventTransactionCompleted.REPR_PRODUCT_ID, productId);
            return this;
        }
        public EventTransactionCompleted SetProductName(string productName)
        {
            this.AddParam(EventTransactionCompleted.REPR_PRODUCT_NAME, productName);
            return this;
        }
        /// <summary>
        /// The int price is passed to AddParam without any scaling or check on its range.
        /// </summary>
        public EventTransactionCompleted SetProductPrice(int productPrice)
        {
            this.AddParam(EventTransactionCompleted.REPR_PRODUCT_PRICE, productPrice);
            return this;
        }
        public EventTransactionCompleted SetCurrencyType(string currencyType)
        {
            this.AddParam(EventTransactionCompleted.REPR_CURRENCY_TYPE, currencyType);
            return this;
        }
        public EventTransactionCompleted SetTransactionId(string transactionId)
        {
            this.AddParam(EventTransactionCompleted.REPR_TRANSACTION_ID, transactionId);
            return this;
        }
        /// <summary>
        /// For example, a Local DateTime of 14:30:05 in a zone at UTC+2 is written with the time
        /// 12:30:05Z. A value whose Kind is Utc keeps its clock time, and one whose Kind is
        /// Unspecified is treated as local.
        /// </summary>
        public EventTransactionCompleted SetReceiptDate(DateTime date)
        {
            // The Z in the pattern is written out as-is, so the value is converted to UTC first,
            // and written with the invariant culture's calendar and separators.
            this.AddParam(EventTransactionCompleted.REPR_RECEIPT_DATE, date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture));
            return this;
        }
        /// <summary>
        /// Receipt info is stored as a single string, so the caller must turn any structured
        /// receipt data into text first.
        /// </summary>
        public EventTransactionCompleted SetReceiptInfo(string info)
        {
            this.AddParam(EventTransactionCompleted.REPR_RECEIPT_INFO, info);
            return this;
        }
    }
}
