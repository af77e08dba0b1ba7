// The servers' stand-in: the exclusive shop (buys and their paid reset), the exchange activity's offers, and the
// recharge orders (started, paid through an App Store receipt, cancelled). A package is credited only when paid.
using System;
using System.Linq;
using SimpleJson;
using static GameServer.PlayerState;

namespace GameServer
{
    public static class ShopRoutes
    {
        public static void Register(GameServer server)
        {
            var state = server.State;

            server.On("BuyExclusiveShopItem", body =>
            {
                var player = (JsonObject)state["player"];
                object value;
                var good = ((JsonObject)state["traders"]).TryGetValue(body["id"].ToString(), out value) ? (JsonObject)value : null;
                var diamond = Row(state, "resources", Diamond);
                if (good == null || Num(good, "level") > Num(player, "cityLevel")) return GameServer.Fail("no such good");
                if (Num(player, "nTraderBuy") >= Num((JsonObject)state["global"], "traderBuyMax")) return GameServer.Fail("no buys left");
                if (Num(diamond, "num") < Num(good, "price")) return GameServer.Fail("not enough diamonds");
                diamond["num"] = Num(diamond, "num") - Num(good, "price");
                player["nTraderBuy"] = Num(player, "nTraderBuy") + 1;
                CreditItem(state, Num(good, "type"), Num(good, "goods"), Num(good, "num"));
                var reply = GameServer.Ok();
                reply["reward"] = new JsonObject { ["type"] = new JsonArray { good["type"] }, ["id"] = new JsonArray { good["goods"] }, ["num"] = new JsonArray { good["num"] } };
                reply["leftDiamond"] = diamond["num"];
                reply["nTraderBuy"] = player["nTraderBuy"];
                return reply;
            });

            server.On("ResetTraderBuyCount", body =>
            {
                var player = (JsonObject)state["player"];
                var diamond = Row(state, "resources", Diamond);
                long cost = Num((JsonObject)state["global"], "traderPriceParam");
                if (Num(player, "nTraderReset") <= 0) return GameServer.Fail("no resets left");
                if (Num(diamond, "num") < cost) return GameServer.Fail("not enough diamonds");
                diamond["num"] = Num(diamond, "num") - cost;
                player["nTraderReset"] = Num(player, "nTraderReset") - 1;
                player["nTraderBuy"] = 0L;
                var reply = GameServer.Ok();
                reply["leftDiamond"] = diamond["num"];
                reply["nTraderReset"] = player["nTraderReset"];
                reply["nTraderBuy"] = player["nTraderBuy"];
                return reply;
            });

            server.On("RequestActivityExchangeDatas", body =>
            {
                var reply = GameServer.Ok();
                reply["data"] = state["exchanges"];
                return reply;
            });

            server.On("PayStart", body =>
            {
                string rechargeId = body["rechargeId"].ToString();
                if (!((JsonObject)state["recharges"]).ContainsKey(rechargeId)) return GameServer.Fail("no such package");
                var orders = (JsonObject)state["orders"];
                string orderGo = "GO" + (orders.Count + 1);
                orders[orderGo] = new JsonObject { ["rechargeId"] = rechargeId, ["state"] = "pending" };
                var reply = GameServer.Ok();
                reply["orderGo"] = orderGo;
                return reply;
            });

            // The receipt names the store's product ("receipt:<product>:<transaction>"); it pays the latest
            // pending order of that product.
            server.On("PayAppstoreDone", body =>
            {
                string receipt = body["receipt"].ToString();
                string[] parts = receipt.Split(':');
                var recharges = (JsonObject)state["recharges"];
                var order = parts.Length == 3 && parts[0] == "receipt"
                    ? ((JsonObject)state["orders"]).Values.Cast<JsonObject>().LastOrDefault(o => (string)o["state"] == "pending"
                        && (string)((JsonObject)recharges[(string)o["rechargeId"]])["productId"] == parts[1])
                    : null;
                var reply = order == null ? GameServer.Fail("no pending order for this receipt") : GameServer.Ok();
                reply["receipt"] = receipt;
                if (order == null) return reply;
                order["state"] = "paid";
                order["transactionId"] = body["transactionId"];
                var player = (JsonObject)state["player"];
                var paidIds = (JsonArray)player["paidIds"];
                long id = long.Parse((string)order["rechargeId"]);
                var package = (JsonObject)recharges[(string)order["rechargeId"]];
                bool paidBefore = paidIds.Any(p => Convert.ToInt64(p) == id);
                string bonus = paidBefore ? "bonus" : true.Equals(player["rechargeLimitTime"]) ? "limitBonus" : "firstBonus";
                var diamond = Row(state, "resources", Diamond);
                diamond["num"] = Num(diamond, "num") + Num(package, "number") + Num(package, bonus);
                if (!paidBefore) paidIds.Add(id);
                return reply;
            });

            server.On("PayCancel", body =>
            {
                object value;
                var order = ((JsonObject)state["orders"]).TryGetValue(body["orderGo"].ToString(), out value) ? (JsonObject)value : null;
                if (order == null || (string)order["state"] != "pending") return GameServer.Fail("no pending order " + body["orderGo"]);
                order["state"] = "cancelled";
                return GameServer.Ok();
            });
        }

        static long Num(JsonObject row, string key) { return Convert.ToInt64(row[key]); }
    }
}
