// Stands in for the Photon Cloud server: a relay for the Photon stand-in in stubs/Photon. Clients
// speak JSON lines over TCP. It keeps rooms by name (custom properties, a player limit, open and
// visible), numbers the players of each room, keeps the master client (the first one left in),
// passes player properties and names on, sends each RPC to every member (the sender too, so all
// run them in one order), and passes instantiations, destroys and serialize streams to the other
// members. Its clock (Environment.TickCount) is the server time that PhotonNetwork.time reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// <summary>
    /// Only the ops handled below are served, so there is no lobby, room list or random join. A
    /// room's custom properties stay as they were at creation. A client that joins later receives
    /// none of the earlier instantiations or RPCs, whereas Photon Cloud keeps those in the room
    /// cache for late joiners when the client asks it to.
    /// </summary>
    public sealed class Relay : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly object _lock = new object();
        private readonly Dictionary<string, RelayRoom> _rooms = new Dictionary<string, RelayRoom>();
        private readonly List<RelayPeer> _peers = new List<RelayPeer>();
        private volatile bool _stopped;

        private Relay(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Thread accept = new Thread(Accept);
            accept.IsBackground = true;
            accept.Start();
        }

        // Port 0 picks a free port.
        public static Relay Start(int port)
        {
            return new Relay(port);
        }

        public int Port { get; private set; }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
            lock (_lock)
            {
                foreach (RelayPeer peer in _peers.ToArray()) peer.Tcp.Close();
            }
        }

        private void Accept()
        {
            while (!_stopped)
            {
                TcpClient tcp;
                try { tcp = _listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                tcp.NoDelay = true;
                RelayPeer peer = new RelayPeer(tcp);
                lock (_lock) _peers.Add(peer);
                Thread reader = new Thread(() => Serve(peer));
                reader.IsBackground = true;
                reader.Start();
            }
        }

        private void Serve(RelayPeer peer)
        {
            try
            {
                // What a client sent in one go is passed on in one go.
                LineBatches.Read(peer.Tcp.GetStream(), lines =>
                {
                    foreach (string line in lines)
                    {
                        try
                        {
                            JObject message = JObject.Parse(line);
                            lock (_lock) Handle(peer, message);
                        }
                        catch (Exception e) when (e is JsonException || e is InvalidCastException || e is NullReferenceException)
                        {
                            Console.WriteLine("relay: bad message " + line + ": " + e.Message);
                        }
                    }
                    FlushAll();
                });
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (_lock)
            {
                Leave(peer);
                _peers.Remove(peer);
            }
            FlushAll();
            peer.Tcp.Close();
        }

        private void Handle(RelayPeer peer, JObject message)
        {
            RelayRoom room = peer.Room;
            // An op that this switch does not handle is dropped without any reply.
            switch ((string)message["op"])
            {
                case "hello":
                    peer.Send(new JObject { { "op", "welcome" }, { "c", message["c"] }, { "time", Environment.TickCount } });
                    break;
                case "ping":
                    peer.Send(new JObject { { "op", "pong" }, { "c", message["c"] }, { "time", Environment.TickCount } });
                    break;
                case "create":
                    Create(peer, message);
                    break;
                case "join":
                    Join(peer, message);
                    break;
                case "leave":
                    Leave(peer);
                    break;
                case "props":
                    RelayPeer owner = room == null ? null : room.Members.FirstOrDefault(m => m.Actor == (int)message["actor"]);
                    if (owner == null) break;
                    foreach (JProperty change in ((JObject)message["props"]).Properties())
                    {
                        if (change.Value.Type == JTokenType.Null) owner.Properties.Remove(change.Name);
                        else owner.Properties[change.Name] = change.Value;
                    }
                    SendToOthers(peer, message);
                    break;
                case "name":
                    RelayPeer renamed = room == null ? null : room.Members.FirstOrDefault(m => m.Actor == (int)message["actor"]);
                    if (renamed == null) break;
                    renamed.Name = (string)message["name"];
                    SendToOthers(peer, message);
                    break;
                case "room":
                    if (room == null) break;
                    room.Open = (bool)message["open"];
                    room.Visible = (bool)message["visible"];
                    SendToOthers(peer, message);
                    break;
                case "master":
                    if (room == null || !room.Members.Any(m => m.Actor == (int)message["actor"])) break;
                    room.Master = (int)message["actor"];
                    foreach (RelayPeer member in room.Members) member.Send(message);
                    break;
                case "rpc":
                    if (room == null) break;
                    message["from"] = peer.Actor;
                    foreach (RelayPeer member in room.Members) member.Send(message);
                    break;
                case "inst":
                case "destroy":
                case "ser":
                    if (room == null) break;
                    message["from"] = peer.Actor;
                    SendToOthers(peer, message);
                    break;
            }
        }

        private void Create(RelayPeer peer, JObject message)
        {
            Leave(peer);
            string name = (string)message["room"];
            if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString();
            if (_rooms.ContainsKey(name))
            {
                Fail(peer, "create", 32766, "A game with the specified id already exists.");
                return;
            }
            RelayRoom room = new RelayRoom
            {
                Name = name,
                MaxPlayers = (int)message["max"],
                Visible = (bool)message["visible"],
                Properties = (JObject)message["props"]
            };
            _rooms[name] = room;
            Enter(peer, room, message, true);
        }

        private void Join(RelayPeer peer, JObject message)
        {
            Leave(peer);
            RelayRoom room;
            if (!_rooms.TryGetValue((string)message["room"], out room))
                Fail(peer, "join", 32758, "Game does not exist");
            else if (!room.Open)
                Fail(peer, "join", 32764, "Game closed");
            else if (room.MaxPlayers > 0 && room.Members.Count >= room.MaxPlayers)
                Fail(peer, "join", 32765, "Game full");
            else
                Enter(peer, room, message, false);
        }

        private static void Fail(RelayPeer peer, string what, int code, string text)
        {
            peer.Send(new JObject { { "op", "failed" }, { "what", what }, { "code", code }, { "msg", text } });
        }

        private void Enter(RelayPeer peer, RelayRoom room, JObject message, bool created)
        {
            peer.Room = room;
            peer.Actor = ++room.LastActor;
            peer.Name = (string)message["name"];
            peer.Properties = (JObject)message["pprops"];
            room.Members.Add(peer);
            if (room.Master == 0) room.Master = peer.Actor;
            peer.Send(new JObject
            {
                { "op", "joined" }, { "room", room.Name }, { "props", room.Properties }, { "open", room.Open },
                { "visible", room.Visible }, { "actor", peer.Actor }, { "master", room.Master }, { "created", created },
                { "players", new JArray(room.Members.Select(m => m.Describe())) }
            });
            SendToOthers(peer, new JObject { { "op", "playerJoined" }, { "player", peer.Describe() } });
        }

        // The master passes to the first member left; an empty room is gone.
        private void FlushAll()
        {
            lock (_lock) foreach (RelayPeer peer in _peers) peer.Flush();
        }

        private void Leave(RelayPeer peer)
        {
            RelayRoom room = peer.Room;
            if (room == null) return;
            room.Members.Remove(peer);
            peer.Room = null;
            if (room.Members.Count == 0)
            {
                _rooms.Remove(room.Name);
                return;
            }
            if (room.Master == peer.Actor) room.Master = room.Members[0].Actor;
            foreach (RelayPeer member in room.Members)
                member.Send(new JObject { { "op", "playerLeft" }, { "actor", peer.Actor }, { "master", room.Master } });
        }

        private static void SendToOthers(RelayPeer sender, JObject message)
        {
            if (sender.Room == null) return;
            foreach (RelayPeer member in sender.Room.Members)
            {
                if (member != sender) member.Send(message);
            }
        }
    }

    internal sealed class RelayRoom
    {
        public string Name;
        public JObject Properties;
        public int MaxPlayers;
        public bool Open = true;
        public bool Visible = true;
        public int Master;
        public int LastActor;
        public readonly List<RelayPeer> Members = new List<RelayPeer>();
    }

    internal sealed class RelayPeer
    {
        private readonly StreamWriter _writer;

        public RelayPeer(TcpClient tcp)
        {
            Tcp = tcp;
            _writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false));
        }

        public TcpClient Tcp { get; private set; }
        public RelayRoom Room;
        public int Actor;
        public string Name;
        public JObject Properties = new JObject();

        public JObject Describe()
        {
            return new JObject { { "id", Actor }, { "name", Name }, { "props", Properties } };
        }

        // Called under the relay's lock; Flush sends what was written. A peer that can't be
        // written to is being closed.
        public void Send(JObject message)
        {
            Write(() => _writer.WriteLine(message.ToString(Formatting.None)));
        }

        public void Flush()
        {
            Write(_writer.Flush);
        }

        private static void Write(Action write)
        {
            try
            {
                write();
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }
    }
}
