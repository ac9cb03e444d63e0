/*
 * Shows a half-transparent copy of a piece that follows the pointer while a press is held, snaps
 * onto the nearest legal cell within the snap radius, and resolves the move when the press ends.
 * Original must be set before the first LateUpdate, because its setter records the origin cell
 * that both OnDrag and OnDrop add to the piece's legal moves. Each LateUpdate mirrors the piece's
 * cooldown display. It then calls OnDrag while the mouse or a touch is held, and OnDrop otherwise,
 * which destroys this object.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Chezz;

public class GhostDrag : UIBehaviour
{
	[SerializeField] private Image _icon;
	[SerializeField] private GameObject _isCoolingDown;
	[SerializeField] private Image _timer;
	[SerializeField] private Image _kingCrown;

	private PieceBase original;
	private Vector3 _lastPosition;
	private Canvas _canvas;
	private BoardCell _originCell;

	public PieceBase Original
	{
		get{return original;}
		set
		{
			original = value;
			// The origin cell is kept so that dropping back on it counts as a snap target but
			// triggers no move.
			_originCell = original.GetComponentInParent<BoardCell>();
		}
	}

	protected override void Awake ()
	{
		base.Awake();
		_kingCrown.gameObject.SetActive(false);
		_canvas = GameObject.FindGameObjectWithTag ("MainCanvas").GetComponent<Canvas> ();
	}

	public void SetSkin(Skin skin)
	{
		// Only the army colour's RGB is used; alpha is fixed at 0.5 so the ghost is translucent.
		_icon.color = new Color (skin.ArmyColor.r, skin.ArmyColor.g, skin.ArmyColor.b, 0.5f);
	}

	public void SetKingCrown(Sprite sprite)
	{
		_kingCrown.sprite = sprite;
		_kingCrown.gameObject.SetActive (true);
	}

	public void OnDrag(Vector3 inputPosition)
	{

		Vector2 position;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (_canvas.transform as RectTransform, inputPosition, _canvas.worldCamera, out position);
		_lastPosition = _canvas.transform.TransformPoint (position);
		_icon.sprite = Original.Icon.sprite;
		bool isAway = true;
		float distance = float.MaxValue;
		if (Original.PossibleMoves != null) 
		{
			// The check stops the origin cell being added on every frame. It is added to the
			// piece's own list, so it stays there after the drag.
			if (!Original.PossibleMoves.Contains(_originCell))
			{
				Original.PossibleMoves.Add(_originCell);
			}

			for(int i = 0; i < Original.PossibleMoves.Count; i++)
			{
				float d = Vector3.Distance(Original.PossibleMoves[i].transform.position, _lastPosition);
				// This keeps the closest cell inside the radius. For example, with cells at
				// distances 30 and 20 both in range, the ghost ends up on the 20 one.
				if (d <= Constants.kDragCellSnapRadius && d < distance)
				{
					distance = d;
					transform.position = Original.PossibleMoves[i].transform.position;
					isAway = false;
				}
			}
		}

		if (isAway)
		{
			// When no cell is in range, the icon is lifted 50 units above the pointer.
			_icon.transform.localPosition = new Vector3 (0, 50, 0);
			transform.position = _lastPosition;
			
		}
		else
		{
			_icon.transform.localPosition = Vector3.zero;
		}
	}	

	public void OnDrop()
	{
		if ((!Original.IsCoolingDown() || SkillController.Instance.EvaluateCommanderSkill(Original)) && Original.PossibleMoves != null)
		{
			BoardCell bestCell = null;
			float distance = float.MaxValue;
			if (!Original.PossibleMoves.Contains(_originCell))
			{
				Original.PossibleMoves.Add(_originCell);
			}

			for(int i = 0; i < Original.PossibleMoves.Count; i++)
			{
				float d = Vector3.Distance(Original.PossibleMoves[i].transform.position, _lastPosition);
				if (d <= Constants.kDragCellSnapRadius && d < distance)
				{
					distance = d;
					bestCell = Original.PossibleMoves[i];
				}
			}

			// Dropping on the origin cell or out of range moves nothing, but the ghost is still
			// destroyed below.
			if(bestCell != null && bestCell!=_originCell) 
			{
				// If the target's occupant has a pending ActionOnNextClick, that action runs
				// instead of a normal move.
				if (bestCell.OccupyingPiece!= null && bestCell.OccupyingPiece.GetComponent<PieceBase>().ActionOnNextClick!=null)
				{
					PieceBase piece  = bestCell.OccupyingPiece.GetComponent<PieceBase>();
					piece.ActionOnNextClick(piece);
				}
				else 
				{
					Original.OnCellClick(bestCell);
				}
			}
		}
		Destroy (this.gameObject);
	}

	private void LateUpdate()
	{
		_timer.fillAmount = Original.Timer.fillAmount;
		if (_isCoolingDown.activeSelf != Original.IsCoolingDown()) {
			_isCoolingDown.SetActive (Original.IsCoolingDown ());
		}

		// The mouse takes priority over touch, and only the first touch is followed.
		if (Input.GetMouseButton(0))
		{
			OnDrag (Input.mousePosition);
		}
		else if (Input.touchCount>0)
		{
			OnDrag (Input.GetTouch (0).position);
		}
		else
		{
			OnDrop();
		}		
	}
}
