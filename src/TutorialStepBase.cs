/*
 * Base class for one tutorial step, played as a coroutine. PlayStep shows the step, turns on the
 * blur if one is wanted, and plays and waits for the in animation. It then calls Begin and waits
 * until a subclass sets IsCompleted. After that it plays the out animation, turns the blur off and
 * hides the object. Subclasses override Begin to start their own wait. CreatePieceForPlayer places
 * pieces on the board for them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStepBase : MonoBehaviour
{
    [SerializeField]
    bool _useBlur;

    [SerializeField]
    string _animInName;
    [SerializeField]
    string _animOutName;

    [SerializeField]
    Animation _anim;

    protected BlurController _blurController;

    protected bool IsCompleted;

    public IEnumerator PlayStep()
    {
        // Looked up on every play, so a blur controller that appears after an earlier step is
        // still found.
        _blurController = FindObjectOfType<BlurController>();

        gameObject.SetActive(true);
        // Reset before Begin, so a step played again after completing waits again instead of
        // finishing at once.
        IsCompleted = false;

        if (_blurController != null && _useBlur)
        {
            _blurController.Activate();
        }

        if (_anim != null && !string.IsNullOrEmpty(_animInName))
        {
            _anim.Play(_animInName);
            while (_anim.isPlaying)
            {
                yield return null;
            }
        }

        Begin();

        while (!IsCompleted)
        {
            yield return null;
        }

        if (_anim != null && !string.IsNullOrEmpty(_animOutName))
        {
            _anim.Play(_animOutName);
            while (_anim.isPlaying)
            {
                yield return null;
            }
        }

        if (_blurController != null && _useBlur)
        {
            _blurController.Deactivate();
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing by default, so a plain base step never sets IsCompleted and PlayStep waits
    /// indefinitely.
    /// </summary>
    protected virtual void Begin()
    {

    }

    protected PieceBase CreatePieceForPlayer(int x, int y, PieceType pieceType, string logicID, bool forLocalPlayer = true)
    {
        Board board = FindObjectOfType<Board>();

        string resourceName = string.Empty;

        // Each handled type maps to a White_ prefab; owner and look come from SetOwner and SetSkin
        // below, not from the prefab name.
        switch (pieceType)
        {
            case PieceType.Pawn:
                resourceName = "White_Pawn";
                break;
            case PieceType.Tower:
                resourceName = "White_Tower";
                break;
            case PieceType.Knight:
                resourceName = "White_Knight";
                break;
            case PieceType.Bishop:
                resourceName = "White_Bishop";
                break;
            case PieceType.King:
                resourceName = "White_King";
                break;
            case PieceType.Queen:
                resourceName = "White_Queen";
                break;
            default:
                break;
        }

        GameObject pieceGo = Instantiate(Resources.Load(resourceName), Vector3.zero, Quaternion.identity) as GameObject;
        // BoardCells is indexed [x, y]. The piece is parented to that cell and centered at its
        // local origin with unit scale.
        BoardCell cell = board.BoardCells[x, y];
        pieceGo.transform.SetParent(cell.transform);

        pieceGo.transform.localPosition = Vector3.zero;
        pieceGo.transform.localScale = Vector3.one;

        PieceBase piece = pieceGo.GetComponent<PieceBase>();
        piece.LogicId = logicID;

        if (forLocalPlayer)
        {
            piece.SetSkin(FlowController.Instance.LocalPlayerSkin);
            piece.SetOwner(FlowController.Instance.LocalPlayer);
            FlowController.Instance.LocalPlayer.AddPiece(piece);
        }
        else
        {
            piece.SetSkin(FlowController.Instance.RemotePlayerSkin);
            piece.SetOwner(FlowController.Instance.RemotePlayer);
            FlowController.Instance.RemotePlayer.AddPiece(piece);
        }
        piece.HasMovedOnce = true;

        // The cell records the piece's GameObject as its occupant.
        cell.OccupyingPiece = pieceGo;

        return piece;
    }
}
