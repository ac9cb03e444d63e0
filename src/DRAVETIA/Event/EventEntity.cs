using System.Collections.Generic;

namespace DRAVETIA.Event
{
    /// <summary>
    /// Base of the typed events. T is the event class itself, so AddParam can hand the event back in
    /// the middle of a setter chain. The parameters keep their value types (int, long, bool, string,
    /// nested dictionaries) until FireRooster writes the event as JSON.
    /// </summary>
    public abstract class EventEntity<T> where T : EventEntity<T>
    {
        private readonly string name;
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        protected EventEntity(string name)
        {
            this.name = name;
        }

        protected abstract int Version { get; }

        internal string Name { get { return name; } }
        internal int WireVersion { get { return Version; } }
        internal Dictionary<string, object> Parameters { get { return parameters; } }

        /// <summary>
        /// Sets one parameter, replacing an earlier value under the same key, and returns the event.
        /// </summary>
        public T AddParam(string key, object value)
        {
            parameters[key] = value;
            return (T)this;
        }
    }
}
