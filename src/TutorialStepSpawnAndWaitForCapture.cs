/*
 * Spawns an enemy piece at (_x, _y) and completes once that piece is gone. TutorialSpawnParameters
 * packs the same four spawn settings as serializable data, so a step can hold a list of pieces to
 * spawn.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutorialStepSpawnAndWaitForCapture : TutorialStepBase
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

        PieceBase piece = CreatePieceForPlayer(_x, _y, _pieceType, _pieceId, forLocalPlayer: false);
        StartCoroutine(WaitForCapture(piece));
    }

    IEnumerator WaitForCapture(PieceBase piece)
    {
        // Unity's overloaded null check makes the reference compare equal to null once the piece's
        // object is destroyed, which ends the loop.
        while (piece != null)
        {
            yield return null;
        }

        IsCompleted = true;
    }
}

[Serializable]
public class TutorialSpawnParameters
{
    [SerializeField]
    int _x;
    [SerializeField]
    int _y;

    [SerializeField]
    PieceType _pieceType;

    [SerializeField]
    string _pieceId;

    public int X { get { return _x; } set { _x = value; } }
    public int Y { get { return _y; } set { _y = value; } }

    public PieceType PieceType { get { return _pieceType; } set { _pieceType = value; } }

    public string PieceId { get { return _pieceId; } set { _pieceId = value; } }
}
