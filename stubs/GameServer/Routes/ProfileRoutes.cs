// The servers' stand-in: players' and the clan's profiles, the clan's management (expel, rank, hand over),
// vassals set free, the player's head icon and name, chat messages.
// Another player is whatever the state holds of that uid: a formation (formations), a clan member, a vassal.
using System;
using System.Collections.Generic;
using SimpleJson;

namespace GameServer
{
    public static class ProfileRoutes
    {
        static readonly string[] profileKeys = { "nick", "icon", "vip", "cityLevel", "area", "population", "subNum", "officer", "platform" };

        public static void Register(GameServer server)
        {
            JsonObject state = server.State;
            JsonObject player() => (JsonObject)state["player"];
            JsonObject family() => (JsonObject)player()["family"];

            server.On("GetPlayerInfo", body =>
            {
                long uid = Convert.ToInt64(body["uid"]);
                var records = Records(state, uid);
                if (records.Count == 0) return GameServer.Fail("no such player");
                var reply = GameServer.Ok();
                reply["uid"] = uid;
                foreach (var key in profileKeys) reply[key] = Find(records, key) ?? (key == "cityLevel" ? Find(records, "level") ?? 1 : 0);
                reply["rank"] = Find(records, "rank") ?? new JsonArray();
                var member = Member(family(), uid);
                reply["teamid"] = member != null ? family()["id"] : Find(records, "teamid") ?? 0;
                reply["teamName"] = member != null ? family()["name"] : Find(records, "teamName") ?? "";
                reply["role"] = member != null ? member["role"] : 0;
                return reply;
            });

            server.On("GetRankingFamilyInfo", body =>
            {
                var clan = family();
                if (Convert.ToInt32(body["teamid"]) != Convert.ToInt32(clan["id"])) return GameServer.Fail("no such clan");
                var members = (JsonArray)clan["members"];
                var info = new JsonObject { ["teamid"] = clan["id"], ["name"] = clan["name"], ["userNum"] = members.Count };
                foreach (var key in new[] { "icon", "outline", "iconStr", "slogan", "lv", "maxNum", "cityCount" }) info[key] = clan[key];
                var reply = GameServer.Ok();
                reply["info"] = info;
                foreach (JsonObject m in members)
                    if (Convert.ToInt32(m["role"]) == 1) reply["leader"] = new JsonObject { ["nick"] = m["nick"] };
                reply["rank"] = clan["rank"];
                return reply;
            });

            // The player's clan, in the login's form.
            server.On("GetFamilyInfo", body =>
            {
                var reply = GameServer.Ok();
                reply["family"] = family();
                return reply;
            });

            server.On("BootOutSubCity", body =>
            {
                var vassals = (JsonArray)state["vassals"];
                foreach (JsonObject vassal in vassals)
                    if (Convert.ToInt32(vassal["tbid"]) == Convert.ToInt32(body["tBid"]))
                    {
                        vassals.Remove(vassal);
                        return GameServer.Ok();
                    }
                return GameServer.Fail("no such vassal");
            });

            // The leader and the vice leaders expel those of a lower rank; an expelled member stays a player of the world.
            server.On("KickMember", body =>
            {
                var me = Member(family(), Convert.ToInt64(player()["uid"]));
                var member = Member(family(), Convert.ToInt64(body["uid"]));
                if (member == null) return GameServer.Fail("not a member");
                if (Convert.ToInt32(me["role"]) > 2 || Convert.ToInt32(member["role"]) <= Convert.ToInt32(me["role"]))
                    return GameServer.Fail("no permission");
                ((JsonArray)family()["members"]).Remove(member);
                ((JsonObject)state["formations"])[Convert.ToString(member["uid"])] = member;
                return GameServer.Ok();
            });

            // Only the leader changes ranks; making another the leader (role 1) makes the player a member.
            server.On("FamilyAppoint", body =>
            {
                var me = Member(family(), Convert.ToInt64(player()["uid"]));
                var member = Member(family(), Convert.ToInt64(body["uid"]));
                if (member == null) return GameServer.Fail("not a member");
                if (Convert.ToInt32(me["role"]) != 1) return GameServer.Fail("no permission");
                int role = Convert.ToInt32(body["role"]);
                member["role"] = role;
                if (role == 1) me["role"] = 3;
                return GameServer.Ok();
            });

            server.On("ChangeMyHeadIcon", body =>
            {
                player()["icon"] = body["icon"];
                return GameServer.Ok();
            });

            server.On("Rename", body =>
            {
                string nick = Convert.ToString(body["nick"]);
                if (Taken(state, nick)) return Refused("name taken", "This name is already taken.");
                Rename(state, nick);
                return GameServer.Ok();
            });

            // A rename card (a prop, counted by its resource) is used up.
            server.On("UseRenameCard", body =>
            {
                string nick = Convert.ToString(body["nick"]);
                JsonObject card = null;
                foreach (JsonObject prop in (JsonArray)state["props"])
                    if (Convert.ToInt32(prop["id"]) == Convert.ToInt32(body["propId"]))
                        foreach (JsonObject resource in (JsonArray)state["resources"])
                            if (Convert.ToInt32(resource["id"]) == Convert.ToInt32(prop["rid"])) card = resource;
                if (card == null || Convert.ToInt32(card["num"]) < 1) return Refused("no rename card", "You have no rename card.");
                if (Taken(state, nick)) return Refused("name taken", "This name is already taken.");
                card["num"] = Convert.ToInt32(card["num"]) - 1;
                Rename(state, nick);
                var reply = GameServer.Ok();
                reply["newNick"] = nick;
                reply["propNum"] = card["num"];
                return reply;
            });

            // The names offered in turn.
            server.On("RandomName", body =>
            {
                var names = (JsonArray)state["randomNames"];
                var name = names[0];
                names.RemoveAt(0);
                names.Add(name);
                var reply = GameServer.Ok();
                reply["name"] = name;
                return reply;
            });

            // A message to a player (toUid) or to everyone (0) is kept and pushed to every connected player, the sender too.
            server.On("Chat", body =>
            {
                var message = new JsonObject { ["uid"] = player()["uid"], ["nick"] = player()["nick"], ["content"] = body["content"], ["toUid"] = body["toUid"], ["chatType"] = 0 };
                ((JsonArray)state["chat"]).Add(message);
                server.Push("onChat", message);
                return GameServer.Ok();
            });
        }

