/*
 * Shape that the challenge message JSON is parsed into: the room name, the text shown to the
 * player and the region number.
 */
using UnityEngine;

public class RoomMessage
{
    public string roomName;
    public string message;
    public int region;
}
