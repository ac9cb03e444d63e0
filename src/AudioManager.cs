/*
 * Plays music on two sources and short sound effects on a pool of sources, through a static
 * Instance set in Awake and cleared in OnDestroy. Starting one music source stops the other, and
 * both music calls check the MuteMusic preference first. Effects check MuteSFX and go to the first
 * idle pooled source. The SetMute methods change only the sources' mute flags and leave the stored
 * preferences as they are.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private AudioSource _mainMusicSource;

    [SerializeField]
    private AudioSource _secondaryMusicSource;

    [SerializeField]
    private List<AudioClip> _preloadedSfx;

    [SerializeField]
    private List<AudioSource> _sources;

    /// <summary>
    /// Set by whichever instance woke last, and set to null when any instance is destroyed.
    /// </summary>
    public static AudioManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void PlayMainMusic()
    {
        // A stored 1 blocks starting music; a missing key reads as 0, so music plays.
        if (PlayerPrefs.GetInt("MuteMusic", 0) == 1)
            return;

        if (_mainMusicSource.isPlaying)
            return;

        if (_secondaryMusicSource != null)
            _secondaryMusicSource.Stop();

        _mainMusicSource.Play();
    }

    public void PlaySecondaryMusic()
    {
        if (_secondaryMusicSource == null)
            return;

        if (PlayerPrefs.GetInt("MuteMusic", 0) == 1)
            return;

        if (_secondaryMusicSource.isPlaying)
            return;

        _mainMusicSource.Stop();
        _secondaryMusicSource.Play();
    }

    public void StopMusic()
    {
        if (_mainMusicSource != null)
            _mainMusicSource.Stop();
        if (_secondaryMusicSource != null)
            _secondaryMusicSource.Stop();
    }

    public void SetMuteMusic(bool mute)
    {
        if (_mainMusicSource != null)
            _mainMusicSource.mute = mute;
        if (_secondaryMusicSource != null)
            _secondaryMusicSource.mute = mute;
    }

    public void Play(AudioClip sfx)
    {
        if (PlayerPrefs.GetInt("MuteSFX", 0) == 1)
            return;

        // Sources are scanned in list order; when every source is busy, the clip is dropped rather
        // than cutting one off.
        for (int i = 0; i < _sources.Count; i++)
        {
            if (!_sources[i].isPlaying)
            {
                _sources[i].PlayOneShot(sfx);
                return;
            }
        }
    }

    public void PlayButtonSfx(int clipIndex)
    {
        // Indices outside the preloaded list are ignored.
        if (clipIndex < 0 || clipIndex >= _preloadedSfx.Count)
            return;

        Play(_preloadedSfx[clipIndex]);
    }

    public void StopAllSFX()
    {
        for (int i = 0; i < _sources.Count; i++)
        {
            _sources[i].Stop();
        }
    }

    public void SetMuteSFX(bool mute)
    {
        for (int i = 0; i < _sources.Count; i++)
        {
            _sources[i].mute = mute;
        }
    }
}
