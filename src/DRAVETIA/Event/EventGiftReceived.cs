/*
 * Builds a gift-received analytics event with the same shape as the other event classes. The base
 * gets the name "giftReceived" and Version reports 1. Five fluent setters each write their own key
 * through AddParam and return this, so a caller chains the ones it has values for.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    ///  User has received a Gift.
    /// </summary>
    public sealed class EventGiftReceived : EventEntity<EventGiftReceived>
    {
        private const string EVENT_NAME = "giftReceived";
        private const int EVENT_VERSION = 1;

        /// <summary>
        /// Sender fields use sender_* keys, the counterpart of the receiver_* keys in
        /// EventGiftSent. The gift_type and gift_amount strings are the same in both classes.
        /// </summary>
        internal const string REPR_NETWORK = "network";
        internal const string REPR_SENDER_USER_ID = "sender_user_id";
        internal const string REPR_SENDER_USER_NAME = "sender_user_name";
        internal const string REPR_GIFT_TYPE = "gift_type";
        internal const string REPR_GIFT_AMOUNT = "gift_amount";

        public EventGiftReceived() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventGiftReceived SetNetworkId(string id)
        {
            this.AddParam(EventGiftReceived.REPR_NETWORK, id);
            return this;
        }
        public EventGiftReceived SetSenderUserId(string userId)
        {
            this.AddParam(EventGiftReceived.REPR_SENDER_USER_ID, userId);
            return this;
        }
        public EventGiftReceived SetSenderUserName(string userName)
        {
            this.AddParam(EventGiftReceived.REPR_SENDER_USER_NAME, userName);
            return this;
        }
        public EventGiftReceived SetGiftType(string giftType)
        {
            this.AddParam(EventGiftReceived.REPR_GIFT_TYPE, giftType);
            return this;
        }
        /// <summary>
        /// This is the only setter here that takes an int, so the amount is passed to AddParam as a
        /// number rather than as text.
        /// </summary>
        public EventGiftReceived SetGiftAmount(int amount)
        {
            this.AddParam(EventGiftReceived.REPR_GIFT_AMOUNT, amount);
            return this;
        }
    }
}
