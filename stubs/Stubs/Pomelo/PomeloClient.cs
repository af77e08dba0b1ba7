// Replacement for the Pomelo .NET client (not served by any registry). It speaks one plain framing with
// the server stand-in: one JSON object a line over TCP. Requests carry {id, route, body}; replies carry
// {id, body}; pushes carry {route, body}. Callbacks run on the reading thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SimpleJson;

namespace Pomelo.DotNetClient
{
    public class PomeloClient : IDisposable
    {
        readonly string host;
        readonly int port;
        TcpClient tcp;
        StreamWriter writer;
        int nextId;
        readonly object sync = new object();
        readonly Dictionary<int, Action<JsonObject>> pending = new Dictionary<int, Action<JsonObject>>();
        readonly Dictionary<string, List<Action<JsonObject>>> listeners = new Dictionary<string, List<Action<JsonObject>>>();

        public PomeloClient(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        /// <summary>Opens the connection (throws when refused) and sends the handshake with the user data.</summary>
        public void connect(JsonObject user, Action<JsonObject> handshakeCallback)
        {
            tcp = new TcpClient();
            tcp.Connect(host, port);
            var stream = tcp.GetStream();
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            var reader = new StreamReader(stream, Encoding.UTF8);
            new Thread(() => Read(reader)) { IsBackground = true, Name = "PomeloClient" }.Start();
            // The Pomelo client performs a binary handshake and then exchanges heartbeats with the
            // server. Here the handshake is an ordinary request on the route sys.handshake, and no
            // heartbeat is sent.
            request("sys.handshake", user ?? new JsonObject(), handshakeCallback);
        }

        public void request(string route, JsonObject msg, Action<JsonObject> action)
        {
            int id;
            lock (sync)
            {
                id = ++nextId;
                pending[id] = action;
            }
            Send(id, route, msg);
        }

        public void on(string eventName, Action<JsonObject> action)
        {
            lock (sync)
            {
                List<Action<JsonObject>> list;
                if (!listeners.TryGetValue(eventName, out list)) listeners[eventName] = list = new List<Action<JsonObject>>();
                list.Add(action);
            }
        }

        public void disconnect()
        {
            if (tcp != null) tcp.Close();
        }

        public void Dispose() { disconnect(); }

        void Send(int id, string route, JsonObject body)
        {
            var packet = new JsonObject();
            packet["id"] = id;
            packet["route"] = route;
            packet["body"] = body ?? new JsonObject();
            lock (sync) writer.WriteLine(packet.ToString());
        }

        void Read(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var packet = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(line);
                    var body = packet.ContainsKey("body") ? packet["body"] as JsonObject : null;
                    Action<JsonObject> callback = null;
                    lock (sync)
                    {
                        if (packet.ContainsKey("id"))
                        {
                            int id = Convert.ToInt32(packet["id"]);
                            if (pending.TryGetValue(id, out callback)) pending.Remove(id);
                        }
                    }
                    if (callback != null) callback(body);
                    else if (packet.ContainsKey("route")) Fire((string)packet["route"], body);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            Fire("disconnect", null);
        }

        void Fire(string eventName, JsonObject body)
        {
            List<Action<JsonObject>> list;
            lock (sync)
            {
                if (!listeners.TryGetValue(eventName, out list)) return;
                list = new List<Action<JsonObject>>(list);
            }
            foreach (var action in list) action(body);
        }
    }
}
