/*
 * Plays a clip chosen by index from its own list through the scene's AudioManager, which is found
 * once in Awake; out-of-range indices do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaySfx : MonoBehaviour
{
    [SerializeField]
    private List<AudioClip> _sfx;

    private AudioManager _audioManager;

    private void Awake()
    {
        _audioManager = FindObjectOfType<AudioManager>();
    }

    public void PlayButtonSfx(int clipIndex)
    {
        if (clipIndex < 0 || clipIndex >= _sfx.Count)
            return;

        _audioManager.Play(_sfx[clipIndex]);
    }
}
