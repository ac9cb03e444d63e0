/*
 * Defines a parameterless "movieWatched" analytics event at version 1. It adds nothing beyond the
 * name passed to the base constructor and the Version override.
 */
namespace DRAVETIA.Event
{
    /// <summary>
    ///  Inform that a movie has been watched.
    /// </summary>
    public sealed class EventMovieWatched : EventEntity<EventMovieWatched>
    {

        private const string EVENT_NAME = "movieWatched";
        private const int EVENT_VERSION = 1;

        public EventMovieWatched() : 
                base(EVENT_NAME) { }

        protected override int Version {
            get {
                return EVENT_VERSION;
            }
        }
    }
}
