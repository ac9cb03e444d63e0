// Stands in for Photon PUN Classic: the client's link to the relay in stubs/Server (JSON lines
// over TCP), and the typed encoding of the values that travel in RPCs, streams and properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal static class PhotonWire
{
    // bool and string travel as JSON; other types are tagged so they come back as the same type.
    internal static JToken Encode(object value)
    {
        if (value == null) return JValue.CreateNull();
        if (value is bool) return new JValue((bool)value);
        if (value is string) return new JValue((string)value);
        if (value is int) return new JObject { { "i", (int)value } };
        if (value is float) return new JObject { { "f", (float)value } };
        if (value is double) return new JObject { { "d", (double)value } };
        if (value is long) return new JObject { { "l", (long)value } };
        if (value is short) return new JObject { { "s", (short)value } };
        if (value is byte) return new JObject { { "b", (byte)value } };
        if (value is PhotonPlayer) return new JObject { { "p", ((PhotonPlayer)value).ID } };
        if (value is object[]) return new JObject { { "a", EncodeArray((object[])value) } };
        throw new NotSupportedException("Photon stand-in can't send a " + value.GetType().Name + ".");
    }

    internal static object Decode(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Null: return null;
            case JTokenType.Boolean: return (bool)token;
            case JTokenType.String: return (string)token;
        }
        JProperty tagged = ((JObject)token).First as JProperty;
        switch (tagged.Name)
        {
            case "i": return (int)tagged.Value;
            case "f": return (float)tagged.Value;
            case "d": return (double)tagged.Value;
            case "l": return (long)tagged.Value;
            case "s": return (short)tagged.Value;
            case "b": return (byte)tagged.Value;
            case "p": return PhotonNetwork.FindPlayer((int)tagged.Value);
            case "a": return DecodeArray((JArray)tagged.Value);
        }
        throw new NotSupportedException("Photon stand-in got an unknown value " + token);
    }

    internal static JArray EncodeArray(IEnumerable<object> values)
    {
        JArray array = new JArray();
        foreach (object value in values) array.Add(Encode(value));
        return array;
    }

    internal static object[] DecodeArray(JArray array)
    {
        object[] values = new object[array.Count];
        for (int i = 0; i < values.Length; i++) values[i] = Decode(array[i]);
        return values;
    }

    // Property keys are strings on the wire.
    internal static JObject EncodeTable(Hashtable table)
    {
        JObject encoded = new JObject();
        if (table != null)
        {
            foreach (KeyValuePair<object, object> entry in table) encoded[entry.Key.ToString()] = Encode(entry.Value);
        }
        return encoded;
    }

    internal static Hashtable DecodeTable(JToken token)
    {
        Hashtable table = new Hashtable();
        if (token is JObject)
        {
            foreach (JProperty property in ((JObject)token).Properties()) table[property.Name] = Decode(property.Value);
        }
        return table;
    }
}

// One connection to the relay. A background thread connects and reads; each message it reads is
// handed to the main thread with Engine.Post.
internal sealed class PhotonConnection
{
    private readonly TcpClient _tcp = new TcpClient();
    private readonly object _writeLock = new object();
    private StreamWriter _writer;
    private volatile bool _closed;

    internal PhotonConnection(string host, int port)
    {
        Thread reader = new Thread(() => Run(host, port));
        reader.IsBackground = true;
        reader.Name = "Photon relay";
        reader.Start();
    }

    internal bool Welcomed { get; set; }

    private void Run(string host, int port)
    {
        try
        {
            _tcp.NoDelay = true;
            _tcp.Connect(host, port);
            NetworkStream stream = _tcp.GetStream();
            lock (_writeLock) _writer = new StreamWriter(stream, new UTF8Encoding(false));
            Send(new JObject { { "op", "hello" }, { "c", Environment.TickCount } });
            // What arrived together is handled in one frame.
            LineBatches.Read(stream, lines =>
            {
                if (_closed) return;
                List<JObject> messages = lines.ConvertAll(JObject.Parse);
                Engine.Post(() => messages.ForEach(message => PhotonNetwork.Receive(this, message)));
            });
        }
        catch (Exception e)
        {
            if (!_closed) Engine.Post(() => Debug.LogWarning("Photon relay connection: " + e.Message));
        }
        Engine.Post(() => PhotonNetwork.Lost(this));
    }

    // Set while a frame makes network objects: what is sent waits for the frame's end, so the new
    // objects and their first streams reach the other client together.
    internal bool Holding;

    internal void Send(JObject message)
    {
        Write(() =>
        {
            _writer.WriteLine(message.ToString(Formatting.None));
            if (!Holding) _writer.Flush();
        });
    }

    internal void Flush()
    {
        lock (_writeLock) Holding = false;
        Write(() => _writer.Flush());
    }

    private void Write(Action write)
    {
        lock (_writeLock)
        {
            if (_writer == null || _closed) return;
            try
            {
                write();
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }
    }

    internal void Close()
    {
        _closed = true;
        _tcp.Close();
    }
}
