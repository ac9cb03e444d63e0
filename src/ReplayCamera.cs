/*
 * Eases the camera each frame toward the position of a piece chosen by id, at a fixed depth, until
 * stopped.
 */
using System.Linq;
using UnityEngine;

public class ReplayCamera : MonoBehaviour
{
    private bool _isPlaying;
    private PieceBase _pieceToFollow;

    [SerializeField]
    private float _speed = 100f;

    [SerializeField]
    private float _zValue = 50f;

    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
        if(_isPlaying)
        {
            var newPosition = _pieceToFollow.transform.position;
            newPosition.z = _zValue;
            // With the default speed of 100 and a 60 fps frame, the factor is about 1.67, clamped
            // to 1, so the camera lands on the piece.
            transform.position = Vector3.Lerp(transform.position, newPosition, Time.deltaTime * _speed);
        }
    }

    internal void StartFollowingPiece(string finalPieceId)
    {
        _pieceToFollow = FindObjectsOfType<PieceBase>().ToList().Find(pb => pb.LogicId == finalPieceId);
        _isPlaying = true;
    }

    internal void StopReplay()
    {
        _isPlaying = false;
    }
}
