// The servers' stand-in: the mailbox. A mail is {mid, title, content, from, type (1 system, 2 battle report), begin,
// state (2 read), hasAttach, reward (the attachment {type, id, num}, or a battle report's fight log id)}; a read mail
// stays read and its attachment is granted once.
using System;
using SimpleJson;

namespace GameServer
{
    public static class MailRoutes
    {
        public static void Register(GameServer server)
        {
            JsonObject state = server.State;

            server.On("RequestMailList", body =>
            {
                var reply = GameServer.Ok();
                reply["mails"] = SimpleJson.SimpleJson.DeserializeObject(state["mails"].ToString());
                return reply;
            });

            server.On("ReadMail", body =>
            {
                var mail = Mail(state, body);
                if (mail == null) return GameServer.Fail("no such mail");
                var reply = GameServer.Ok();
                if (Convert.ToInt32(mail["state"]) != 2 && Convert.ToInt32(mail["hasAttach"]) == 1)
                {
                    var reward = (JsonObject)mail["reward"];
                    PlayerState.Credit(state, reward);
                    reply["reward"] = SimpleJson.SimpleJson.DeserializeObject(reward.ToString());
                }
                mail["state"] = 2;
                return reply;
            });

            server.On("PvpReplay", body =>
            {
                object log;
                if (!((JsonObject)state["pkLogs"]).TryGetValue(Convert.ToString(body["pkLogId"]), out log)) return GameServer.Fail("no such fight log");
                var mail = Mail(state, body);
                if (mail != null) mail["state"] = 2;
                var reply = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(log.ToString());
                reply["code"] = GameServer.CODE_OK;
                return reply;
            });
        }

        static JsonObject Mail(JsonObject state, JsonObject body)
        {
            foreach (JsonObject mail in (JsonArray)state["mails"])
                if (Convert.ToInt32(mail["mid"]) == Convert.ToInt32(body["mailId"])) return mail;
            return null;
        }
    }
}
