// Stands in for Unity's AudioClip and AudioSource. Nothing is heard: a source counts as playing
// for its clip's length of simulated time, or until stopped when Play runs a looping clip.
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
        private bool _looping;

        public bool mute { get; set; }

        public bool isPlaying { get { return _playing != null; } }

        public void Play() { Begin(m_Clip, m_Loop); }

        public void PlayOneShot(AudioClip clip) { Begin(clip, false); }

        public void Stop() { _playing = null; }

        void Begin(AudioClip clip, bool loop)
        {
            if (clip == null || !isActiveAndEnabled) return;
            _playing = clip;
            _time = 0f;
            _looping = loop;
        }

        private void Update()
        {
            if (_playing == null) return;
            _time += Time.deltaTime;
            if (_time < _playing.length) return;
            if (_looping) _time -= _playing.length;
            else _playing = null;
        }

        private void OnDisable()
        {
            Stop();
        }
    }
}
