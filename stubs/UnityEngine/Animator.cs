// Stands in for Unity's Animator. Nothing is drawn: parameters are recorded, and a trigger enters
// the state that the host declared for it in `states` (Unity keeps those in the Animator
// Controller asset). Once the state's length of simulated time has passed, its
// StateMachineBehaviours get OnStateExit and the Animator goes back to its default state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo { }

    public class Animator : Behaviour
    {
        // Stand-in: a state of the Animator Controller, entered by a trigger.
        [Serializable]
        public class State
        {
            public string trigger = "";
            public float length;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        // Stand-in: the states the triggers lead to, set up by the host.
        public List<State> states = new List<State>();

        private Dictionary<string, bool> _bools;
        private HashSet<string> _triggers;
        private State _current;
        private float _currentTime;

        Dictionary<string, bool> Bools { get { return _bools ?? (_bools = new Dictionary<string, bool>()); } }
        HashSet<string> Triggers { get { return _triggers ?? (_triggers = new HashSet<string>()); } }

        public void SetBool(string name, bool value) { Bools[name] = value; }

        // The trigger stays set until a state consumes it, as in Unity.
        public void SetTrigger(string name) { Triggers.Add(name); }

        private void Update()
        {
            if (_current != null)
            {
                _currentTime += Time.deltaTime;
                if (_currentTime >= _current.length)
                {
                    Exit();
                }
            }
            foreach (State state in states)
            {
                if (state != null && Triggers.Remove(state.trigger))
                {
                    if (_current != null) Exit();
                    _current = state;
                    _currentTime = 0f;
                    break;
                }
            }
        }

        void Exit()
        {
            State state = _current;
            _current = null;
            foreach (StateMachineBehaviour behaviour in state.behaviours)
            {
                behaviour.OnStateExit(this, new AnimatorStateInfo(), 0);
            }
        }
    }
}
