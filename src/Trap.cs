/*
 * Defines board traps that act on a piece landing on them or passing over them. A TrapActivation
 * is one configured effect: a type, plus either a multiplier (Value) or an animator trigger name
 * (ValueName). A Trap fires only while it is active, its matching trigger flag is on, and the game
 * is not paused. Firing spawns optional particles, applies the listed effects in order, attaches
 * optional VFX to the piece, and counts the use. When the count reaches a positive _maxActivation,
 * the trap shows its inactive visuals until Reset, which Start also calls.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TrapActivation
{
    public TrapActivationType Type;
    public float Value;
    public string ValueName;
}


public class Trap : MonoBehaviour {

	[SerializeField]
	private bool _activateOnLand = false;

	[SerializeField]
	private bool _activateOnHover = false;

	/// <summary>
	/// Zero or less means the trap never deactivates; a positive value is the number of activations
	/// before it does.
	/// </summary>
	[SerializeField]
	private int _maxActivation = 0;

    [SerializeField]
    private GameObject _trapActive;

    [SerializeField]
    private GameObject _trapInactive;

    private bool _isActive = true;
    private int _activationCount = 0;

    [SerializeField]
    private ParticleSystem _particleOnActivation;

    [SerializeField]
    private string _activationAnimTriggerName;

    [SerializeField]
    private List<TrapActivation> _activations;

    [SerializeField]
    private GameObject _vfxOnPieceAfterActivation;

    public bool ActivateOnLand
    {
        get { return _activateOnLand; }
    }

    public bool ActivateOnHover
    {
        get { return _activateOnHover; }
    }

    private void Start()
    {
        Reset();
    }

    public void OnPieceLand(PieceBase trappedPiece)
    {
        if(_isActive && _activateOnLand && !FlowController.Instance.GamePaused)
        {
            ActivateTrap(trappedPiece);
        }
    }

    public void OnPieceHover(PieceBase trappedPiece)
    {
        // Knights are exempt from hover traps, so only land traps can catch them.
        if (_isActive && _activateOnHover && !FlowController.Instance.GamePaused && trappedPiece.MoveType != PieceType.Knight)
        {
            ActivateTrap(trappedPiece);
        }
    }

    private void ActivateTrap(PieceBase trappedPiece)
    {
        if(_particleOnActivation != null)
        {
            var particle = Instantiate(_particleOnActivation);
            // Passing false as worldPositionStays keeps the prefab's local offsets relative to the
            // trap.
            particle.transform.SetParent(transform, false);
        }

        // Effects apply in list order to the same piece, so entries after DestroyPiece still run
        // on it.
        for (int i = 0; i < _activations.Count; i++)
        {
            switch (_activations[i].Type)
            {
                case TrapActivationType.DestroyPiece:
                    trappedPiece.DestroyPiece();
                    break;
                case TrapActivationType.PlayAnimation:
                    trappedPiece.GetComponent<Animator>().SetTrigger(_activations[i].ValueName);
                    break;
                case TrapActivationType.ModifyCooldown:
                    // Value multiplies the stat: a Cooldown of 3 with Value 2 becomes 6, while
                    // speed is passed through unchanged.
                    trappedPiece.SetStats(trappedPiece.Speed, trappedPiece.Cooldown * _activations[i].Value);
                    break;
                case TrapActivationType.ModifySpeed:
                    trappedPiece.SetStats(trappedPiece.Speed * _activations[i].Value, trappedPiece.Cooldown);
                    break;
                default:
                    break;
            }
        }

        if (_vfxOnPieceAfterActivation != null)
        {
            var go = Instantiate(_vfxOnPieceAfterActivation);
            go.transform.SetParent(trappedPiece.TempFXRoot, false);
        }

        _activationCount++;
        // With _maxActivation 2, the second activation brings the count to 2 and deactivates the
        // trap.
        if (_maxActivation > 0 && _activationCount >= _maxActivation)
        {
            DeactivateTrap();
        }
    }

    private void DeactivateTrap()
    {
        _isActive = false;
        _trapActive.SetActive(false);

        if(_trapInactive != null)
        {
            _trapInactive.SetActive(true);
        }
    }

    /// <summary>
    /// Restores full readiness by showing the active visual, hiding the inactive visual if present,
    /// and clearing the use count; _trapActive is read without a null check, so it must be
    /// assigned.
    /// </summary>
    public void Reset()
    {
        _isActive = true;
        if (!_trapActive.activeSelf)
        {
            _trapActive.SetActive(true);
        }

        if(_trapInactive != null && _trapInactive.activeSelf)
        {
            _trapInactive.SetActive(false);
        }

        _activationCount = 0;
    }
}
