// Stands in for Unity's AudioClip and AudioSource. Nothing is heard: a source counts as playing
// for its clip's length of simulated time (a looping source until it is stopped).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Stand-in: the clip's length in seconds; in Unity it comes from the sound asset.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;

        private AudioClip _playing;
        private float _time;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get; set; }

        public bool isPlaying { get { return _playing != null; } }

        public void Play() { Begin(m_Clip); }

        public void PlayOneShot(AudioClip clip) { Begin(clip); }

        public void Stop() { _playing = null; }

        void Begin(AudioClip clip)
        {
            if (clip == null || !isActiveAndEnabled) return;
            _playing = clip;
            _time = 0f;
        }

        private void Update()
        {
            if (_playing == null) return;
            _time += Time.deltaTime;
            if (_time >= _playing.length && !(m_Loop && _playing == m_Clip)) _playing = null;
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
