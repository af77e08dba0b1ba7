// The servers' stand-in: the command-line start and the settings file (host and default ports).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using SimpleJson;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = Settings.Load();
            int httpPort = settings.HttpPort, tcpPort = settings.TcpPort;
            string seed = null;
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--http-port" && next != null) { httpPort = int.Parse(next); i++; }
                else if (args[i] == "--tcp-port" && next != null) { tcpPort = int.Parse(next); i++; }
                else if (args[i] == "--seed" && next != null) { seed = next; i++; }
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--http-port N] [--tcp-port N] [--seed FILE]");
                    return 2;
                }
            }

            using (var server = new GameServer(httpPort, tcpPort, seed))
            using (var stop = new ManualResetEventSlim())
            {
                Action<PosixSignalContext> onSignal = context => { context.Cancel = true; stop.Set(); };
                using (PosixSignalRegistration.Create(PosixSignal.SIGINT, onSignal))
                using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, onSignal))
                {
                    server.Start();
                    Console.WriteLine("GameServer listening: account and data server http://" + server.Host + ":" + server.HttpPort
                        + "/, game server tcp " + server.Host + ":" + server.TcpPort + " (Ctrl+C to stop)");
                    stop.Wait();
                }
                server.Stop();
            }
            return 0;
        }
    }

    /// <summary>settings.json beside the assembly: {"host":..., "httpPort":..., "tcpPort":...}.</summary>
    public sealed class Settings
    {
        public string Host;
        public int HttpPort;
        public int TcpPort;

        public static Settings Load(string file = null)
        {
            file = file ?? Path.Combine(GameServer.AssemblyFolder(), "settings.json");
            var json = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(File.ReadAllText(file));
            return new Settings
            {
                Host = (string)json["host"],
                HttpPort = Convert.ToInt32(json["httpPort"]),
                TcpPort = Convert.ToInt32(json["tcpPort"]),
            };
        }
    }
}
