/*
 * Plays one-shot sound effects for a game piece as it starts and stops moving, is selected, is
 * selected while on cooldown, and dies. Movement has separate clips for the local side and the
 * opponent. Every public method follows the same pattern: it reads the MuteSFX player preference
 * and does nothing when that equals 1. Otherwise it plays its clip through the shared _source, but
 * only if the clip is assigned. Because PlayerPrefs.GetInt returns 0 for a missing key, sound
 * stays on until the preference is set to 1.
 */
using UnityEngine;

public class PieceSounds : MonoBehaviour
{
    [SerializeField]
    private AudioSource _source;

    [SerializeField]
    private AudioClip _onStartMovingMine = null;
    [SerializeField]
    private AudioClip _onEndMovingMine = null;

    [SerializeField]
    private AudioClip _onStartMovingOpponent = null;

    [SerializeField]
    private AudioClip _onEndMovingOpponent = null;

    [SerializeField]
    private AudioClip _onSelected = null;

    [SerializeField]
    private AudioClip _onSelectButCooldown = null;

    [SerializeField]
    private AudioClip _onDie = null;


    /// <summary>
    /// isMine picks between the local and opponent clip, and an unassigned clip for the chosen side
    /// stays silent even when the other side's clip is set.
    /// </summary>
    public void StartMoving(bool isMine)
    {
        if (PlayerPrefs.GetInt("MuteSFX") != 1)
        {
            if (isMine)
            {
                if (_onStartMovingMine != null)
                {
                    // PlayOneShot lets this clip overlap any others already playing on the same
                    // AudioSource.
                    _source.PlayOneShot(_onStartMovingMine);
                }
            }
            else
            {
                if (_onStartMovingOpponent != null)
                {
                    _source.PlayOneShot(_onStartMovingOpponent);
                }
            }
        }
    }

    public void StopMoving(bool isMine)
    {
        if (PlayerPrefs.GetInt("MuteSFX") != 1)
        {
            if (isMine)
            {
                if (_onEndMovingMine != null)
                {
                    _source.PlayOneShot(_onEndMovingMine);
                }
            }
            else
            {
                if (_onEndMovingOpponent != null)
                {
                    _source.PlayOneShot(_onEndMovingOpponent);
                }
            }
        }
    }

    public void Die()
    {
        if (PlayerPrefs.GetInt("MuteSFX") != 1)
        {
            if (_onDie != null)
            {
                _source.PlayOneShot(_onDie);
            }
        }
    }

    public void Select()
    {
        if (PlayerPrefs.GetInt("MuteSFX") != 1)
        {
            if (_onSelected != null)
            {
                _source.PlayOneShot(_onSelected);
            }
        }
    }

    public void PlayOnSelectButCooldown()
    {
        if (PlayerPrefs.GetInt("MuteSFX") != 1)
        {
            if (_onSelectButCooldown != null)
            {
                _source.PlayOneShot(_onSelectButCooldown);
            }
        }

    }
}
