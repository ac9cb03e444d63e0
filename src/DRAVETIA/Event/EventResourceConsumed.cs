/*
 * Builds the "resourceConsumed" analytics event at version 1. The constructor presets flow_type to
 * "sink". The chained setters add item id, type, amount and flow name. No setter in this class
 * changes flow_type, which is what separates it from EventResourceObtained.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    ///  Inform that a resource has been consumed.
    /// </summary>
    public sealed class EventResourceConsumed : EventEntity<EventResourceConsumed>
    {
        private const string EVENT_NAME = "resourceConsumed";
        private const int EVENT_VERSION = 1;

        internal const string REPR_ITEM_ID = "item_id";
        internal const string REPR_ITEM_TYPE = "item_type";
        internal const string REPR_ITEM_AMOUNT = "item_amount";
        internal const string REPR_FLOW_TYPE = "flow_type";
        internal const string REPR_FLOW_NAME = "flow_name";

        public EventResourceConsumed () : 
                base(EVENT_NAME)
        {
            // Setting flow_type at construction means every consumed event carries "sink" even
            // when no setter is called.
            this.AddParam(EventResourceConsumed.REPR_FLOW_TYPE, "sink");
        }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventResourceConsumed SetItemId(string id)
        {
            this.AddParam(EventResourceConsumed.REPR_ITEM_ID, id);
            return this;
        }
        public EventResourceConsumed SetItemType(string type)
        {
            this.AddParam(EventResourceConsumed.REPR_ITEM_TYPE, type);
            return this;
        }
        /// <summary>
        /// The amount is passed as given; nothing here changes its sign. For example, 3 is recorded
        /// as 3.
        /// </summary>
        public EventResourceConsumed SetItemAmount(int amount)
        {
            this.AddParam(EventResourceConsumed.REPR_ITEM_AMOUNT, amount);
            return this;
        }
        public EventResourceConsumed SetFlowName(string flowName)
        {
            this.AddParam(EventResourceConsumed.REPR_FLOW_NAME, flowName);
            return this;
        }
    }

}