        static JsonObject Member(JsonObject family, long uid)
        {
            foreach (JsonObject member in (JsonArray)family["members"])
                if (Convert.ToInt64(member["uid"]) == uid) return member;
            return null;
        }

        /// <summary>What the state holds of the player of that uid: the player, its formation, its clan
        /// membership, its vassal.</summary>
        internal static List<JsonObject> Records(JsonObject state, long uid)
        {
            var records = new List<JsonObject>();
            var player = (JsonObject)state["player"];
            if (Convert.ToInt64(player["uid"]) == uid) records.Add(player);
            object formation;
            if (((JsonObject)state["formations"]).TryGetValue(uid.ToString(), out formation)) records.Add((JsonObject)formation);
            var member = Member((JsonObject)player["family"], uid);
            if (member != null) records.Add(member);
            foreach (JsonObject vassal in (JsonArray)state["vassals"])
                if (Convert.ToInt64(vassal["uid"]) == uid) records.Add(vassal);
            return records;
        }

        internal static object Find(List<JsonObject> records, string key)
        {
            object value;
            foreach (var record in records)
                if (record.TryGetValue(key, out value)) return value;
            return null;
        }

        static bool Taken(JsonObject state, string nick)
        {
            foreach (JsonObject member in (JsonArray)((JsonObject)((JsonObject)state["player"])["family"])["members"])
                if (Convert.ToString(member["nick"]) == nick) return true;
            foreach (var formation in (JsonObject)state["formations"])
                if (Convert.ToString(((JsonObject)formation.Value)["nick"]) == nick) return true;
            return false;
        }

        /// <summary>A refusal carrying the message the game shows.</summary>
        static JsonObject Refused(string error, string msg)
        {
            var fail = GameServer.Fail(error);
            fail["msg"] = msg;
            return fail;
        }

        /// <summary>The player's name, also as the clan knows it.</summary>
        static void Rename(JsonObject state, string nick)
        {
            var player = (JsonObject)state["player"];
            player["nick"] = nick;
            var me = Member((JsonObject)player["family"], Convert.ToInt64(player["uid"]));
            if (me != null) me["nick"] = nick;
        }
    }
}
