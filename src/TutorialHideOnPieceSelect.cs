using System.Linq;
using UnityEngine;

public class TutorialHideOnPieceSelect : MonoBehaviour
{
    [SerializeField]
    string _pieceId;

    PieceBase _piece;

    /// <summary>
    /// Polls each frame until the tagged piece exists. Once found, its listener is kept there once
    /// for as long as this object stays active.
    /// </summary>
    private void Update()
    {
        if (_piece == null)
        {
            _piece = FindObjectsOfType<PieceBase>().ToList().Find(p => p.LogicId == _pieceId);
        }

        if (_piece != null)
        {
            _piece.OnSelectPiece.RemoveListener(Hide);
            _piece.OnSelectPiece.AddListener(Hide);
        }
    }

    private void Hide(PieceBase piece)
    {
        gameObject.SetActive(false);
    }
}
