// Stand-in for the FireRooster analytics collector: takes the events the SDK posts over HTTP on
// loopback, prints each on one line (name, version, parameters) and keeps the lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public sealed class Collector : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<string> lines = new List<string>();

        public int Port { get; private set; }

        public IReadOnlyList<string> Lines
        {
            get { lock (lines) return lines.ToArray(); }
        }

        // Port 0 picks a free port.
        public static Collector Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Collector collector = new Collector { Port = port };
            collector.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            collector.listener.Start();
            Task.Run(collector.Serve);
            return collector;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;   // closed
                }
                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = await reader.ReadToEndAsync();
                    string line = Describe(body);
                    context.Response.StatusCode = line == null ? 400 : 200;
                    if (line != null)
                    {
                        lock (lines)
                            lines.Add(line);
                        Console.WriteLine(line);
                    }
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                    // the sender went away; wait for the next one
                }
            }
        }

        // "name v1 {params}", or null when the body is not an event.
        private static string Describe(string body)
        {
            try
            {
                JObject evt = JObject.Parse(body);
                string name = (string)evt["name"];
                if (name == null)
                    return null;
                JToken version = evt["version"];
                JToken parameters = evt["params"] ?? new JObject();
                return name + (version == null ? "" : " v" + version) + " " + parameters.ToString(Formatting.None);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
