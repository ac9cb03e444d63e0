/*
 * Builds the "transactionFailed" analytics event at version 1. It has the same ten keys and
 * setters as EventTransactionCompleted, plus tx_error for the failure. Each setter adds one
 * parameter through AddParam and returns this, so a caller chains only the fields it knows at the
 * point of failure. The receipt date is converted to a UTC text stamp before it is stored.
 */
using System;

namespace DRAVETIA.Event
{
    /// <summary>
    /// Inform that a transaction on the game has failed.
    /// </summary>
    public sealed class EventTransactionFailed : EventEntity<EventTransactionFailed>
    {

        private const string EVENT_NAME = "transactionFailed";
        private const int EVENT_VERSION = 1;

        internal const string REPR_SCENE_NAME = "scene_name";
        internal const string REPR_FLOW_NAME = "flow_name";
        internal const string REPR_STORE = "store";
        internal const string REPR_PRODUCT_ID = "product_id";
        internal const string REPR_PRODUCT_NAME = "product_name";
        internal const string REPR_PRODUCT_PRICE = "product_price";
        internal const string REPR_CURRENCY_TYPE = "currency_type";
        internal const string REPR_TRANSACTION_ID = "tx_id";
        /// <summary>
        /// tx_error is the one key this class has that the completed and initiated events lack.
        /// </summary>
        internal const string REPR_TRANSACTION_ERROR_CODE = "tx_error";
        internal const string REPR_RECEIPT_DATE = "receipt_date";
        internal const string REPR_RECEIPT_INFO = "receipt_info";

        public EventTransactionFailed() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventTransactionFailed SetSceneName(string sceneName)
        {
            this.AddParam(EventTransactionFailed.REPR_SCENE_NAME, sceneName);
            return this;
        }
        public EventTransactionFailed SetFlowName(string flowName)
        {
            this.AddParam(EventTransactionFailed.REPR_FLOW_NAME, flowName);
            return this;
        }
        public EventTransactionFailed SetStoreId(string storeId)
        {
            this.AddParam(EventTransactionFailed.REPR_STORE, storeId);
            return this;
        }
        public EventTransactionFailed SetProductId(string productId)
        {
            this.AddParam(EventTransactionFailed.REPR_PRODUCT_ID, productId);
            return this;
        }
        public EventTransactionFailed SetProductName(string productName)
        {
            this.AddParam(EventTransactionFailed.REPR_PRODUCT_NAME, productName);
            return this;
        }
        /// <summary>
        /// The price is taken as an int, as in the other transaction events.
        /// </summary>
        public EventTransactionFailed SetProductPrice(int productPrice)
        {
            this.AddParam(EventTransactionFailed.REPR_PRODUCT_PRICE, productPrice);
            return this;
        }
        public EventTransactionFailed SetCurrencyType(string currencyType)
        {
            this.AddParam(EventTransactionFailed.REPR_CURRENCY_TYPE, currencyType);
            return this;
        }
        public EventTransactionFailed SetTransactionId(string transactionId)
        {
            this.AddParam(EventTransactionFailed.REPR_TRANSACTION_ID, transactionId);
            return this;
        }
        /// <summary>
        /// The error is recorded as a string, so the caller must convert a numeric code to text.
        /// The stored value is whatever text is passed.
        /// </summary>
        public EventTransactionFailed SetTransactionErrorCode(string errorResponse)
        {
            this.AddParam(EventTransactionFailed.REPR_TRANSACTION_ERROR_CODE, errorResponse);
            return this;
        }
        /// <summary>
        /// A DateTime of Kind Utc keeps its time, while a Local or Unspecified one is shifted. For
        /// example, 09:00 in a zone at UTC-5 becomes 14:00:00Z.
        /// </summary>
        public EventTransactionFailed SetReceiptDate(DateTime date)
        {
            // The Z in the pattern is written out as-is, so the value is converted to UTC first,
            // and written with the invariant culture's calendar and separators.
            this.AddParam(EventTransactionFailed.REPR_RECEIPT_DATE, date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture));
            return this;
        }
        public EventTransactionFailed SetReceiptInfo(string info)
        {
            this.AddParam(EventTransactionFailed.REPR_RECEIPT_INFO, info);
            return this;
        }
    }


}
