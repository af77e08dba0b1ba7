// The servers' stand-in: one player's state, the public API, and the game server over TCP (one JSON object a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SimpleJson;

namespace GameServer
{
    public partial class GameServer : IDisposable
    {
        public const int CODE_OK = 200;
        public const int CODE_FAIL = 500;

        readonly string seedFile;
        readonly Dictionary<string, Func<JsonObject, JsonObject>> routes = new Dictionary<string, Func<JsonObject, JsonObject>>();
        readonly List<Connection> connections = new List<Connection>();
        TcpListener gameListener;

        /// <summary>Address the servers listen on and hand out (from settings.json).</summary>
        public string Host { get; set; }
        /// <summary>HTTP port (account and data server). Port 0 picks a free port; the real one is known after Start.</summary>
        public int HttpPort { get; private set; }
        /// <summary>TCP port (game server). Port 0 picks a free port; the real one is known after Start.</summary>
        public int TcpPort { get; private set; }
        /// <summary>The one player's world state, seeded from the seed file. Lock StateLock to change it from outside.</summary>
        public JsonObject State { get; } = new JsonObject();
        /// <summary>Every handler (HTTP and TCP) runs under this lock.</summary>
        public object StateLock { get; } = new object();
        /// <summary>Root of the data server: one folder per data version holding the *.unity3d bundles.</summary>
        public string DataFolder { get; set; }
        /// <summary>Test hook: the next /serverAddress answers {"code":500}, then the flag clears.</summary>
        public bool FailServerAddressOnce { get; set; }

        public GameServer(int httpPort, int tcpPort, string seedFile = null)
        {
            HttpPort = httpPort;
            TcpPort = tcpPort;
            string folder = AssemblyFolder();
            this.seedFile = seedFile ?? Path.Combine(folder, "seed.json");
            DataFolder = Path.Combine(folder, "data");
            Host = Settings.Load().Host;
            Reset();
            StartupRoutes.Register(this);
            LoginRoutes.Register(this);
            ProfileRoutes.Register(this);
            ShopRoutes.Register(this);
            CityRoutes.Register(this);
            HeroRoutes.Register(this);
            ClanRoutes.Register(this);
            FacebookRoutes.Register(this);
            BattleRoutes.Register(this);
            MailRoutes.Register(this);
        }

        internal static string AssemblyFolder()
        {
            string location = typeof(GameServer).Assembly.Location;
            return string.IsNullOrEmpty(location) ? AppContext.BaseDirectory : Path.GetDirectoryName(location);
        }

        public static JsonObject Ok() { return new JsonObject { ["code"] = CODE_OK }; }

        public static JsonObject Fail(string error) { return new JsonObject { ["code"] = CODE_FAIL, ["error"] = error }; }

        /// <summary>Reloads the seed file into State (the same object stays in place).</summary>
        public void Reset()
        {
            var seed = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(File.ReadAllText(seedFile));
            lock (StateLock)
            {
                State.Clear();
                foreach (var pair in seed) State[pair.Key] = pair.Value;
                FailServerAddressOnce = false;
            }
        }

        public void SetDataVersion(int version)
        {
            lock (StateLock) State["dataVersion"] = (long)version;
        }

        /// <summary>Registers a game-server route: the handler gets the request body and returns the reply body.</summary>
        public void On(string route, Func<JsonObject, JsonObject> handler)
        {
            lock (routes) routes[route] = handler;
        }

        /// <summary>Sends {"route":route,"body":body} to every connected client.</summary>
        public void Push(string route, JsonObject body)
        {
            string line = new JsonObject { ["route"] = route, ["body"] = body ?? new JsonObject() }.ToString();
            foreach (var connection in Connections()) connection.Send(line);
        }

        public void Start()
        {
            StartHttp();
            StartGameServer();
        }

        public void Stop()
        {
            StopHttp();
            StopGameServer();
        }

        public void Dispose() { Stop(); }

        public void StartGameServer()
        {
            TcpListener listener;
            lock (connections)
            {
                if (gameListener != null) return;
                gameListener = listener = Listen(TcpPort);
                TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            }
            new Thread(() => AcceptGameClients(listener)) { IsBackground = true, Name = "GameServer tcp accept" }.Start();
        }

        /// <summary>Closes the game server only (listener and connections); the HTTP servers keep running.</summary>
        public void StopGameServer()
        {
            TcpListener listener;
            Connection[] open;
            lock (connections)
            {
                listener = gameListener;
                gameListener = null;
                open = connections.ToArray();
                connections.Clear();
            }
            if (listener != null) listener.Stop();
            foreach (var connection in open) connection.Close();
        }

        TcpListener Listen(int port)
        {
            IPAddress address;
            if (!IPAddress.TryParse(Host, out address)) address = Dns.GetHostAddresses(Host)[0];
            var listener = new TcpListener(address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            return listener;
        }

        Connection[] Connections()
        {
            lock (connections) return connections.ToArray();
        }

        void AcceptGameClients(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                var connection = new Connection(client);
                lock (connections)
                {
                    if (gameListener != listener) { connection.Close(); return; }
                    connections.Add(connection);
                }
                new Thread(() => Serve(connection)) { IsBackground = true, Name = "GameServer tcp client" }.Start();
            }
        }

        void Serve(Connection connection)
        {
            try
            {
                string line;
                while ((line = connection.Reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0) continue;
                    long id;
                    string route;
                    JsonObject body;
                    try
                    {
                        var packet = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(line);
                        object value;
                        id = packet.TryGetValue("id", out value) && value != null ? Convert.ToInt64(value) : 0;
                        route = packet.TryGetValue("route", out value) ? value as string : null;
                        body = (packet.TryGetValue("body", out value) ? value as JsonObject : null) ?? new JsonObject();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("GameServer: bad packet ignored (" + e.Message + "): " + line);
                        continue;
                    }
                    JsonObject reply = Handle(route, body);
                    if (id > 0) connection.Send(new JsonObject { ["id"] = id, ["body"] = reply }.ToString());
                }
            }
            catch (Exception) { }
            finally
            {
                lock (connections) connections.Remove(connection);
                connection.Close();
            }
        }

        JsonObject Handle(string route, JsonObject body)
        {
            Func<JsonObject, JsonObject> handler;
            lock (routes) routes.TryGetValue(route ?? "", out handler);
            if (handler == null) return Fail("unknown route " + route);
            try
            {
                lock (StateLock) return handler(body) ?? Ok();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: route " + route + " failed: " + e);
                return Fail(route + ": " + e.Message);
            }
        }

        sealed class Connection
        {
            readonly TcpClient client;
            readonly StreamWriter writer;
            public readonly StreamReader Reader;

            public Connection(TcpClient client)
            {
                this.client = client;
                client.NoDelay = true;
                var stream = client.GetStream();
                Reader = new StreamReader(stream, new UTF8Encoding(false));
                writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            }

            public void Send(string line)
            {
                try { lock (writer) writer.WriteLine(line); }
                catch (Exception) { Close(); }
            }

            public void Close()
            {
                try { client.Close(); } catch (Exception) { }
            }
        }
    }
}
