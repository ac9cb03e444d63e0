/*
 * Drives the in-game skill button for the equipped item: it shows the item's icon, applies the
 * item's skill to pieces, and runs the cooldown shown on the button. The instance from the latest
 * Awake is reachable through Instance. SetPlayer must run first, because the other paths read
 * _currentItem. A click either applies the skill at once to every piece of the matching players,
 * or starts selection mode so that a later PieceSelected call applies it to one piece. Update
 * counts the cooldown down and re-enables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillController : MonoBehaviour
{
	[SerializeField]
	private Image _icon;
	[SerializeField]
	private Image _cooldown;
	[SerializeField]
	private Button _button;

	private Player _player;
	private Item _currentItem;
	private float _cooldownTimer;

	private static SkillController _instance;

	public Skill CurrentSkill
	{
		get
		{
			if (_currentItem == null)
			{
				return Skill.None;
			}
			else
			{
				return _currentItem.Skill;

			}
		}
	}

	public static SkillController Instance
	{
		get { return _instance; }
	}

	public Item CurrentItem
	{
		get { return _currentItem; }
	}

	private void Awake()
	{
		_instance = this;
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	public void SetPlayer(Player player, Item crownItem)
	{
		_player = player;
		_currentItem = crownItem;
		_icon.sprite = crownItem.InGameIcon;

		// Items that hit every piece start with the button disabled, and Update skips these items
		// entirely.
		if (_currentItem.TargetSelection == TargetSelection.EachPiece)
		{
			_button.interactable = false;
		}
	}

	public void OnClick()
	{
		if (!IsCoolingDown() && _currentItem != null)
		{
			switch (_currentItem.TargetSelection)
			{
				case TargetSelection.EachPiece:

					foreach (var player in FlowController.Instance.Players)
					{
						// Because && binds tighter than ||, a player qualifies when the faction is
						// All, when it is local and the faction is Ally, or when it is remote and
						// the faction is Ennemy.
						if (_currentItem.TargetFaction == TargetFaction.All || (player.IsLocal() && _currentItem.TargetFaction == TargetFaction.Ally || !player.IsLocal() && _currentItem.TargetFaction == TargetFaction.Ennemy))
						{
							foreach (PieceBase piece in player.ActiveSet.AllPieces)
							{
								// Each call restarts the cooldown, so after the loop the timer
								// holds one full Cooldown.
								ActivateSkill(piece);
							}
						}
					}

					break;
				case TargetSelection.OnePiece:

					SelectOne(_currentItem.TargetFaction);

					break;
				default:
					break;
			}
		}
	}

	public bool IsCoolingDown()
	{
		return _cooldownTimer > 0f;
	}

	public void PieceSelected(PieceBase piece)
	{
		if (!IsCoolingDown())
		{
			// Selection mode is ended on every player, not only on those where it was started,
			// before the skill lands on the chosen piece.
			foreach (var player in FlowController.Instance.Players)
			{
				player.StopSelectionMode();
			}

			ActivateSkill(piece);
		}
	}

	private void SelectOne(TargetFaction targetFaction)
	{
		switch (targetFaction)
		{
			case TargetFaction.All:
				foreach (var player in FlowController.Instance.Players)
				{
					player.StartSelectionMode();
				}
				break;
			case TargetFaction.Ally:
				_player.StartSelectionMode();
				break;
			case TargetFaction.Ennemy:
				// Enemies here are all players other than _player, whereas OnClick decides by
				// IsLocal.
				foreach (var player in FlowController.Instance.Players)
				{
					if (player != _player)
					{
						player.StartSelectionMode();
					}
				}
				break;
			default:
				break;
		}
	}

	private void ActivateSkill(PieceBase piece = null)
	{
		Debug.Log("Activate skill on : " + piece.LogicId);

		switch (_currentItem.Skill)
		{
			case Skill.None:
				break;
			case Skill.CancelCooldown:
				// Offline, the piece method runs directly. Online, the same method name is sent as
				// a Photon RPC to all clients, including this one.
				if (FlowController.Instance.IsOffline)
				{
					piece.CancelCooldown();
				}
				else
				{
					piece.photonView.RPC("CancelCooldown", PhotonTargets.All);
				}
				break;
			case Skill.ForceCooldown:
				if (FlowController.Instance.IsOffline)
				{
					piece.CmdStartCooldown();
				}
				else
				{
					piece.photonView.RPC("CmdStartCooldown", PhotonTargets.All);
				}
				break;
			default:
				break;
		}

		// The cooldown starts even for Skill.None or an unhandled skill.
		_cooldownTimer = _currentItem.Cooldown;
		_button.interactable = false;
	}

	private void Update()
	{
		if (_currentItem != null && _currentItem.TargetSelection != TargetSelection.EachPiece)
		{
			if (_cooldownTimer > 0f)
			{
				// Scaling by LogicTimeScale makes the cooldown follow game logic time rather than
				// real time.
				_cooldownTimer -= Time.deltaTime * FlowController.Instance.LogicTimeScale;
			}

			if (_cooldownTimer > 0f)
			{
				// Fill is the elapsed fraction: with Cooldown 10 and 4 seconds left it is (10 - 4)
				// / 10 = 0.6.
				_cooldown.fillAmount = (_currentItem.Cooldown - _cooldownTimer) / _currentItem.Cooldown;
			}
			else if (!_button.interactable)
			{
				// The interactable check makes this run once per cooldown end, and it also resets
				// the fill to empty.
				_button.interactable = true;
				_cooldown.fillAmount = 0f;
			}
		}
	}

    /// <summary>
    /// Returns true only for a Commander item when the piece's remaining cooldown is below Value
    /// times its full cooldown; with Cooldown 4 and Value 0.5, that means under 2 seconds left.
    /// </summary>
    public bool EvaluateCommanderSkill(PieceBase pieceBase)
	{
		if(_currentItem.Skill == Skill.Commander && pieceBase.CooldownTimer < pieceBase.Cooldown * _currentItem.Value)
		{
            return true;
		}

        return false;
	}

}
