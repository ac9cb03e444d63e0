/*
 * Begin finds the tagged piece once, and the coroutine then sets IsCompleted, which releases the
 * wait in PlayStep.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Waits for an existing piece to be destroyed, then reactivates every local piece.
/// </summary>
public class TutorialStepWaitForCapture : TutorialStepBase
{
    [SerializeField]
    string _pieceId;

    protected override void Begin()
    {
        base.Begin();

        // If no piece has this LogicId, Find returns null, so the wait loop is skipped and the
        // step completes at once.
        PieceBase capturedPiece = FindObjectsOfType<PieceBase>().ToList().Find(p => p.LogicId == _pieceId);

        StartCoroutine(WaitForCapture(capturedPiece));
    }
    IEnumerator WaitForCapture(PieceBase piece)
    {
        // Unity's overloaded null check becomes true once the piece object is destroyed.
        while (piece != null)
        {
            yield return null;
        }

        PieceBase[] pieces = FindObjectsOfType<PieceBase>();
        for (int i = 0; i < pieces.Length; ++i)
        {
            if (pieces[i].Owner.IsLocal())
            {
                pieces[i].ActivatePiece();
            }
        }

        IsCompleted = true;
    }
}
