// The servers' stand-in: the city's routes (the workshop's crafting, the sub-city list).
using System;
using System.Collections.Generic;
using SimpleJson;
using static GameServer.PlayerState;

namespace GameServer
{
    public static class CityRoutes
    {
        public static void Register(GameServer server)
        {
            // Makes the pieces the request names from the materials of their recipes; refused as a whole
            // when the materials are short. Answers the materials' and the pieces' new counts.
            server.On("MakeEquipment", body =>
            {
                var recipes = (JsonObject)server.State["recipes"];
                var use = new Dictionary<long, long>();
                var made = new Dictionary<long, long>();
                foreach (JsonObject equipment in (JsonArray)body["equipments"])
                {
                    long eid = Convert.ToInt64(equipment["eid"]), num = Convert.ToInt64(equipment["num"]);
                    object recipe;
                    if (num <= 0 || !recipes.TryGetValue(eid.ToString(), out recipe)) return GameServer.Fail("no recipe for " + eid);
                    made[eid] = num;
                    foreach (JsonObject material in (JsonArray)recipe)
                    {
                        long id = Convert.ToInt64(material["id"]);
                        use[id] = (use.TryGetValue(id, out long sum) ? sum : 0) + Convert.ToInt64(material["num"]) * num;
                    }
                }
                foreach (var pair in use)
                    if (Count(server.State, pair.Key) < pair.Value) return GameServer.Fail("not enough of resource " + pair.Key);

                var reply = GameServer.Ok();
                var newResources = new JsonObject();
                foreach (var pair in use) newResources[pair.Key.ToString()] = Add(server.State, pair.Key, -pair.Value);
                var equipments = new JsonArray();
                foreach (var pair in made) equipments.Add(new JsonObject { ["eid"] = pair.Key, ["num"] = Add(server.State, pair.Key, pair.Value) });
                reply["newResources"] = newResources;
                reply["equipments"] = equipments;
                return reply;
            });

            // The sub-cities are the vassals, with their tribute (level, resource, since when: taxMinutes before the first
            // look, then kept) and robbers.
            server.On("GetSubCityInfo", body =>
            {
                var subs = new JsonArray();
                foreach (JsonObject vassal in (JsonArray)server.State["vassals"])
                {
                    if (!vassal.ContainsKey("taxTime"))
                        vassal["taxTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Convert.ToInt64(vassal["taxMinutes"]) * 60000;
                    subs.Add(new JsonObject { ["subNick"] = vassal["nick"], ["subLevel"] = vassal["level"], ["uid"] = vassal["uid"], ["tbid"] = vassal["tbid"],
                                              ["taxlv"] = vassal["taxlv"], ["taxResID"] = vassal["taxResID"], ["taxTime"] = vassal["taxTime"], ["robberCount"] = vassal["robberCount"] });
                }
                var reply = GameServer.Ok();
                reply["subs"] = subs;
                return reply;
            });
        }
    }
}
