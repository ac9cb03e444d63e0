namespace DRAVETIA.Event
{
    /// <summary>
    /// Base of the events that must go out on their own as soon as they are recorded. FireRooster
    /// sends every event at once, each in its own request, so this adds nothing to EventEntity.
    /// </summary>
    public abstract class EventDUEntity<T> : EventEntity<T> where T : EventDUEntity<T>
    {
        protected EventDUEntity(string name) : base(name) { }
    }
}
