/*
 * Serializable snapshot of a piece's position, parent, identity, stats, cooldown and type.
 */
using UnityEngine;

[System.Serializable]
public class PieceRecord
{
    public Vector3 position;
    public Transform parent;

    public string logicId;
    public float speed;
    public float cooldown;
    public float cooldownTimer;
    public PieceType pieceType;
}
