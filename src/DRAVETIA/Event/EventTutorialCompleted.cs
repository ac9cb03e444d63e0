namespace DRAVETIA.Event
{
    /// <summary>
    /// Insert that the tutorial was completed, so it can be skipped.
    /// </summary>
    public class EventTutorialCompleted : EventEntity<EventTutorialCompleted>
    {
        /// <summary>
        /// Wire name and version for this event.
        /// </summary>
        private const string EVENT_NAME = "tutorialCompleted";
        private const int EVENT_VERSION = 1;
        /// <summary>
        /// The completion reason is free text under "complete_reason".
        /// </summary>
        internal const string REPR_COMPLETE_REASON = "complete_reason";

        public EventTutorialCompleted() :
                base(EVENT_NAME)
        { }

        protected override int Version
        {
            get
            {
                return EVENT_VERSION;
            }
        }

        /// <summary>
        /// Returns this instance so the call can be chained.
        /// </summary>
        public EventTutorialCompleted SetCompletionReason(string completionReason)
        {
            this.AddParam(EventTutorialCompleted.REPR_COMPLETE_REASON, completionReason);
            return this;
        }
    }
}
