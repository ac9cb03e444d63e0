namespace DRAVETIA.Event
{

    /// <summary>
    /// Insert that the player have completed a tutorial step.
    /// </summary>
    public class EventTutorialStepPassed : EventEntity<EventTutorialStepPassed> 
    {
        /// <summary>
        /// Wire name and version for this event.
        /// </summary>
        private const string EVENT_NAME = "tutorialStepPassed";
        private const int EVENT_VERSION = 1;
        internal const string REPR_TUTORIAL_STEP = "tutorial_step";

        public EventTutorialStepPassed() :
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
        /// The step number is stored as an int under "tutorial_step".
        /// </summary>
        public EventTutorialStepPassed SetTutorialStepNumber(int stepNumber)
        {
            this.AddParam(EventTutorialStepPassed.REPR_TUTORIAL_STEP, stepNumber);
            return this;
        }
    }
}
