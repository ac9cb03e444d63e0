namespace DRAVETIA.Event
{
    /// <summary>
    ///  Inform that a game has the store tab has been opened
    /// </summary>
    public sealed class EventStoreOpened : EventEntity<EventStoreOpened>
    {

        /// <summary>
        /// Wire name and version. This event carries no parameters of its own.
        /// </summary>
        private const string EVENT_NAME = "storeOpened";
        private const int EVENT_VERSION = 1;

        /// <summary>
        /// Starts with no parameters, and no setters exist to add any.
        /// </summary>
        public EventStoreOpened() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }
    }
}
