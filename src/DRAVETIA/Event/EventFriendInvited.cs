/*
 * Builds a friend-invite analytics event. The constructor hands the name "friendInvited" to the
 * EventEntity base, and Version reports 1. Each setter stores one value under its key through the
 * base AddParam and returns the same instance, so calls can be chained.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    ///  User has invited a Friend.
    /// </summary>
    public sealed class EventFriendInvited : EventEntity<EventFriendInvited>
    {

        private const string EVENT_NAME = "friendInvited";
        private const int EVENT_VERSION = 1;

        /// <summary>
        /// These are the keys the setters record their values under, and all three take string
        /// values.
        /// </summary>
        internal const string REPR_NETWORK = "network";
        internal const string REPR_NETWORK_USER_ID = "network_user_id";
        internal const string REPR_NETWORK_USER_NAME = "network_user_name";

        public EventFriendInvited() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        /// <summary>
        /// Stores the id under the key "network", not under a key named after the method.
        /// </summary>
        public EventFriendInvited SetNetworkId(string id)
        {
            this.AddParam(EventFriendInvited.REPR_NETWORK, id);
            return this;
        }
        public EventFriendInvited SetNetworkUserId(string userId)
        {
            this.AddParam(EventFriendInvited.REPR_NETWORK_USER_ID, userId);
            return this;
        }
        public EventFriendInvited SetNetworkUserName(string userName)
        {
            this.AddParam(EventFriendInvited.REPR_NETWORK_USER_NAME, userName);
            return this;
        }
    }
}
