using System.Linq;
using UnityEngine;

public class TutorialHideOnPieceSelect : MonoBehaviour
{
    [SerializeField]
    string _pieceId;

    PieceBase _piece;

    /// <summary>
    /// Polls each frame until the tagged piece exists. Once found, it adds another listener every
    /// frame it stays active.
    /// </summary>
    private void Update()
    {
        if (_piece == null)
        {
            _piece = FindObjectsOfType<PieceBase>().ToList().Find(p => p.LogicId == _pieceId);
        }

        if (_piece != null)
        {
            _piece.OnSelectPiece.AddListener(
                p =>
                {
                    gameObject.SetActive(false);
                });
        }
    }
}
