/*
 * Defines a parameterless "lobbyLoaded" analytics event at version 1. It has no setters, so only
 * its name and Version override set it apart, and unlike most event classes it is not sealed.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    /// Inform that the lobby is loaded.
    /// </summary>
    public class EventLobbyLoaded : EventEntity<EventLobbyLoaded>
    {
        private const string EVENT_NAME = "lobbyLoaded";
        private const int EVENT_VERSION = 1;

        public EventLobbyLoaded() :
                base(EVENT_NAME)
        { }

        protected override int Version
        {
            get
            {
                return EVENT_VERSION;
            }
        }
    }
}
