// The servers' stand-in: the login (the player's state, the global settings, the tutorial step) and the
// tutorial upload.
using SimpleJson;

namespace GameServer
{
    public static class LoginRoutes
    {
        static readonly string[] stateSections = { "player", "resources", "buildings", "soldiers", "heros", "props", "heroSouls", "global" };

        public static void Register(GameServer server)
        {
            server.On("Login", body =>
            {
                var reply = GameServer.Ok();
                foreach (var section in stateSections) reply[section] = server.State[section];
                reply["tutorial"] = new JsonObject { ["content"] = server.State["tutorial"] };
                reply["workers"] = server.State["workers"];
                return reply;
            });

            server.On("UpdateTurtorialData", body =>
            {
                server.State["tutorial"] = body["content"];
                return GameServer.Ok();
            });
        }
    }
}
