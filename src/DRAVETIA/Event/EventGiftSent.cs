/*
 * Builds a gift-sent analytics event named "giftSent" at version 1. It mirrors EventGiftReceived,
 * except that the other party is described by receiver_* keys. Each fluent setter adds one
 * parameter through the base AddParam and returns this, so a caller can chain the setters it needs
 * before passing the event on.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    ///  User has sent a Gift by social network to a friend.
    /// </summary>
    public sealed class EventGiftSent : EventEntity<EventGiftSent>
    {
        private const string EVENT_NAME = "giftSent";
        private const int EVENT_VERSION = 1;

        internal const string REPR_NETWORK = "network";
        /// <summary>
        /// The receiver keys identify the friend the gift went to. This class has no key for a
        /// sender id or name.
        /// </summary>
        internal const string REPR_RECEIVER_USER_ID = "receiver_user_id";
        internal const string REPR_RECEIVER_USER_NAME = "receiver_user_name";
        internal const string REPR_GIFT_TYPE = "gift_type";
        internal const string REPR_GIFT_AMOUNT = "gift_amount";

        public EventGiftSent() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventGiftSent SetNetworkId(string id)
        {
            this.AddParam(EventGiftSent.REPR_NETWORK, id);
            return this;
        }
        public EventGiftSent SetReceiverUserId(string userId)
        {
            this.AddParam(EventGiftSent.REPR_RECEIVER_USER_ID, userId);
            return this;
        }
        public EventGiftSent SetReceiverUserName(string userName)
        {
            this.AddParam(EventGiftSent.REPR_RECEIVER_USER_NAME, userName);
            return this;
        }
        public EventGiftSent SetGiftType(string giftType)
        {
            this.AddParam(EventGiftSent.REPR_GIFT_TYPE, giftType);
            return this;
        }
        /// <summary>
        /// The amount is taken as an int and passed as such under gift_amount.
        /// </summary>
        public EventGiftSent SetGiftAmount(int amount)
        {
            this.AddParam(EventGiftSent.REPR_GIFT_AMOUNT, amount);
            return this;
        }
    }
}
