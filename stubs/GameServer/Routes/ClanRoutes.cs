// The servers' stand-in: the clan arena (the own line-up, the clan's selection, the battles) and the faction
// battle (its phase, the player's troop, the team's bag of strategy props, the faction's buff).
using System;
using SimpleJson;
using static GameServer.PlayerState;

namespace GameServer
{
    public static class ClanRoutes
    {
        public static void Register(GameServer server)
        {
            JsonObject arena() => (JsonObject)server.State["familyArena"];
            JsonObject family() => (JsonObject)((JsonObject)server.State["player"])["family"];
            JsonObject battle() => (JsonObject)server.State["factionBattle"];
            JsonObject global() => (JsonObject)server.State["global"];
            var started = DateTime.UtcNow;

            server.On("GetFamilyArenaArmyConfig", body =>
            {
                var reply = GameServer.Ok();
                reply["troop"] = arena()["troop"];
                reply["sign"] = arena()["sign"];
                return reply;
            });

            server.On("SetFamilyArenaArmyConfig", body =>
            {
                if (Convert.ToBoolean(arena()["sign"])) return GameServer.Fail("the line-up is already sent");
                foreach (JsonObject sent in (JsonArray)body["troop"])
                    foreach (JsonObject troop in (JsonArray)arena()["troop"])
                        if (Convert.ToInt32(troop["id"]) == Convert.ToInt32(sent["id"]))
                        {
                            troop["pos"] = sent["pos"];
                            troop["heros"] = sent["heros"];
                        }
                arena()["sign"] = true;
                var reward = (JsonObject)arena()["reward"];
                var reply = GameServer.Ok();
                foreach (var pair in reward) reply[pair.Key] = pair.Value;
                if (Convert.ToInt32(reward["type"]) == 1) Row(server.State, "resources", Convert.ToInt32(reward["rid"]))["num"] =
                    Convert.ToInt64(Row(server.State, "resources", Convert.ToInt32(reward["rid"]))["num"]) + Convert.ToInt64(reward["num"]);
                return reply;
            });

            server.On("GetFamilyArenaArmySelect", body =>
            {
                var troops = new JsonArray();
                foreach (JsonObject member in (JsonArray)family()["members"])
                    troops.Add(new JsonObject { ["uid"] = member["uid"], ["nick"] = member["nick"], ["icon"] = member["icon"],
                                                ["power"] = member["power"], ["pos"] = member["pos"] });
                var reply = GameServer.Ok();
                reply["troop"] = troops;
                return reply;
            });

            server.On("SetFamilyArenaArmySelect", body =>
            {
                long me = Convert.ToInt64(((JsonObject)server.State["player"])["uid"]);
                var members = (JsonArray)family()["members"];
                foreach (JsonObject member in members)
                    if (Convert.ToInt64(member["uid"]) == me && Convert.ToInt32(member["role"]) > 2)
                        return GameServer.Fail("only the leaders choose the arena troops");
                var uids = (JsonArray)body["uids"];
                var positions = (JsonArray)body["positions"];
                for (int i = 0; i < uids.Count; i++)
                    foreach (JsonObject member in members)
                        if (Convert.ToInt64(member["uid"]) == Convert.ToInt64(uids[i])) member["pos"] = positions[i];
                return GameServer.Ok();
            });

            server.On("GetFamilyArenaBattleResult", body =>
            {
                var reply = GameServer.Ok();
                reply["battles"] = arena()["battles"];
                return reply;
            });

            server.On("GetFactionBattleInfo", body =>
            {
                // The join phase (0) lasts joinSeconds from the stand-in's start; then the battle operates (1).
                if ((DateTime.UtcNow - started).TotalSeconds >= Convert.ToDouble(battle()["joinSeconds"])) battle()["phase"] = 1;
                var reply = GameServer.Ok();
                foreach (var key in new[] { "phase", "leader", "troopState", "hourArrive", "buff" }) reply[key] = battle()[key];
                return reply;
            });

            server.On("BuyFactionBattleBuff", body =>
            {
                long count = Convert.ToInt64(body["count"]);
                long cost = count * Convert.ToInt64(global()["factionBuffPrice"]);
                long buff = Convert.ToInt64(battle()["buff"]) + count;
                if (count <= 0 || buff > Convert.ToInt64(global()["factionBuffTotal"])) return GameServer.Fail("beyond the buff's limit");
                if (Count(server.State, Diamond) < cost) return GameServer.Fail("not enough diamonds");
                battle()["buff"] = buff;
                var reply = GameServer.Ok();
                reply["buff"] = buff;
                reply["leftDiamond"] = Add(server.State, Diamond, -cost);
                return reply;
            });

            server.On("GetFactionBattleTrickBagData", body => Bag(server));

            server.On("AddFactionBattleTrickBag", body =>
            {
                int propId = Convert.ToInt32(body["propId"]);
                long count = Convert.ToInt64(body["count"]);
                JsonObject stock = null;
                foreach (JsonObject prop in (JsonArray)server.State["props"])
                    if (Convert.ToInt32(prop["id"]) == propId) stock = Row(server.State, "resources", Convert.ToInt32(prop["rid"]));
                JsonObject entry = BagEntry(battle(), propId);
                if (stock == null || Convert.ToInt64(stock["num"]) < count || Convert.ToInt64(entry["num"]) + count < 0)
                    return TrickFail("not enough props");
                stock["num"] = Convert.ToInt64(stock["num"]) - count;
                entry["num"] = Convert.ToInt64(entry["num"]) + count;
                return Bag(server);
            });

            server.On("FactionBattleTrickBagUse", body =>
            {
                int propId = Convert.ToInt32(body["propId"]);
                long count = Convert.ToInt64(body["count"]);
                JsonObject entry = BagEntry(battle(), propId);
                if (Convert.ToInt64(entry["num"]) < count) return TrickFail("the bag has not enough props");
                entry["num"] = Convert.ToInt64(entry["num"]) - count;
                // 3002 inspires the faction, 3004 speeds the troop up by an hour (at 0 it is at the site), 3005 is the sneak.
                if (propId == 3002) battle()["inspireTotal"] = Convert.ToInt64(battle()["inspireTotal"]) + count;
                if (propId == 3004) battle()["hourArrive"] = Math.Max(0, Convert.ToInt64(battle()["hourArrive"]) - count);
                if (propId == 3004 && Convert.ToInt64(battle()["hourArrive"]) == 0) battle()["troopState"] = 1;
                if (propId == 3005) ((JsonObject)battle()["team"])["nSneakPropUsed"] = 1;
                var reply = Bag(server);
                reply["inspireTotal"] = battle()["inspireTotal"];
                if (propId == 3004) reply["hourArrive"] = battle()["hourArrive"];
                reply["team"] = battle()["team"];
                return reply;
            });
        }

        static JsonObject BagEntry(JsonObject battle, int propId)
        {
            var bag = (JsonArray)battle["bag"];
            foreach (JsonObject entry in bag)
                if (Convert.ToInt32(entry["propid"]) == propId) return entry;
            var added = new JsonObject { ["propid"] = propId, ["num"] = 0L };
            bag.Add(added);
            return added;
        }

        // The strategy prop replies carry a message, also on success.
        static JsonObject TrickFail(string error)
        {
            var reply = GameServer.Fail(error);
            reply["msg"] = error;
            return reply;
        }

        static JsonObject Bag(GameServer server)
        {
            var reply = GameServer.Ok();
            reply["msg"] = "";
            reply["bagdata"] = ((JsonObject)server.State["factionBattle"])["bag"];
            return reply;
        }
    }
}
