// The servers' stand-in: hero presets, posting heroes (buildings, raid armies, city-attack armies, family
// team) and resolving hero shards into soul essence.
using System;
using System.Linq;
using SimpleJson;
using static GameServer.PlayerState;

namespace GameServer
{
    public static class HeroRoutes
    {
        // Hero states as the game numbers them (HeroState): 0 free, 1 building, 2 raid army, 3 city-attack army, 4 family team.
        const int Free = 0, InBuilding = 1, InArmy = 2, AttackCityPrepared = 3, FamilyTeamIdle = 4;

        public static void Register(GameServer server)
        {
            server.On("GetHeroGroupData", body =>
            {
                var reply = GameServer.Ok();
                reply["list"] = server.State["heroGroups"];
                return reply;
            });

            server.On("SetHeroGroupData", body =>
            {
                var groups = (JsonArray)server.State["heroGroups"];
                int line = Convert.ToInt32(body["lineid"]);
                groups.RemoveAll(g => Convert.ToInt32(((JsonObject)g)["lineid"]) == line);
                groups.Add(new JsonObject { ["lineid"] = line, ["data"] = body["data"] });
                return GameServer.Ok();
            });

            server.On("DispatchBuildingHeros", body => Post(server, new[] { body }, InBuilding));
            server.On("DispatchInvadeHeros", body => Post(server, new[] { body }, InArmy));
            server.On("DispatchAttackCityHeros", body => Post(server, ((JsonArray)body["list"]).Cast<JsonObject>().ToArray(), AttackCityPrepared));
            server.On("DispatchFamilyTeamHeros", body => Post(server, new[] { new JsonObject { ["sid"] = 0, ["hids"] = body["hids"] } }, FamilyTeamIdle));

            server.On("ResolveHeroSoul", body =>
            {
                int hero = Convert.ToInt32(body["soulid"]), count = Convert.ToInt32(body["count"]);
                var soul = Row(server.State, "heroSouls", hero);
                var shards = soul == null ? null : Row(server.State, "resources", Convert.ToInt32(soul["rid"]));
                if (shards == null || count <= 0 || count > Convert.ToInt32(shards["num"])) return GameServer.Fail("not enough shards");
                int essence = count * Convert.ToInt32(((JsonObject)server.State["heroSoulResolve"])[hero.ToString()]);
                shards["num"] = Convert.ToInt32(shards["num"]) - count;
                var essenceRow = Row(server.State, "resources", 8);
                essenceRow["num"] = Convert.ToInt32(essenceRow["num"]) + essence;
                var reply = GameServer.Ok();
                reply["soulid"] = hero;
                reply["soulnumNew"] = shards["num"];
                reply["reward"] = new JsonObject { ["type"] = new JsonArray { 1 }, ["id"] = new JsonArray { 8 }, ["num"] = new JsonArray { essence } };
                return reply;
            });
        }

        static bool Holds(JsonObject hero, int state, int sid)
        {
            return Convert.ToInt32(hero["state"]) == state && Convert.ToInt32(hero["sid"]) == sid;
        }

        /// <summary>Each post {sid, hids} makes hids the heroes of that holder: a hero must be gained and free or
        /// already there; the holder's other heroes become free.</summary>
        static JsonObject Post(GameServer server, JsonObject[] posts, int state)
        {
            var heros = ((JsonArray)server.State["heros"]).Cast<JsonObject>().ToList();
            foreach (var post in posts)
            {
                int sid = Convert.ToInt32(post["sid"]);
                foreach (var hid in (JsonArray)post["hids"])
                {
                    var hero = heros.FirstOrDefault(h => Convert.ToInt32(h["id"]) == Convert.ToInt32(hid));
                    if (hero == null || !Convert.ToBoolean(hero["gained"]) || !(Holds(hero, Free, 0) || Holds(hero, state, sid)))
                        return GameServer.Fail("hero " + hid + " cannot move");
                }
            }
            foreach (var post in posts)
            {
                int sid = Convert.ToInt32(post["sid"]);
                var hids = ((JsonArray)post["hids"]).Select(Convert.ToInt32).ToList();
                foreach (var hero in heros)
                {
                    bool listed = hids.Contains(Convert.ToInt32(hero["id"]));
                    if (listed || Holds(hero, state, sid))
                    {
                        hero["state"] = listed ? state : Free;
                        hero["sid"] = listed ? sid : 0;
                    }
                }
            }
            return GameServer.Ok();
        }
    }
}
