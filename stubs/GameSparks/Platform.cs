// Stand-in for the GameSparks SDK's platform layer (PlatformBase, the socket and timer the game's
// DefaultPlatform hands out, GameSparksUtil, GameSparksSettings), written from DefaultPlatform.cs
// and GameSparksUnity.cs. The "web socket" is a TCP connection carrying one JSON object per line to
// the backend stand-in (stubs/Server); its address is the GAMESPARKS_URL setting, so nothing calls
// an outside service.
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace GameSparks
{
    public interface IGameSparksTimer
    {
        void Initialize(int interval, Action callback);
        void Stop();
    }

    public interface IGameSparksWebSocket
    {
        void Open();
        void Send(string message);
        void Close();
    }

    public class GameSparksWebSocket : IGameSparksWebSocket
    {
        string _url;
        Action<string> _onMessage;
        Action _onClose;
        Action _onOpen;
        Action<string> _onError;
        TcpClient _client;
        StreamWriter _writer;
        int _closed;

        public void Initialize(string url, Action<string> onMessage, Action onClose, Action onOpen, Action<string> onError)
        {
            _url = url;
            _onMessage = onMessage;
            _onClose = onClose;
            _onOpen = onOpen;
            _onError = onError;
        }

        // Connects and reads on a background thread; the callbacks run there.
        public void Open()
        {
            Task.Run(() =>
            {
                try
                {
                    // Only the host and port of the URL are used; the scheme and path are ignored,
                    // and no WebSocket handshake or framing takes place, unlike a real WebSocket
                    // client, which needs both.
                    Uri uri = new Uri(_url);
                    _client = new TcpClient();
                    if (!_client.ConnectAsync(uri.Host, uri.Port).Wait(3000)) throw new IOException("connection timed out");
                    _client.NoDelay = true;
                    NetworkStream stream = _client.GetStream();
                    _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    if (_onOpen != null) _onOpen();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length > 0 && _onMessage != null) _onMessage(line);
                    }
                }
                catch (Exception e)
                {
                    if (Volatile.Read(ref _closed) == 0 && _onError != null) _onError(e.GetBaseException().Message);
                }
                Close();
            });
        }

        public void Send(string message)
        {
            StreamWriter writer = _writer;
            if (writer == null) throw new IOException("not connected");
            lock (writer) writer.WriteLine(message);
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0) return;
            try { if (_client != null) _client.Close(); } catch (Exception) { }
            if (_onClose != null) _onClose();
        }
    }
}

namespace GameSparks.Core
{
    public class GameSparksTimer : IGameSparksTimer
    {
        Timer _timer;

        public void Initialize(int interval, Action callback)
        {
            Stop();
            _timer = new Timer(_ => callback(), null, interval, interval);
        }

        public void Stop()
        {
            if (_timer != null) _timer.Dispose();
            _timer = null;
        }
    }

    public static class GameSparksUtil
    {
        public static string MakeHmac(string stringToHmac, string secret)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret ?? string.Empty)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToHmac ?? string.Empty)));
            }
        }
    }
}

namespace GameSparks.Platforms
{
    // The game's DefaultPlatform derives from this; once the component starts, GS connects through it.
    public abstract class PlatformBase : MonoBehaviour
    {
        public abstract IGameSparksTimer GetTimer();
        public abstract string MakeHmac(string stringToHmac, string secret);
        public abstract IGameSparksWebSocket GetSocket(string url, Action<string> messageReceived, Action closed, Action opened, Action<string> error);

        protected virtual void Start()
        {
            GameSparks.Core.GS.Initialise(this);
        }

        protected virtual void Update()
        {
            GameSparks.Core.GS.Update();
        }

        protected virtual void OnDestroy()
        {
            GameSparks.Core.GS.ShutDown(this);
        }
    }
}

// The SDK's settings asset. The service address is the GAMESPARKS_URL setting (the backend stand-in).
public class GameSparksSettings : ScriptableObject
{
    public static bool PreviewBuild = false;

    public static string ServiceUrl
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("GAMESPARKS_URL");
            return string.IsNullOrEmpty(url) ? "ws://127.0.0.1:6002/" : url;
        }
    }
}
