/*
 * Builds a "levelUp" analytics event at version 1. It carries the level before and after the
 * change as two integer parameters, each set through a chained setter.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    /// User level system has changed.
    /// </summary>
    public sealed class EventLevelUp : EventEntity<EventLevelUp>
    {

        private const string EVENT_NAME = "levelUp";
        private const int EVENT_VERSION = 1;

        /// <summary>
        /// Both keys end in _id, but the setters pass plain level numbers. For example,
        /// SetPreviousUserLevel(4).SetCurrentUserLevel(5) records previous_level_id 4 and
        /// current_level_id 5.
        /// </summary>
        internal const string REPR_PREVIOUS_LEVEL_ID = "previous_level_id";
        internal const string REPR_CURRENT_LEVEL_ID = "current_level_id";

        public EventLevelUp() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }

        public EventLevelUp SetPreviousUserLevel(int previousLevel)
        {
            this.AddParam(EventLevelUp.REPR_PREVIOUS_LEVEL_ID, previousLevel);
            return this;
        }
        public EventLevelUp SetCurrentUserLevel(int currentLevel)
        {
            this.AddParam(EventLevelUp.REPR_CURRENT_LEVEL_ID, currentLevel);
            return this;
        }
    }
}
