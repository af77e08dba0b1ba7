// The servers' stand-in: the Facebook page (account binding, the daily invitations and their reward, the share
// tasks: 0 open, 1 shared, 2 claimed).
using System;
using System.Linq;
using SimpleJson;
using static GameServer.PlayerState;

namespace GameServer
{
    public static class FacebookRoutes
    {
        /// <summary>Invitations a day that earn the reward (the game's maxInviteNumberPerDay, never sent).</summary>
        const int DailyInviteTarget = 10;

        public static void Register(GameServer server)
        {
            JsonObject fb() => (JsonObject)server.State["facebook"];
            JsonObject daily() => (JsonObject)fb()["dailyInvite"];
            JsonObject player() => (JsonObject)server.State["player"];
            // The city level is condition 0; the other conditions' counts are kept.
            JsonObject condition(int id) => ((JsonArray)fb()["condition"]).Cast<JsonObject>().FirstOrDefault(c => Convert.ToInt32(c["conditionid"]) == id);
            int progress(int id) => id == 0 ? Convert.ToInt32(player()["cityLevel"]) : condition(id) == null ? 0 : Convert.ToInt32(condition(id)["count"]);
            JsonObject task(JsonObject body) => ((JsonArray)fb()["shareTask"]).Cast<JsonObject>().First(t => Convert.ToInt32(t["taskid"]) == Convert.ToInt32(body["taskId"]));
            int flag(JsonObject t) => Convert.ToInt32(t["flag"]);

            server.On("FBGetShareTaskData", body =>
            {
                var msg = new JsonObject { ["dailyInvite"] = daily(), ["shareTask"] = fb()["shareTask"] };
                if (fb().ContainsKey("account")) msg["FBaccount"] = fb()["account"];
                var conditions = new JsonArray { new JsonObject { ["conditionid"] = 0, ["count"] = progress(0) } };
                conditions.AddRange((JsonArray)fb()["condition"]);
                msg["condition"] = conditions;
                var reply = GameServer.Ok();
                reply["msg"] = msg;
                return reply;
            });

            server.On("FBAccountBind", body =>
            {
                var reply = GameServer.Ok();
                if (fb().ContainsKey("account")) return reply;
                fb()["account"] = body["facebookID"];
                fb()["inviters"] = body["inviterIDs"];
                reply["reward"] = Credit(server.State, (JsonObject)fb()["bindReward"]);
                return reply;
            });

            server.On("FBInviteFriend", body =>
            {
                int count = Convert.ToInt32(body["count"]);
                daily()["count"] = Convert.ToInt32(daily()["count"]) + count;
                condition(2)["count"] = progress(2) + count;
                var reply = GameServer.Ok();
                reply["msg"] = new JsonObject { ["count"] = daily()["count"] };
                return reply;
            });

            server.On("FBGetInviteReward", body =>
            {
                if (Convert.ToInt32(daily()["count"]) < DailyInviteTarget || Convert.ToBoolean(daily()["flag"])) return GameServer.Fail("no invitation reward");
                int amount = Convert.ToInt32(((JsonObject)server.State["global"])["fbInviteRewardAP"]);
                daily()["flag"] = true;
                player()["ap"] = Convert.ToDouble(player()["ap"]) + amount;
                var reply = GameServer.Ok();
                reply["apValue"] = player()["ap"];
                reply["fbInviteReward"] = amount;
                return reply;
            });

            server.On("FBCompleteShareTask", body =>
            {
                var t = task(body);
                int id = Convert.ToInt32(t["conditionid"]);
                if (flag(t) != 0 || progress(id) < Convert.ToInt32(t["value"])) return GameServer.Fail("the task can't be shared");
                t["flag"] = 1;
                var reply = GameServer.Ok();
                reply["conditionid"] = id;
                reply["count"] = progress(id);
                return reply;
            });

            server.On("FBGetShareTaskReward", body =>
            {
                var t = task(body);
                if (flag(t) != 1) return GameServer.Fail("the task has no reward to claim");
                t["flag"] = 2;
                var reply = GameServer.Ok();
                reply["reward"] = Credit(server.State, (JsonObject)t["reward"]);
                return reply;
            });
        }
    }
}
