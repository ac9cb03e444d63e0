/*
 * Spawns every configured enemy piece. It then deactivates all pieces except the ones whose
 * LogicId matches _pieceToSelect, and completes once the matched piece is selected.
 */
using UnityEngine;
using System.Collections;

public class TutorialStepSpawnEnemyAndWaitSelection : TutorialStepBase
{
    [SerializeField]
    TutorialSpawnParameters[] _pieces;

    [SerializeField]
    string _pieceToSelect;

    protected override void Begin()
    {
        base.Begin();

        for (int i = 0; i < _pieces.Length; ++i)
        {
            TutorialSpawnParameters pieceInfo = _pieces[i];
            CreatePieceForPlayer(pieceInfo.X, pieceInfo.Y, pieceInfo.PieceType, pieceInfo.PieceId, forLocalPlayer: false);
        }

        StartCoroutine(WaitForSelection());
    }

    IEnumerator WaitForSelection()
    {
        PieceBase[] pieces = FindObjectsOfType<PieceBase>();
        PieceBase pieceToSelect = null;

        for (int i = 0; i < pieces.Length; ++i)
        {
            if (pieces[i].LogicId != _pieceToSelect)
            {
                // Each other piece is deactivated with a flag that says whether its owner is
                // local.
                pieces[i].DeActivatePiece(pieces[i].Owner.IsLocal());
            }
            else
            {
                // If several pieces share the id, all of them are activated, but only the last one
                // found is waited on.
                pieceToSelect = pieces[i];
                pieces[i].ActivatePiece();
            }
        }

        while (!pieceToSelect.IsSelected)
        {
            yield return null;
        }

        IsCompleted = true;
    }
}
