/*
 * Supplies the default timer, HMAC and web-socket implementations by overriding PlatformBase
 * factory methods, passing each call to concrete GameSparks classes.
 */
using System;
using GameSparks;
using GameSparks.Core;

namespace GameSparks.Platforms
{
    public class DefaultPlatform : PlatformBase
    {
        public DefaultPlatform()
        {
        }

        public override IGameSparksTimer GetTimer ()
        {
            return new GameSparksTimer();
        }

        public override string MakeHmac (string stringToHmac, string secret)
        {
            return GameSparksUtil.MakeHmac(stringToHmac, secret);
        }

        public override IGameSparksWebSocket GetSocket(string url, Action<string> messageReceived, Action closed, Action opened, Action<string> error)
        {
            var s = new GameSparksWebSocket();
            // Initialize runs before return, so the four callbacks are attached before the caller
            // gets the socket.
            s.Initialize (url, messageReceived, closed, opened, error);
            return s;
        }
    }
}
