// Stand-in for the game's GameSparks backend (the service is gone): a plain server on loopback that
// answers the game's requests with the fields its client code reads, from each player's record kept
// in a JSON file. Protocol: one JSON object per line over TCP; a request carries "@class" and
// "requestId" (and "authToken" once signed in), its answer the same "requestId"; messages pushed to a
// player (MatchFoundMessage, ScriptMessage, ...) carry no requestId. It applies no game rule that
// the request doesn't carry: prices, entry fees, the XP table and the video timer come from the
// game's data through StandInRegisterRequest (sent by the client stand-in, see GS.RegisterGameData).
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
    public sealed partial class Backend : IDisposable
    {
        readonly TcpListener _listener;
        readonly string _dataFile;
        readonly object _lock = new object();
        readonly JObject _db;
        readonly Dictionary<string, Connection> _online = new Dictionary<string, Connection>();
        readonly List<Connection> _connections = new List<Connection>();
        volatile bool _stopped;

        public int Port { get; private set; }

        // How long a ranked matchmaking request waits for a second player before MatchNotFoundMessage.
        public TimeSpan MatchmakingWait { get; set; }

        Backend(int port, string dataFile)
        {
            _dataFile = dataFile;
            _db = File.Exists(dataFile) ? JObject.Parse(File.ReadAllText(dataFile)) : new JObject();
            foreach (string table in new[] { "players", "games", "challenges", "registered" })
            {
                if (!(_db[table] is JObject)) _db[table] = new JObject();
            }
            MatchmakingWait = TimeSpan.FromSeconds(15);
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public static Backend Start(int port, string dataFile)
        {
            Backend backend = new Backend(port, dataFile);
            new Thread(backend.AcceptLoop) { IsBackground = true, Name = "backend" }.Start();
            return backend;
        }

        public void Dispose()
        {
            _stopped = true;
            _listener.Stop();
            lock (_lock)
            {
                foreach (Waiting w in _queue.Values) w.Timer.Dispose();
                _queue.Clear();
                foreach (Connection c in _connections.ToList()) c.Client.Close();
            }
        }

        sealed class Connection
        {
            public TcpClient Client;
            public StreamWriter Writer;
            public string PlayerId;

            public void Write(JObject message)
            {
                string line = message.ToString(Formatting.None);
                try { lock (Writer) Writer.WriteLine(line); }
                catch (Exception) { }
            }
        }

        void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            client.NoDelay = true;
            NetworkStream stream = client.GetStream();
            Connection connection = new Connection
            {
                Client = client,
                Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" }
            };
            lock (_lock) _connections.Add(connection);
            try
            {
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0) continue;
                    JObject request;
                    try { request = JObject.Parse(line); }
                    catch (JsonException) { continue; }
                    JObject answer;
                    lock (_lock)
                    {
                        answer = Handle(connection, request);
                        Save();
                    }
                    if (answer != null && request["requestId"] != null)
                    {
                        string type = (string)request["@class"] ?? "";
                        answer["@class"] = type.EndsWith("AuthenticationRequest") || type == ".FacebookConnectRequest" ? ".AuthenticationResponse" : type.Replace("Request", "Response");
                        answer["requestId"] = request["requestId"];
                        connection.Write(answer);
                    }
                }
            }
            catch (Exception) { }
            lock (_lock)
            {
                _connections.Remove(connection);
                if (connection.PlayerId != null)
                {
                    Connection current;
                    if (_online.TryGetValue(connection.PlayerId, out current) && current == connection) _online.Remove(connection.PlayerId);
                    LeaveQueue(connection.PlayerId);
                }
            }
            client.Close();
        }

        void Save()
        {
            if (string.IsNullOrEmpty(_dataFile)) return;
            string temp = _dataFile + ".tmp";
            File.WriteAllText(temp, _db.ToString(Formatting.Indented));
            File.Move(temp, _dataFile, true);
        }

        static JObject Error(string key, string value)
        {
            return new JObject { ["error"] = new JObject { [key] = value } };
        }

        static string NewId()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 24);
        }

        JObject Players { get { return (JObject)_db["players"]; } }
        JObject Registered { get { return (JObject)_db["registered"]; } }

        JObject Player(string id)
        {
            return id == null ? null : Players[id] as JObject;
        }

        void Push(string playerId, JObject message)
        {
            Connection connection;
            if (playerId != null && _online.TryGetValue(playerId, out connection)) connection.Write(message);
        }

        JObject Handle(Connection connection, JObject request)
        {
            string type = (string)request["@class"];
            switch (type)
            {
                case ".StandInRegisterRequest":
                    foreach (string key in new[] { "prices", "entryFees", "xpPerLevel", "videoTimer", "storyXp", "storyPawns", "storyItems" })
                    {
                        if (request[key] != null) Registered[key] = request[key];
                    }
                    return new JObject();
                case ".DeviceAuthenticationRequest":
                    return Authenticate(connection, p => p, "deviceId", (string)request["deviceId"], null);
                case ".FacebookConnectRequest":
                    // The Facebook stand-in's access token is the account's id, kept as the external id "FB".
                    return Authenticate(connection, p => (JObject)p["externalIds"], "FB", (string)request["accessToken"], (string)request["authToken"]);
            }

            JObject player = Player((string)request["authToken"]);
            if (player == null) return Error("authentication", "NOTAUTHORIZED");
            string playerId = (string)player["id"];
            connection.PlayerId = playerId;
            _online[playerId] = connection;

            switch (type)
            {
                case ".LogEventRequest":
                case ".LogChallengeEventRequest":
                    return LogEvent(player, request);
                case ".AccountDetailsRequest":
                    return new JObject
                    {
                        ["displayName"] = player["displayName"],
                        ["currency1"] = player["currency1"],
                        ["externalIds"] = player["externalIds"],
                        ["virtualGoods"] = player["virtualGoods"]
                    };
                case ".ChangeUserDetailsRequest":
                    if (request["displayName"] != null) player["displayName"] = request["displayName"];
                    return new JObject();
                case ".BuyVirtualGoodsRequest":
                    return BuyVirtualGoods(player, request);
                case ".GooglePlayBuyGoodsRequest":
                    // Billing stays unpaid: no receipt is ever verified.
                    return Error("verificationError", "UNPAID");
                case ".PushRegistrationRequest":
                    player["pushId"] = request["pushId"];
                    return new JObject();
                case ".ListGameFriendsRequest":
                    // Game friends come from a social network's friend list; the Facebook stand-in
                    // has none, so the list is empty.
                    return new JObject { ["friends"] = new JArray() };
                case ".MatchmakingRequest":
                    return Matchmaking(player, request);
                case ".AroundMeLeaderboardRequest":
                    return AroundMe(player, request);
                case ".CreateChallengeRequest":
                    return CreateChallenge(player, request);
                case ".ListChallengeRequest":
                    return ListChallenges(player, request);
                case ".AcceptChallengeRequest":
                    return ChangeChallenge(player, request, "RUNNING");
                case ".DeclineChallengeRequest":
                    return ChangeChallenge(player, request, "DECLINED");
                case ".WithdrawChallengeRequest":
                    return ChangeChallenge(player, request, "WITHDRAWN");
            }
            return Error("@class", "UNKNOWN");
        }

        // Signs in as the player whose record (or part of it, found by "within") holds the value
        // under that field, else links it to the signed-in player, else to a new one.
        JObject Authenticate(Connection connection, Func<JObject, JObject> within, string field, string value, string linkTo)
        {
            if (string.IsNullOrEmpty(value)) return Error(field, "REQUIRED");
            JObject player = Players.Properties().Select(p => (JObject)p.Value).FirstOrDefault(p => (string)within(p)[field] == value) ?? Player(linkTo);
            if (player == null)
            {
                string id = NewId();
                player = new JObject
                {
                    ["id"] = id,
                    ["displayName"] = null,
                    ["currency1"] = 50, // a new player starts with the pawns the game's new profile has (UserProfile.PawnCount)
                    ["virtualGoods"] = new JObject(),
                    ["externalIds"] = new JObject(),
                    ["xp"] = 0,
                    ["playerData"] = null
                };
                Players[id] = player;
            }
            within(player)[field] = value;
            string playerId = (string)player["id"];
            connection.PlayerId = playerId;
            _online[playerId] = connection;
            // The auth token sent back is the player's own id, and requests are later matched to a
            // player by looking that token up as an id. GameSparks, by contrast, issues an
            // authToken that is a session token separate from the userId.
            return new JObject
            {
                ["authToken"] = playerId,
                ["userId"] = playerId,
                ["displayName"] = player["displayName"]
            };
        }

        JObject BuyVirtualGoods(JObject player, JObject request)
        {
            string shortCode = (string)request["shortCode"];
            long quantity = (long?)request["quantity"] ?? 1;
            JToken price = Registered["prices"] is JObject ? Registered["prices"][shortCode ?? ""] : null;
            if (price == null) return Error("shortCode", "INVALID");
            if (((long?)request["currencyType"] ?? 1) != 1) return Error("currencyType", "INVALID");
            if (quantity < 1) return Error("quantity", "INVALID");
            long cost = (long)price * quantity;
            long balance = (long)player["currency1"];
            if (balance < cost) return Error("currency1", "INSUFFICIENT_FUNDS");
            player["currency1"] = balance - cost;
            JObject goods = (JObject)player["virtualGoods"];
            goods[shortCode] = ((long?)goods[shortCode] ?? 0) + quantity;
            return new JObject();
        }
    }
}
