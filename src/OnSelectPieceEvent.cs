/*
 * A UnityEvent whose listeners receive a PieceBase as their argument.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnSelectPieceEvent : UnityEvent<PieceBase>
{
}
