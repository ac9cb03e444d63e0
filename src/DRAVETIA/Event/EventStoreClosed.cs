/*
 * Defines a parameterless "storeClosed" analytics event at version 1, with no setters of its own.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    ///  Player closed thea store tab
    /// </summary>
    public sealed class EventStoreClosed : EventEntity<EventStoreClosed>
    {

        private const string EVENT_NAME = "storeClosed";
        private const int EVENT_VERSION = 1;

        public EventStoreClosed() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }
    }
}
