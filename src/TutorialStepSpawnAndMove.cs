/*
 * Spawns a piece for the local player at (_x, _y) and completes once the player has moved it.
 * Every other piece is deactivated first. The step then waits for the piece to leave its starting
 * cell and to stop moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStepSpawnAndMove : TutorialStepBase
{
    [SerializeField]
    int _x;
    [SerializeField]
    int _y;

    [SerializeField]
    PieceType _pieceType;

    [SerializeField]
    string _pieceId;

    protected override void Begin()
    {
        base.Begin();

        PieceBase piece = CreatePieceForPlayer(_x, _y, _pieceType, _pieceId);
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

        // A change of parent cell marks the start of the move; the IsMoving wait then covers the
        // rest of it.
        while (piece.transform.parent == startingCell)
        {
            yield return null;
        }

        while (piece.IsMoving)
        {
            yield return null;
        }

        IsCompleted = true;
    }
}
