// The servers' stand-in: start-up routes (account server over HTTP, game-server handshake).
using System;
using System.Globalization;
using SimpleJson;

namespace GameServer
{
    public static class StartupRoutes
    {
        public static void Register(GameServer server)
        {
            server.On("sys.handshake", body => GameServer.Ok());

            server.OnHttp("/serverAddress", query =>
            {
                if (server.FailServerAddressOnce)
                {
                    server.FailServerAddressOnce = false;
                    return new JsonObject { ["code"] = GameServer.CODE_FAIL };
                }
                string address = server.Host + ":" + server.HttpPort;
                var reply = GameServer.Ok();
                reply["dataserver"] = address;
                reply["webserver"] = address;
                object flag;
                if (server.State.TryGetValue("logserver", out flag) && flag is bool on && on) reply["logserver"] = address;
                return reply;
            });

            server.OnHttp("/dataVersion", query =>
            {
                var reply = GameServer.Ok();
                reply["version"] = Convert.ToInt64(server.State["dataVersion"]);
                reply["hotfix"] = false;
                return reply;
            });

            server.OnHttp("/activeGame", query =>
            {
                object text;
                long step;
                if (!query.TryGetValue("step", out text) || !long.TryParse(Convert.ToString(text, CultureInfo.InvariantCulture),
                        NumberStyles.Integer, CultureInfo.InvariantCulture, out step))
                    return GameServer.Fail("activeGame needs a number 'step'");
                var activations = server.State.TryGetValue("activations", out text) ? text as JsonArray : null;
                if (activations == null) server.State["activations"] = activations = new JsonArray();
                activations.Add(step);
                return GameServer.Ok();
            });

            server.OnHttp("/idfa", query => GameServer.Ok());

            server.OnHttp("/serverList", query =>
            {
                var servers = new JsonArray();
                object seeded;
                if (server.State.TryGetValue("servers", out seeded) && seeded is JsonArray list)
                    foreach (object item in list)
                    {
                        var entry = item as JsonObject;
                        if (entry == null) continue;
                        entry = new JsonObject(entry);
                        entry["host"] = server.Host;
                        entry["port"] = (long)server.TcpPort;
                        servers.Add(entry);
                    }
                var reply = GameServer.Ok();
                reply["servers"] = servers;
                return reply;
            });
        }
    }
}
