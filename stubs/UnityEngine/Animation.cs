// Stands in for Unity's legacy Animation component. Nothing is drawn: a clip that is played
// counts as playing until its length of simulated time has passed, then it stops, as a clip
// that plays once does in Unity. Clips are made on demand by name (no clip assets exist outside
// Unity), lasting Animation.DefaultClipLength unless the host sets their length.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // Stand-in: the clip's length in seconds; in Unity it comes from the clip asset.
        public float length { get; set; } = Animation.DefaultClipLength;
    }

    public class AnimationState
    {
        internal AnimationClip clip;
        internal float time;

        public bool enabled { get; set; }
        public float weight { get; set; }

        public float normalizedTime
        {
            get { return clip.length > 0f ? time / clip.length : 0f; }
            set { time = value * clip.length; }
        }
    }

    public class Animation : Behaviour
    {
        // Stand-in: the length of a clip made on demand by name.
        public static float DefaultClipLength = 0.5f;

        [SerializeField] private AnimationClip m_Clip;

        private Dictionary<string, AnimationState> _states;

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in States.Values)
                {
                    if (state.enabled) return true;
                }
                return false;
            }
        }

        public AnimationState this[string name] { get { return GetState(name); } }

        Dictionary<string, AnimationState> States { get { return _states ?? (_states = new Dictionary<string, AnimationState>()); } }

        AnimationState GetState(string name)
        {
            AnimationState state;
            if (!States.TryGetValue(name, out state))
            {
                AnimationClip named = m_Clip != null && m_Clip.name == name ? m_Clip : new AnimationClip { name = name };
                state = new AnimationState { clip = named, weight = 1f };
                States[name] = state;
            }
            return state;
        }

        public AnimationClip GetClip(string name) { return GetState(name).clip; }

        public bool Play()
        {
            return m_Clip != null && Play(m_Clip.name);
        }

        // Stops the other clips; a clip that is already playing goes on without rewinding, as in
        // Unity. An inactive or disabled component plays nothing.
        public bool Play(string animation)
        {
            if (!isActiveAndEnabled) return false;
            AnimationState state = GetState(animation);
            foreach (AnimationState other in States.Values)
            {
                if (other != state) StopState(other);
            }
            state.enabled = true;
            return true;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state;
            return States.TryGetValue(name, out state) && state.enabled;
        }

        public void Stop()
        {
            foreach (AnimationState state in States.Values) StopState(state);
        }

        // Nothing is drawn, so sampling the current pose does nothing.
        public void Sample() { }

        static void StopState(AnimationState state)
        {
            state.enabled = false;
            state.time = 0f;
        }

        private void Update()
        {
            foreach (AnimationState state in States.Values)
            {
                if (!state.enabled) continue;
                state.time += Time.deltaTime;
                if (state.time >= state.clip.length) StopState(state);
            }
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
