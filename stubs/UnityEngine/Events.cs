// Stands in for Unity's UnityEngine.Events: UnityEvent with a runtime listener list
// (no Inspector-set listeners exist outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> _calls;

        List<Delegate> Calls { get { return _calls ?? (_calls = new List<Delegate>()); } }

        protected void AddCall(Delegate call) { Calls.Add(call); }

        // Removes every registration equal to call (same method and target).
        protected void RemoveCall(Delegate call) { Calls.RemoveAll(c => c.Equals(call)); }

        // A copy, so a listener may add or remove listeners while the event is raised.
        protected Delegate[] GetCalls() { return Calls.ToArray(); }

        public void RemoveAllListeners() { Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in GetCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
