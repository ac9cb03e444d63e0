/*
 * Builds the "networkAttribution" analytics event at version 1. It derives from the EventDUEntity
 * base, not the EventEntity base the other event classes use. The constructor adds a clock_offset
 * parameter itself. The fluent setters then add network, campaign, extra attribution data and
 * deeplink, each returning this.
 */
using System.Collections.Generic;

namespace DRAVETIA.Event
{
    /// <summary>
    ///  This event must be sent individual each time the game is launched as soon as information about network attribution is available.
    /// </summary>
    public sealed class EventNetworkAttribution : EventDUEntity<EventNetworkAttribution>
    {

        private const string EVENT_NAME = "networkAttribution";
        private const int EVENT_VERSION = 1;

        internal const string REPR_NETWORK = "network";
        internal const string REPR_CAMPAIGN = "campaign";
        internal const string REPR_ATTRIBUTION_EXTRA = "attribution_extra";
        internal const string REPR_DEEPLINK = "deeplink";
        internal const string REPR_CLOCK_OFFSET = "clock_offset";


        /// <summary>
        /// clock_offset is added here, before any setter can run, so every instance carries it even
        /// if the caller sets nothing else.
        /// </summary>
        public EventNetworkAttribution() :
            base(EVENT_NAME)
                 
        {
            this.AddParam(EventNetworkAttribution.REPR_CLOCK_OFFSET, GetClockOffset());
        }
        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventNetworkAttribution SetNetwork(string network)
        {
            this.AddParam(EventNetworkAttribution.REPR_NETWORK, network);
            return this;
        }
        public EventNetworkAttribution SetCampaign(string campaign)
        {
            this.AddParam(EventNetworkAttribution.REPR_CAMPAIGN, campaign);
            return this;
        }
        /// <summary>
        /// The whole dictionary is passed to AddParam as a single value under attribution_extra; it
        /// is not spread into separate keys.
        /// </summary>
        public EventNetworkAttribution SetAttributionExtra(Dictionary<string, object> attributionExtra)
        {
            this.AddParam(EventNetworkAttribution.REPR_ATTRIBUTION_EXTRA, attributionExtra);
            return this;
        }
        public EventNetworkAttribution SetDeeplink(string deeplink)
        {
            this.AddParam(EventNetworkAttribution.REPR_DEEPLINK, deeplink);
            return this;
        }
        /// <summary>
        /// Supplies the value the constructor records under clock_offset.
        /// </summary>
        private int GetClockOffset()
        {
            return 0;
        }
    }
}
