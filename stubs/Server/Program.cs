// Stand-in for the servers the game talks to, all on this machine: the analytics collector,
// the GameSparks backend and the Photon relay. Ports come from the same settings the clients read.
using System;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        public static void Main()
        {
            using (Collector collector = Collector.Start(Port("FIREROOSTER_URL", 6001)))
            using (Backend backend = Backend.Start(Port("GAMESPARKS_URL", 6002), Setting("BACKEND_DATA", "backend-data.json")))
            using (Relay relay = Relay.Start(Port("PHOTON_SERVER", 6003)))
            {
                Console.WriteLine("collector on " + collector.Port + ", backend on " + backend.Port + ", relay on " + relay.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        // The port of a setting written as a URL (scheme://host:port/) or as host:port.
        static int Port(string name, int fallback)
        {
            string value = Setting(name, null);
            if (value == null) return fallback;
            int start = value.IndexOf("://", StringComparison.Ordinal);
            string rest = start >= 0 ? value.Substring(start + 3) : value;
            rest = rest.Split('/')[0];
            int colon = rest.LastIndexOf(':');
            return colon >= 0 ? int.Parse(rest.Substring(colon + 1)) : fallback;
        }
    }
}
