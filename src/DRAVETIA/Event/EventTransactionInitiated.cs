/*
 * Builds the "transactionInitiated" analytics event at version 1. Its ten keys and chained setters
 * are the same as EventTransactionCompleted's. That lets the same scene, product, price, currency,
 * transaction id and receipt fields be reported at each stage; only the event name sent to the
 * base constructor differs. Receipt dates are turned into UTC text before AddParam sees them.
 */
using System;

namespace DRAVETIA.Event
{
    /// <summary>
    ///  Inform that a transaction on the game has been initiated.
    /// </summary>
    public sealed class EventTransactionInitiated : EventEntity<EventTransactionInitiated>
    {

        private const string EVENT_NAME = "transactionInitiated";
        private const int EVENT_VERSION = 1;

        /// <summary>
        /// These key strings are the same as in the completed and failed transaction events, so the
        /// stages share field names.
        /// </summary>
        internal const string REPR_SCENE_NAME = "scene_name";
        internal const string REPR_FLOW_NAME = "flow_name";
        internal const string REPR_STORE = "store";
        internal const string REPR_PRODUCT_ID = "product_id";
        internal const string REPR_PRODUCT_NAME = "product_name";
        internal const string REPR_PRODUCT_PRICE = "product_price";
        internal const string REPR_CURRENCY_TYPE = "currency_type";
        internal const string REPR_TRANSACTION_ID = "tx_id";
        internal const string REPR_RECEIPT_DATE = "receipt_date";
        internal const string REPR_RECEIPT_INFO = "receipt_info";

        public EventTransactionInitiated() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        /// <summary>
        /// Each setter in this class adds exactly one key and returns this; the order of calls in a
        /// chain does not change which keys are written.
        /// </summary>
        public EventTransactionInitiated SetSceneName(string sceneName)
        {
            this.AddParam(EventTransactionInitiated.REPR_SCENE_NAME, sceneName);
            return this;
        }
        public EventTransactionInitiated SetFlowName(string flowName)
        {
            this.AddParam(EventTransactionInitiated.REPR_FLOW_NAME, flowName);
            return this;
        }
        public EventTransactionInitiated SetStoreId(string storeId)
        {
            this.AddParam(EventTransactionInitiated.REPR_STORE, storeId);
            return this;
        }
        public EventTransactionInitiated SetProductId(string productId)
        {
            this.AddParam(EventTransactionInitiated.REPR_PRODUCT_ID, productId);
            return this;
        }
        public EventTransactionInitiated SetProductName(string productName)
        {
            this.AddParam(EventTransactionInitiated.REPR_PRODUCT_NAME, productName);
            return this;
        }
        /// <summary>
        /// The int price matches the type of product_price in the other transaction events.
        /// </summary>
        public EventTransactionInitiated SetProductPrice(int productPrice)
        {
            this.AddParam(EventTransactionInitiated.REPR_PRODUCT_PRICE, productPrice);
            return this;
        }
        public EventTransactionInitiated SetCurrencyType(string currencyType)
        {
            this.AddParam(EventTransactionInitiated.REPR_CURRENCY_TYPE, currencyType);
            return this;
        }
        public EventTransactionInitiated SetTransactionId(string transactionId)
        {
            this.AddParam(EventTransactionInitiated.REPR_TRANSACTION_ID, transactionId);
            return this;
        }
        /// <summary>
        /// Seconds are the finest unit kept, because the pattern drops fractions of a second. For
        /// example, a UTC value of 10:15:30.750 is written as 10:15:30Z.
        /// </summary>
        public EventTransactionInitiated SetReceiptDate(DateTime date)
        {
            // The Z in the pattern is written out as-is, so the value is converted to UTC first,
            // and written with the invariant culture's calendar and separators.
            this.AddParam(EventTransactionInitiated.REPR_RECEIPT_DATE, date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture));
            return this;
        }
        /// <summary>
        /// The text is stored as given under receipt_info, with no parsing or length check here.
        /// </summary>
        public EventTransactionInitiated SetReceiptInfo(string info)
        {
            this.AddParam(EventTransactionInitiated.REPR_RECEIPT_INFO, info);
            return this;
        }
    }
}
