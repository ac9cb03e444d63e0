// Stands in for Photon PUN Classic (client side): the small types the game uses — Photon's
// property Hashtable, PhotonPlayer, Room, RoomOptions, TypedLobby, PhotonStream,
// PhotonMessageInfo, the PunRPC attribute, the enums, and PUN's SupportLogging utility script.
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    // Photon's property table: a key that is not there reads as null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        // Photon's merge rule: a null value removes the key.
        internal void Merge(Hashtable changes)
        {
            foreach (KeyValuePair<object, object> change in changes)
            {
                if (change.Value == null) Remove(change.Key);
                else base[change.Key] = change.Value;
            }
        }
    }
}

// Stand-in: one relay serves every region, so the region only picks which name is stored.
public enum CloudRegionCode { eu, us, asia, jp, none }

public enum DisconnectCause { ExceptionOnConnect, Exception }

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, Joining, Joined, Disconnected }

public enum PhotonTargets { All }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;
    public byte MaxPlayers { get; set; }
    public Hashtable CustomRoomProperties { get; set; }
}

public class TypedLobby
{
    public string Name { get; set; }
}

public class PhotonPlayer
{
    private readonly Hashtable _customProperties = new Hashtable();
    private string _name = "";

    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        ID = id;
        _name = name ?? "";
    }

    public int ID { get; internal set; }

    public bool isLocal { get; private set; }

    public Hashtable customProperties { get { return _customProperties; } }

    // Set on the local player, the name reaches the others in the room.
    public string name
    {
        get { return _name; }
        set
        {
            _name = value;
            PhotonNetwork.SendPlayerName(this);
        }
    }

    // Merged into the properties (a null value removes its key) and sent to the room.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        _customProperties.Merge(propertiesToSet);
        PhotonNetwork.SendPlayerProperties(this, propertiesToSet);
    }

    internal void SetName(string value) { _name = value ?? ""; }

    public override string ToString() { return "#" + ID.ToString("00") + " '" + _name + "'"; }
}

public class Room
{
    private bool _open;
    private bool _visible;

    internal Room(string name, Hashtable customProperties, bool open, bool visible)
    {
        Name = name;
        this.customProperties = customProperties;
        _open = open;
        _visible = visible;
    }

    internal string Name { get; private set; }

    public Hashtable customProperties { get; private set; }

    // A closed room refuses joins; an invisible one is joined by name only.
    public bool open
    {
        get { return _open; }
        set { _open = value; PhotonNetwork.SendRoomState(this); }
    }

    public bool visible
    {
        get { return _visible; }
        set { _visible = value; PhotonNetwork.SendRoomState(this); }
    }

    internal void SetState(bool open, bool visible)
    {
        _open = open;
        _visible = visible;
    }
}

// The values of one OnPhotonSerializeView pass: the owner writes them in order, the others read
// them back in the same order.
public class PhotonStream
{
    private readonly List<object> _values;
    private int _next;

    internal PhotonStream(bool write, List<object> values)
    {
        isWriting = write;
        _values = values;
    }

    public bool isWriting { get; private set; }

    public void Serialize(ref string value) { Pass(ref value); }
    public void Serialize(ref bool value) { Pass(ref value); }
    public void Serialize(ref int value) { Pass(ref value); }
    public void Serialize(ref float value) { Pass(ref value); }
    public void Serialize(ref PhotonPlayer value) { Pass(ref value); }

    private void Pass<T>(ref T value)
    {
        if (isWriting)
            _values.Add(value);
        else if (_next < _values.Count)
        {
            object read = _values[_next++];
            value = read == null ? default(T) : (T)read;
        }
    }
}

public struct PhotonMessageInfo
{
    internal PhotonMessageInfo(PhotonPlayer sender) : this() { this.sender = sender; }

    public PhotonPlayer sender { get; private set; }
}

// PUN's utility script that logs connection details for support requests.
public class SupportLogging : MonoBehaviour
{
    public bool LogTrafficStats;

    private void OnJoinedRoom()
    {
        Debug.Log("SupportLogging: joined room as player " + PhotonNetwork.player.ID + " of " + PhotonNetwork.playerList.Length
            + (LogTrafficStats ? ", server time " + PhotonNetwork.ServerTimestamp : ""));
    }
}
