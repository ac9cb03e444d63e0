/*
 * Builds the "resourceObtained" analytics event at version 1, the counterpart of
 * EventResourceConsumed. The constructor presets flow_type to "source". The chained setters add
 * item id, type, amount and flow name, plus a product id and transaction id that the consumed
 * event lacks. Each setter writes one key through AddParam and returns this.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    ///  Inform that a resource has been obtained.
    /// </summary>
    public sealed class EventResourceObtained : EventEntity<EventResourceObtained>
    {
        private const string EVENT_NAME = "resourceObtained";
        private const int EVENT_VERSION = 1;

        internal const string REPR_ITEM_ID = "item_id";
        internal const string REPR_ITEM_TYPE = "item_type";
        internal const string REPR_ITEM_AMOUNT = "item_amount";
        internal const string REPR_FLOW_TYPE = "flow_type";
        internal const string REPR_FLOW_NAME = "flow_name";
        /// <summary>
        /// product_id and tx_id are the same strings the transaction event classes use.
        /// </summary>
        internal const string REPR_PRODUCT_ID = "product_id";
        internal const string REPR_TRANSACTION_ID = "tx_id";

        public EventResourceObtained () : 
                base(EVENT_NAME)
        {
            // This is added before any caller code runs, so every instance is marked as a source,
            // and no setter here overrides it.
            this.AddParam(EventResourceObtained.REPR_FLOW_TYPE, "source");
        }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventResourceObtained SetItemId(string id)
        {
            this.AddParam(EventResourceObtained.REPR_ITEM_ID, id);
            return this;
        }
        public EventResourceObtained SetItemType(string type)
        {
            this.AddParam(EventResourceObtained.REPR_ITEM_TYPE, type);
            return this;
        }
        public EventResourceObtained SetItemAmount(int amount)
        {
            this.AddParam(EventResourceObtained.REPR_ITEM_AMOUNT, amount);
            return this;
        }
        public EventResourceObtained SetFlowName(string flowName)
        {
            this.AddParam(EventResourceObtained.REPR_FLOW_NAME, flowName);
            return this;
        }
        /// <summary>
        /// Both ids are optional strings: the constructor needs neither, and they are added only if
        /// the caller chains these setters.
        /// </summary>
        public EventResourceObtained SetProductID(string productId)
        {
            this.AddParam(EventResourceObtained.REPR_PRODUCT_ID, productId);
            return this;
        }
        public EventResourceObtained SetTransactionID(string transactionId)
        {
            this.AddParam(EventResourceObtained.REPR_TRANSACTION_ID, transactionId);
            return this;
        }
    }
}
