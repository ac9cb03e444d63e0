/*
 * Defines a parameterless "tutorialStarted" analytics event at version 1. It is not sealed and
 * adds no setters, so it carries only the name passed to the base and the Version override.
 */
namespace DRAVETIA.Event
{

    /// <summary>
    /// Insert that the tutorial has started.
    /// </summary>
    public class EventTutorialStarted : EventEntity<EventTutorialStarted>
    {
        private const string EVENT_NAME = "tutorialStarted";
        private const int EVENT_VERSION = 1;

        public EventTutorialStarted() :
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
