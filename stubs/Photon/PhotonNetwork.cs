// Stands in for Photon PUN Classic: PhotonNetwork. Offline mode runs in this process (connected,
// master client, no room: RPCs outside a room are dropped). Online, it talks to the relay in
// stubs/Server at the PHOTON_SERVER setting (host:port, default 127.0.0.1:6003), which keeps the
// rooms and passes RPCs, instantiations, destroys and OnPhotonSerializeView streams between the
// clients. Callbacks are sent by name to every live MonoBehaviour, as PUN does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    internal const int SendRateOnSerialize = 10;   // OnPhotonSerializeView passes a second

    private static bool s_OfflineMode;
    private static PhotonConnection s_Connection;
    private static CloudRegionCode s_Region;
    private static ClientState s_State = ClientState.PeerCreated;
    private static PhotonHandler s_Handler;
    private static readonly PhotonPlayer s_Player = new PhotonPlayer(true, -1, "");
    private static Room s_Room;
    private static int s_MasterId;
    private static int s_LastViewId;
    private static int s_TimeOffset;   // server tick count minus ours, in ms
    private static readonly SortedDictionary<int, PhotonPlayer> s_Players = new SortedDictionary<int, PhotonPlayer>();
    // Everyone met in this room, also after leaving: an RPC may still name a player who left.
    private static readonly Dictionary<int, PhotonPlayer> s_Known = new Dictionary<int, PhotonPlayer>();
    private static readonly Dictionary<int, PhotonView> s_Views = new Dictionary<int, PhotonView>();

    static PhotonNetwork()
    {
        Engine.Resetting += () =>
        {
            if (s_Connection != null) s_Connection.Close();
            s_Connection = null;
            s_OfflineMode = false;
            s_State = ClientState.PeerCreated;
            s_Player.ID = -1;
            s_Player.customProperties.Clear();
            s_Player.SetName("");
            ClearRoom();
        };
    }

    public static bool offlineMode
    {
        get { return s_OfflineMode; }
        set
        {
            if (value == s_OfflineMode) return;
            if (value && s_Connection != null)
            {
                Debug.LogError("Can't start offline mode while connected to Photon.");
                return;
            }
            s_OfflineMode = value;
            s_Player.ID = value ? 1 : -1;
            if (value) Raise("OnConnectedToMaster");
        }
    }

    public static bool connected
    {
        get
        {
            return s_OfflineMode || s_State == ClientState.ConnectedToMaster || s_State == ClientState.Joining || s_State == ClientState.Joined;
        }
    }

    public static ClientState connectionStateDetailed
    {
        get { return s_OfflineMode ? ClientState.ConnectedToMaster : s_State; }
    }

    public static Room room { get { return s_Room; } }

    public static bool inRoom { get { return s_Room != null; } }

    public static PhotonPlayer player { get { return s_Player; } }

    public static PhotonPlayer[] playerList { get { return s_Players.Values.ToArray(); } }

    public static PhotonPlayer[] otherPlayers { get { return s_Players.Values.Where(p => !p.isLocal).ToArray(); } }

    public static bool isMasterClient
    {
        get { return s_OfflineMode || (s_Room != null && s_MasterId == s_Player.ID); }
    }

    // The relay's clock in ms (its Environment.TickCount), shared by everyone connected to it.
    public static int ServerTimestamp
    {
        get { return s_OfflineMode ? Environment.TickCount : unchecked(Environment.TickCount + s_TimeOffset); }
    }

    public static double time { get { return (uint)ServerTimestamp / 1000.0; } }

    public static void FetchServerTimestamp()
    {
        if (s_Connection != null) s_Connection.Send(new JObject { { "op", "ping" }, { "c", Environment.TickCount } });
    }

    // Connects to the best region: the probe stores it where PhotonHandler reads it.
    public static bool ConnectUsingSettings(string gameVersion)
    {
        // gameVersion is ignored in this stub, unlike PUN, which uses it to keep clients of
        // different game versions apart.
        return Connect(CloudRegionCode.none);
    }

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        // In this stub the region never chooses the server, which always comes from PHOTON_SERVER,
        // and gameVersion is ignored; PUN connects to that region's master server instead.
        return Connect(region);
    }

    private static bool Connect(CloudRegionCode region)
    {
        if (s_Connection != null)
        {
            Debug.LogWarning("Already connected or connecting to Photon.");
            return false;
        }
        if (s_OfflineMode) offlineMode = false;
        if (s_Handler == null)
        {
            GameObject handler = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(handler);
            s_Handler = handler.AddComponent<PhotonHandler>();
        }
        string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
        if (string.IsNullOrEmpty(address)) address = "127.0.0.1:6003";
        int scheme = address.IndexOf("://", StringComparison.Ordinal);
        if (scheme >= 0) address = address.Substring(scheme + 3);
        address = address.TrimEnd('/');
        int colon = address.LastIndexOf(':');
        s_Region = region;
        s_State = ClientState.ConnectingToMasterserver;
        s_Connection = new PhotonConnection(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
        return true;
    }

    public static void Disconnect()
    {
        if (s_OfflineMode)
        {
            s_OfflineMode = false;
            s_Player.ID = -1;
            Raise("OnDisconnectedFromPhoton");
            return;
        }
        if (s_Connection == null) return;
        s_Connection.Close();
        s_Connection = null;
        ClearRoom();
        s_State = ClientState.Disconnected;
        Engine.Post(() => Raise("OnDisconnectedFromPhoton"));
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // In offline mode there is no connection, so this stub logs an error and returns false,
        // unlike PUN, which creates a local offline room and raises OnCreatedRoom and
        // OnJoinedRoom; typedLobby is ignored here too.
        if (!ReadyToJoin("CreateRoom")) return false;
        if (roomOptions == null) roomOptions = new RoomOptions();
        s_State = ClientState.Joining;
        JObject message = JoinMessage("create", roomName);
        message["max"] = (int)roomOptions.MaxPlayers;
        message["visible"] = roomOptions.IsVisible;
        message["props"] = PhotonWire.EncodeTable(roomOptions.CustomRoomProperties);
        s_Connection.Send(message);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        // As with CreateRoom, offline mode gets an error and false in this stub, while PUN joins a
        // local offline room.
        if (!ReadyToJoin("JoinRoom")) return false;
        s_State = ClientState.Joining;
        s_Connection.Send(JoinMessage("join", roomName));
        return true;
    }

    private static bool ReadyToJoin(string operation)
    {
        if (s_Connection != null && s_State == ClientState.ConnectedToMaster) return true;
        Debug.LogError(operation + " needs a connection to the Photon master server (state: " + connectionStateDetailed + ").");
        return false;
    }

    // The local player's name and properties go with the request, as Photon sends them on joining.
    private static JObject JoinMessage(string op, string roomName)
    {
        return new JObject
        {
            { "op", op }, { "room", roomName }, { "name", s_Player.name },
            { "pprops", PhotonWire.EncodeTable(s_Player.customProperties) }
        };
    }

    public static bool LeaveRoom()
    {
        if (s_Room == null || s_Connection == null)
        {
            Debug.LogWarning("LeaveRoom: not in a room.");
            return false;
        }
        PhotonConnection connection = s_Connection;
        connection.Send(new JObject { { "op", "leave" } });
        ClearRoom();
        s_State = ClientState.ConnectedToMaster;
        Engine.Post(() =>
        {
            Raise("OnLeftRoom");
            if (s_Connection == connection && s_State == ClientState.ConnectedToMaster) Raise("OnConnectedToMaster");
        });
        return true;
    }

    // The relay confirms the switch to everyone with OnMasterClientSwitched.
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (s_Room == null || s_Connection == null || masterClientPlayer == null) return false;
        s_Connection.Send(new JObject { { "op", "master" }, { "actor", masterClientPlayer.ID } });
        return true;
    }

    // Loads the prefab from Resources here and on every other client in the room, with the same
    // view ids everywhere; OnPhotonInstantiate runs on each copy.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        // The group argument is ignored in this stub, while PUN uses it as the interest group of
        // the new views.
        if (s_Room == null || s_Connection == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate of " + prefabName + " needs a room.");
            return null;
        }
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName + " in Resources.");
            return null;
        }
        JArray ids = new JArray();
        for (int i = ViewsOf(prefab).Count; i > 0; i--) ids.Add(s_Player.ID * 1000 + ++s_LastViewId);
        s_Connection.Send(new JObject
        {
            { "op", "inst" }, { "prefab", prefabName }, { "ids", ids },
            { "pos", new JArray(position.x, position.y, position.z) },
            { "rot", new JArray(rotation.x, rotation.y, rotation.z, rotation.w) }
        });
        s_Connection.Holding = true;
        return Spawn(prefab, position, rotation, ids, s_Player);
    }

    // At the end of a frame that made network objects: their first streams, then all that the
    // frame sent, in one go, so no other client sees the objects without their state.
    internal static void SendHeld()
    {
        if (s_Connection == null || !s_Connection.Holding) return;
        SendSerializeViews();
        s_Connection.Flush();
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (!s_OfflineMode && s_Room != null && view != null && view.viewID != 0)
        {
            if (!view.isMine && !isMasterClient)
            {
                Debug.LogError("PhotonNetwork.Destroy of " + targetGo.name + ": not the owner.");
                return;
            }
            s_Views.Remove(view.viewID);
            s_Connection.Send(new JObject { { "op", "destroy" }, { "view", view.viewID } });
        }
        UnityEngine.Object.Destroy(targetGo);
    }

    // -- used by the other stand-in types --

    internal static PhotonPlayer FindPlayer(int id)
    {
        PhotonPlayer found;
        return s_Known.TryGetValue(id, out found) ? found : null;
    }

    // The relay sends the call back to every member, the sender too, so all run it in one order.
    internal static void SendRpc(PhotonView view, string methodName, object[] args)
    {
        if (s_Room == null || s_Connection == null)
        {
            Debug.LogWarning("RPC " + methodName + " dropped: RPCs can only be sent in rooms.");
            return;
        }
        JObject message = Address(view);
        message["op"] = "rpc";
        message["name"] = methodName;
        message["args"] = PhotonWire.EncodeArray(args);
        s_Connection.Send(message);
    }

    internal static void SendPlayerProperties(PhotonPlayer target, Hashtable changes)
    {
        if (s_Room != null && s_Connection != null)
            s_Connection.Send(new JObject { { "op", "props" }, { "actor", target.ID }, { "props", PhotonWire.EncodeTable(changes) } });
    }

    internal static void SendPlayerName(PhotonPlayer target)
    {
        if (s_Room != null && s_Connection != null)
            s_Connection.Send(new JObject { { "op", "name" }, { "actor", target.ID }, { "name", target.name } });
    }

    internal static void SendRoomState(Room changed)
    {
        if (changed == s_Room && s_Connection != null)
            s_Connection.Send(new JObject { { "op", "room" }, { "open", changed.open }, { "visible", changed.visible } });
    }

    // The owner's side of OnPhotonSerializeView, run by PhotonHandler at the send rate.
    internal static void SendSerializeViews()
    {
        if (s_Room == null || s_Connection == null || s_Players.Count < 2) return;
        JArray views = new JArray();
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (!view.isMine) continue;
            List<object> values = new List<object>();
            if (!view.Serialize(new PhotonStream(true, values), new PhotonMessageInfo(s_Player))) continue;
            JObject entry = Address(view);
            entry["data"] = PhotonWire.EncodeArray(values);
            views.Add(entry);
        }
        if (views.Count > 0) s_Connection.Send(new JObject { { "op", "ser" }, { "views", views } });
    }

    // A message from the relay, on the main thread.
    internal static void Receive(PhotonConnection connection, JObject message)
    {
        if (connection != s_Connection) return;
        PhotonPlayer sender = message["from"] != null ? FindPlayer((int)message["from"]) : null;
        switch ((string)message["op"])
        {
            case "welcome":
                SyncClock(message);
                connection.Welcomed = true;
                s_State = ClientState.ConnectedToMaster;
                // This stub always stores eu as the best region, whereas PUN picks the best region
                // by pinging the regions.
                if (s_Region == CloudRegionCode.none) PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.eu;
                Raise("OnConnectedToMaster");
                break;
            case "pong":
                SyncClock(message);
                break;
            case "joined":
                JoinedRoom(message);
                break;
            case "failed":
                s_State = ClientState.ConnectedToMaster;
                Raise((string)message["what"] == "create" ? "OnPhotonCreateRoomFailed" : "OnPhotonJoinRoomFailed",
                    (short)(int)message["code"], (string)message["msg"]);
                break;
            case "playerJoined":
                PhotonPlayer joined = AddPlayer((JObject)message["player"]);
                Raise("OnPhotonPlayerConnected", joined);
                break;
            case "playerLeft":
                PhotonPlayer left = FindPlayer((int)message["actor"]);
                s_Players.Remove((int)message["actor"]);
                if (s_MasterId != (int)message["master"])
                {
                    s_MasterId = (int)message["master"];
                    Raise("OnMasterClientSwitched", FindPlayer(s_MasterId));
                }
                Raise("OnPhotonPlayerDisconnected", left);
                break;
            case "master":
                s_MasterId = (int)message["actor"];
                Raise("OnMasterClientSwitched", FindPlayer(s_MasterId));
                break;
            case "props":
                PhotonPlayer changed = FindPlayer((int)message["actor"]);
                if (changed != null) changed.customProperties.Merge(PhotonWire.DecodeTable(message["props"]));
                break;
            case "name":
                PhotonPlayer renamed = FindPlayer((int)message["actor"]);
                if (renamed != null) renamed.SetName((string)message["name"]);
                break;
            case "room":
                if (s_Room != null) s_Room.SetState((bool)message["open"], (bool)message["visible"]);
                break;
            case "rpc":
                PhotonView target = FindView(message);
                if (target == null) Debug.LogWarning("RPC " + message["name"] + " for a view that is not here.");
                else target.ExecuteRpc((string)message["name"], PhotonWire.DecodeArray((JArray)message["args"]), new PhotonMessageInfo(sender));
                break;
            case "inst":
                GameObject prefab = Resources.Load((string)message["prefab"]) as GameObject;
                if (prefab == null)
                {
                    Debug.LogError("PhotonNetwork: no prefab " + message["prefab"] + " in Resources.");
                    break;
                }
                JArray pos = (JArray)message["pos"], rot = (JArray)message["rot"];
                Spawn(prefab, new Vector3((float)pos[0], (float)pos[1], (float)pos[2]),
                    new Quaternion((float)rot[0], (float)rot[1], (float)rot[2], (float)rot[3]), (JArray)message["ids"], sender);
                break;
            case "destroy":
                PhotonView doomed = FindView(message);
                if (doomed != null)
                {
                    s_Views.Remove(doomed.viewID);
                    UnityEngine.Object.Destroy(doomed.gameObject);
                }
                break;
            case "ser":
                foreach (JObject entry in (JArray)message["views"])
                {
                    PhotonView view = FindView(entry);
                    if (view != null)
                        view.Serialize(new PhotonStream(false, new List<object>(PhotonWire.DecodeArray((JArray)entry["data"]))), new PhotonMessageInfo(sender));
                }
                break;
        }
    }

    // The connection closed without Disconnect: a failed connect, or a lost one.
    internal static void Lost(PhotonConnection connection)
    {
        if (connection != s_Connection) return;
        s_Connection = null;
        ClearRoom();
        s_State = ClientState.Disconnected;
        if (!connection.Welcomed)
        {
            Raise("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            return;
        }
        Raise("OnConnectionFail", DisconnectCause.Exception);
        Raise("OnDisconnectedFromPhoton");
    }

    private static void SyncClock(JObject message)
    {
        int now = Environment.TickCount;
        int roundTrip = unchecked(now - (int)message["c"]);
        s_TimeOffset = unchecked((int)message["time"] + roundTrip / 2 - now);
    }

    private static void JoinedRoom(JObject message)
    {
        ClearRoom();
        s_Player.ID = (int)message["actor"];
        s_Room = new Room((string)message["room"], PhotonWire.DecodeTable(message["props"]), (bool)message["open"], (bool)message["visible"]);
        s_MasterId = (int)message["master"];
        foreach (JObject member in (JArray)message["players"]) AddPlayer(member);
        s_State = ClientState.Joined;
        if ((bool)message["created"]) Raise("OnCreatedRoom");
        Raise("OnJoinedRoom");
    }

    private static PhotonPlayer AddPlayer(JObject member)
    {
        int id = (int)member["id"];
        PhotonPlayer added = id == s_Player.ID ? s_Player : new PhotonPlayer(false, id, (string)member["name"]);
        if (!added.isLocal) added.customProperties.Merge(PhotonWire.DecodeTable(member["props"]));
        s_Players[id] = added;
        s_Known[id] = added;
        return added;
    }

    private static void ClearRoom()
    {
        s_Room = null;
        s_MasterId = 0;
        s_LastViewId = 0;
        s_Players.Clear();
        s_Known.Clear();
        s_Views.Clear();
        if (!s_OfflineMode) s_Player.ID = -1;
    }

    private static JObject Address(PhotonView view)
    {
        return view.viewID != 0 ? new JObject { { "view", view.viewID } } : new JObject { { "scene", view.Path } };
    }

    private static PhotonView FindView(JObject address)
    {
        PhotonView found;
        if (address["view"] != null) return s_Views.TryGetValue((int)address["view"], out found) && found != null ? found : null;
        string path = (string)address["scene"];
        return UnityEngine.Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == 0 && v.Path == path);
    }

    private static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, JArray ids, PhotonPlayer owner)
    {
        GameObject spawned = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        List<PhotonView> views = ViewsOf(spawned);
        for (int i = 0; i < views.Count && i < ids.Count; i++)
        {
            views[i].viewID = (int)ids[i];
            views[i].ownerId = owner != null ? owner.ID : 0;
            s_Views[views[i].viewID] = views[i];
        }
        PhotonMessageInfo info = new PhotonMessageInfo(owner);
        foreach (Component component in spawned.components.ToArray())
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null) continue;
            MethodInfo method = FindMethod(behaviour.GetType(), "OnPhotonInstantiate", null);
            if (method != null) Call(behaviour, method, method.GetParameters().Length == 1 ? new object[] { info } : null);
        }
        return spawned;
    }

    // The object's views in hierarchy order, the same on every client.
    private static List<PhotonView> ViewsOf(GameObject root)
    {
        List<PhotonView> views = new List<PhotonView>();
        CollectViews(root.transform, views);
        return views;
    }

    private static void CollectViews(Transform node, List<PhotonView> views)
    {
        foreach (Component component in node.gameObject.components)
        {
            PhotonView view = component as PhotonView;
            if (view != null) views.Add(view);
        }
        for (int i = 0; i < node.childCount; i++) CollectViews(node.GetChild(i), views);
    }

    // Sends a callback by name to every live MonoBehaviour. A method that takes no parameters
    // gets none; one that takes a single object[] gets all the arguments in it.
    internal static void Raise(string methodName, params object[] args)
    {
        foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour == null) continue;
            MethodInfo method = FindMethod(behaviour.GetType(), methodName, null);
            if (method == null) continue;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 0) Call(behaviour, method, null);
            else if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[])) Call(behaviour, method, new object[] { args });
            else if (parameters.Length == args.Length) Call(behaviour, method, args);
            else Debug.LogError(methodName + " on " + behaviour.GetType().Name + " has an unexpected signature.");
        }
    }

    // The most derived method of that name, any visibility; with attribute, only one marked with it.
    internal static MethodInfo FindMethod(Type type, string methodName, Type attribute)
    {
        for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (method.Name == methodName && (attribute == null || method.IsDefined(attribute, true))) return method;
            }
        }
        return null;
    }

    // As in Unity, an exception in the game's handler is logged and the caller goes on.
    internal static void Call(MonoBehaviour target, MethodInfo method, object[] args)
    {
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError(method.DeclaringType.Name + "." + method.Name + ": " + e.InnerException);
        }
    }
}
