// Stand-in for the GameSparks SDK's GS class, written from the game's calls: it connects through
// the platform's socket to the backend stand-in, sends each request as one JSON line with a
// requestId, and hands every answer and message to the main thread (UnityEngine.Engine.Post).
// Available turns true in the platform's Update once connected, and false when the connection goes;
// without a server it stays false and a retry runs every few
// seconds. Every Send calls back: with an "error" object when not connected, on a lost connection
// or after RequestTimeout.
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Platforms;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        public static float RequestTimeout = 15f;
        public static float RetrySeconds = 3f;

        static readonly object _lock = new object();
        static PlatformBase _platform;
        static IGameSparksWebSocket _socket;
        static IGameSparksTimer _timer;
        static bool _connecting;
        static bool _opened;
        static DateTime _lastAttempt;
        static string _authToken;
        static int _nextRequestId;
        static readonly Dictionary<string, Pending> _pending = new Dictionary<string, Pending>();
        static GSRequestData _registration;

        class Pending
        {
            public Action<GSObject> Callback;
            public DateTime Deadline;
            public string Type;
        }

        // A fresh engine world (tests) starts with no connection, no signed-in player and no listeners.
        static GS()
        {
            Engine.Resetting += () =>
            {
                lock (_lock)
                {
                    if (_platform != null) ShutDown(_platform);
                    _authToken = null;
                }
                MatchFoundMessage.Listener = null;
                MatchNotFoundMessage.Listener = null;
                ScriptMessage.Listener = null;
                ChallengeIssuedMessage.Listener = null;
            };
        }

        public static bool Available { get; private set; }

        public static bool Authenticated { get { return _authToken != null; } }

        internal static void Initialise(PlatformBase platform)
        {
            lock (_lock)
            {
                if (_platform == platform) return;
                Stop();
                _platform = platform;
                _timer = platform.GetTimer();
                _timer.Initialize(250, Tick);
                Connect();
            }
        }

        // The platform's object is gone (e.g. its scene unloaded); the signed-in session stays for the next one.
        internal static void ShutDown(PlatformBase platform)
        {
            lock (_lock)
            {
                if (_platform != platform) return;
                Stop();
                _platform = null;
            }
        }

        // Forgets the signed-in player and connects afresh.
        public static void Reset()
        {
            lock (_lock)
            {
                _authToken = null;
                Reconnect();
            }
        }

        public static void Reconnect()
        {
            lock (_lock)
            {
                Drop();
                if (_platform != null) Connect();
            }
        }

        // Stand-in only, not the SDK's: the host hands over the values of the game's data that the
        // backend needs (virtual good prices, entry fees by game mode, the XP table, the video ad
        // timer); they are sent first on every connection, as the StandInRegisterRequest that
        // stubs/Server/Backend.cs takes.
        public static void RegisterGameData(IDictionary<string, long> prices, IDictionary<string, long> entryFees, int[] xpPerLevel, double videoTimer,
            int storyXp, int storyPawns, IDictionary<string, string> storyItems)
        {
            GSRequestData data = new GSRequestData();
            data.AddString("@class", ".StandInRegisterRequest");
            data.AddObject("prices", Numbers(prices));
            data.AddObject("entryFees", Numbers(entryFees));
            List<object> xp = new List<object>();
            if (xpPerLevel != null) foreach (int x in xpPerLevel) xp.Add((double)x);
            data.BaseData["xpPerLevel"] = xp;
            data.AddNumber("videoTimer", videoTimer);
            data.AddNumber("storyXp", storyXp);
            data.AddNumber("storyPawns", storyPawns);
            GSRequestData items = new GSRequestData();
            if (storyItems != null) foreach (KeyValuePair<string, string> kv in storyItems) items.AddString(kv.Key, kv.Value);
            data.AddObject("storyItems", items);
            lock (_lock)
            {
                _registration = data;
                if (Available) SendLine(data);
            }
        }

        static GSData Numbers(IDictionary<string, long> values)
        {
            GSRequestData d = new GSRequestData();
            if (values != null) foreach (KeyValuePair<string, long> kv in values) d.AddNumber(kv.Key, kv.Value);
            return d;
        }

        internal static void Send(GSRequestData request, Action<GSObject> callback)
        {
            string type = request.GetString("@class");
            lock (_lock)
            {
                if (Available)
                {
                    string id = (++_nextRequestId).ToString();
                    Dictionary<string, object> wire = new Dictionary<string, object>(request.BaseData);
                    wire["requestId"] = id;
                    if (_authToken != null) wire["authToken"] = _authToken;
                    _pending[id] = new Pending { Callback = callback, Deadline = DateTime.UtcNow.AddSeconds(RequestTimeout), Type = type };
                    if (SendLine(new GSData(wire))) return;
                    _pending.Remove(id);
                }
            }
            Fail(callback, type, "connection", "NOT_AVAILABLE");
        }

        static bool SendLine(GSData data)
        {
            try
            {
                _socket.Send(data.JSON);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static void Fail(Action<GSObject> callback, string type, string key, string error)
        {
            GSObject response = new GSObject();
            response.AddString("@class", type == null ? null : type.Replace("Request", "Response"));
            GSRequestData errors = new GSRequestData();
            errors.AddString(key, error);
            response.AddObject("error", errors);
            Engine.Post(() => callback(response));
        }

        static void Connect()
        {
            IGameSparksWebSocket socket = null;
            socket = _platform.GetSocket(GameSparksSettings.ServiceUrl,
                message => OnMessage(socket, message),
                () => OnClosed(socket),
                () => OnOpened(socket),
                error => { });
            _socket = socket;
            _connecting = true;
            _lastAttempt = DateTime.UtcNow;
            socket.Open();
        }

        static void Stop()
        {
            if (_timer != null) _timer.Stop();
            _timer = null;
            Drop();
        }

        // Closes the current connection; the requests waiting on it are answered with errors.
        static void Drop()
        {
            IGameSparksWebSocket socket = _socket;
            _socket = null;
            _connecting = false;
            _opened = false;
            Available = false;
            FailPending("connection", "CLOSED");
            if (socket != null) socket.Close();
        }

        static void FailPending(string key, string error)
        {
            foreach (Pending p in _pending.Values) Fail(p.Callback, p.Type, key, error);
            _pending.Clear();
        }

        static void OnOpened(IGameSparksWebSocket socket)
        {
            lock (_lock)
            {
                if (socket != _socket) return;
                _connecting = false;
                if (_registration != null && !SendLine(_registration)) return;
                _opened = true;
            }
        }

        // As in the SDK, the game sees the connection come up on the main thread, in the platform's Update.
        internal static void Update()
        {
            lock (_lock)
            {
                if (_opened) Available = true;
                _opened = false;
            }
        }

        static void OnClosed(IGameSparksWebSocket socket)
        {
            lock (_lock)
            {
                if (socket == _socket) Drop();
            }
        }

        static void Tick()
        {
            lock (_lock)
            {
                DateTime now = DateTime.UtcNow;
                List<string> late = new List<string>();
                foreach (KeyValuePair<string, Pending> kv in _pending) if (kv.Value.Deadline < now) late.Add(kv.Key);
                foreach (string id in late)
                {
                    Pending p = _pending[id];
                    _pending.Remove(id);
                    Fail(p.Callback, p.Type, "error", "timeout");
                }
                if (_platform != null && _socket == null && !_connecting && (now - _lastAttempt).TotalSeconds >= RetrySeconds) Connect();
            }
        }

        static void OnMessage(IGameSparksWebSocket socket, string line)
        {
            GSObject message;
            try { message = GSData.FromJson(line); }
            catch (Exception) { return; }
            string requestId = message.GetString("requestId");
            if (requestId != null)
            {
                Pending p;
                lock (_lock)
                {
                    if (socket != _socket || !_pending.TryGetValue(requestId, out p)) return;
                    _pending.Remove(requestId);
                }
                string token = message.GetString("authToken");
                Engine.Post(() =>
                {
                    if (token != null && !message.ContainsKey("error")) _authToken = token;
                    p.Callback(message);
                });
            }
            else if (message.Type != null)
            {
                Engine.Post(() => Dispatch(message));
            }
        }

        static readonly Dictionary<string, Func<GSData, GSMessage>> _messages = new Dictionary<string, Func<GSData, GSMessage>>
        {
            { ".MatchFoundMessage", d => new MatchFoundMessage(d) },
            { ".MatchNotFoundMessage", d => new MatchNotFoundMessage(d) },
            { ".ScriptMessage", d => new ScriptMessage(d) },
            { ".ChallengeIssuedMessage", d => new ChallengeIssuedMessage(d) },
        };

        // A message goes to the generated class registered for its extCode, if any, and to its own class.
        static void Dispatch(GSObject message)
        {
            Func<GSData, GSMessage> create;
            string extCode = message.GetString("extCode");
            if (extCode != null && GSMessage.handlers.TryGetValue(message.Type + "_" + extCode, out create)) create(message).NotifyListeners();
            if (GSMessage.handlers.TryGetValue(message.Type, out create) || _messages.TryGetValue(message.Type, out create)) create(message).NotifyListeners();
        }
    }
}
