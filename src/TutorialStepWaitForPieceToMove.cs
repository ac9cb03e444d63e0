/*
 * Like the spawn-and-move step, but for a piece already on the board. It finds the piece by
 * _pieceId and deactivates every other piece. It completes once the piece has left its starting
 * cell and stopped moving.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class TutorialStepWaitForPieceToMove : TutorialStepBase
{
    [SerializeField]
    float _delay;

    [SerializeField]
    string _pieceId;

    bool skip;

    protected override void Begin()
    {
        // Find returns the first piece with the id, or null if there is none.
        PieceBase piece = FindObjectsOfType<PieceBase>().ToList().Find(p => p.LogicId == _pieceId);
        StartCoroutine(WaitForPieceToReachDestination(piece));
    }

    IEnumerator WaitForPieceToReachDestination(PieceBase piece)
    {
        PieceBase[] pieces = FindObjectsOfType<PieceBase>();
        for (int i = 0; i < pieces.Length; ++i)
        {
            if (pieces[i] != piece)
            {
                pieces[i].DeActivatePiece();
            }
            else
            {
                piece.ActivatePiece();
            }
        }

        Transform startingCell = piece.transform.parent;

        while (piece.transform.parent == startingCell)
        {
            yield return null;
        }

        while(piece.IsMoving)
        {
            yield return null;
        }

        IsCompleted = true;
    }
}
