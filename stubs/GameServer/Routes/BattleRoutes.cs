// The servers' stand-in: the fights (raids, robbers, relic enemies, the tutorial fight, PKs), the sweeps, the
// relic map, buying AP, another player's formation and a vassal's robbers.
// A fight is decided by comparing the two sides' fighting force (each soldier one, each hero ten a level plus its
// trained force); its reply is the fight log: {win, attacker, defender {nick, icon}, attack (the attacker's armies),
// heros and armys (the defender's), reward, newAPValue}, each army {pos, armyid, num, begin: {num}}.
using System;
using System.Collections.Generic;
using SimpleJson;
using static GameServer.PlayerState;

namespace GameServer
{
    public static class BattleRoutes
    {
        public static void Register(GameServer server)
        {
            JsonObject state = server.State;

            server.On("GetRobberInfo", body => Reply("info", Copy(state["robbers"])));

            // Each search finds the next target in turn; the fight is against the last one found.
            server.On("InvadeFind", body =>
            {
                var targets = (JsonArray)state["invadeTargets"];
                int index = Convert.ToInt32(state["invadeIndex"]);
                state["invadeIndex"] = (index + 1) % targets.Count;
                state["invadeTarget"] = index;
                var reply = (JsonObject)Copy(targets[index]);
                var sub = (JsonObject)reply["sub"];
                sub["taxTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - Convert.ToInt64(sub["taxMinutes"]) * 60000;
                reply["code"] = GameServer.CODE_OK;
                return reply;
            });

            server.On("InvadeFight", body =>
            {
                object index;
                if (!state.TryGetValue("invadeTarget", out index)) return GameServer.Fail("no target found");
                var target = (JsonObject)((JsonArray)state["invadeTargets"])[Convert.ToInt32(index)];
                var player = (JsonObject)target["player"];
                return Fight(state, body, Global(state, "apInvadeCut"), Side(player["nick"], player["headIcon"], target),
                             RessReward((JsonArray)target["ress"]));
            });

            server.On("RobberFight", body =>
            {
                var robber = Robber(state, body);
                if (robber == null) return GameServer.Fail("no such robber");
                var reply = Fight(state, body, Global(state, "apRobberCut"), Side(robber["nick"], robber["icon"], robber), RobberReward(robber));
                if (Convert.ToInt32(reply["win"]) == 1) robber["isWin"] = 1;
                return reply;
            });

            server.On("RobberSweep", body =>
            {
                var robber = Robber(state, body);
                if (robber == null) return GameServer.Fail("no such robber");
                if (Convert.ToInt32(robber["isBoss"]) == 1) return GameServer.Fail("the boss can't be swept");
                var error = Charge(state, Global(state, "apRobberCut"), 1);
                if (error != null) return error;
                robber["isWin"] = 1;
                var player = (JsonObject)state["player"];
                player["robberWin"] = Convert.ToInt32(player["robberWin"]) + 1;
                var reply = GameServer.Ok();
                reply["ress"] = Copy(robber["ress"]);
                reply["reward"] = Copy(robber["reward"]);
                Credit(state, RobberReward(robber));
                reply["newAPValue"] = player["ap"];
                reply["nRobberWin"] = player["robberWin"];
                reply["leftSweepNum"] = Count(state, 7);
                return reply;
            });

            server.On("GetRelicInfo", body =>
            {
                var reply = (JsonObject)Copy(state["relic"]);
                reply["code"] = GameServer.CODE_OK;
                return reply;
            });

            server.On("RelicRobberFight", body =>
            {
                var tile = RelicTile(state);
                if (tile == null) return GameServer.Fail("no enemy on the tile");
                var enemy = (JsonObject)((JsonArray)tile["enemy"])[0];
                var reply = Fight(state, body, Global(state, "apRobberCut"), Side(enemy["nick"], enemy["icon"], enemy), (JsonObject)tile["reward"]);
                if (Convert.ToInt32(reply["win"]) == 1)
                {
                    ClearRelicTile(state, tile);
                    reply["relicWinEnemy"] = ((JsonObject)state["relic"])["winEnemy"];
                }
                return reply;
            });

            server.On("RelicRobberSweep", body =>
            {
                var tile = RelicTile(state);
                if (tile == null) return GameServer.Fail("no enemy on the tile");
                var error = Charge(state, 0, 1);
                if (error != null) return error;
                Credit(state, (JsonObject)tile["reward"]);
                var reply = GameServer.Ok();
                reply["resid"] = 7;
                reply["resnum"] = Count(state, 7);
                reply["reward"] = Copy(tile["reward"]);
                ClearRelicTile(state, tile);
                reply["relicWinEnemy"] = ((JsonObject)state["relic"])["winEnemy"];
                return reply;
            });

            // In the tutorial the enemy attacks the player's city: the log has the player as the defender.
            server.On("TutorialFight", body =>
            {
                var enemy = (JsonObject)state["tutorialEnemy"];
                var reply = Fight(state, body, 0, Side(enemy["nick"], enemy["icon"], enemy), (JsonObject)enemy["reward"]);
                var player = reply["attacker"];
                reply["attacker"] = reply["defender"];
                reply["defender"] = player;
                var armys = reply["attack"];
                reply["attack"] = reply["armys"];
                reply["armys"] = armys;
                reply["heros"] = new JsonArray();
                reply["win"] = 1 - Convert.ToInt32(reply["win"]);
                return reply;
            });

            server.On("ViewFormation", body =>
            {
                var formation = Formation(state, body);
                if (formation == null) return GameServer.Fail("no such player");
                var reply = (JsonObject)Copy(formation);
                reply["code"] = GameServer.CODE_OK;
                return reply;
            });

            server.On("PkFight", body =>
            {
                var formation = Formation(state, body);
                if (formation == null) return GameServer.Fail("no such player");
                return Fight(state, body, 0, Side(formation["nick"], formation["icon"], formation), null);
            });

            // Each purchase of the day costs more (apPriceParam times the purchase's number) and fills a bar of AP.
            server.On("BuyAP", body =>
            {
                var player = (JsonObject)state["player"];
                int times = Convert.ToInt32(player["apBuyTimes"]);
                int vip = Convert.ToInt32(player["vip"]);
                if (times >= vip + 1) return GameServer.Fail("no purchase left today");
                int cost = Global(state, "apPriceParam") * (times + 1);
                if (Count(state, Diamond) < cost) return GameServer.Fail("not enough diamonds");
                Add(state, Diamond, -cost);
                player["apBuyTimes"] = times + 1;
                player["ap"] = Convert.ToInt32(player["ap"]) + Global(state, "apMax");
                var reply = GameServer.Ok();
                reply["ap"] = player["ap"];
                reply["diamond"] = Count(state, Diamond);
                reply["apBuyTimes"] = player["apBuyTimes"];
                return reply;
            });

            // Clears a vassal's robbers down to the number it may keep.
            server.On("KillVassalRebber", body =>
            {
                foreach (JsonObject vassal in (JsonArray)state["vassals"])
                    if (Convert.ToInt32(vassal["tbid"]) == Convert.ToInt32(body["tBid"]))
                    {
                        vassal["robberCount"] = Math.Min(Convert.ToInt32(vassal["robberCount"]), Global(state, "helpSubRobberMax"));
                        return GameServer.Ok();
                    }
                return GameServer.Fail("no such vassal");
            });
        }

        static JsonObject Reply(string key, object value)
        {
            var reply = GameServer.Ok();
            reply[key] = value;
            return reply;
        }

        static object Copy(object value)
        {
            return SimpleJson.SimpleJson.DeserializeObject(SimpleJson.SimpleJson.SerializeObject(value));
        }

        static int Global(JsonObject state, string key)
        {
            return Convert.ToInt32(((JsonObject)state["global"])[key]);
        }

        static JsonObject Side(object nick, object icon, JsonObject army)
        {
            return new JsonObject { ["nick"] = nick, ["icon"] = icon, ["heros"] = army["heros"], ["armys"] = army["armys"] };
        }

        static JsonObject Robber(JsonObject state, JsonObject body)
        {
            foreach (JsonObject robber in (JsonArray)state["robbers"])
                if (Convert.ToInt32(robber["robberID"]) == Convert.ToInt32(body["robberId"]) && Convert.ToInt32(robber["isWin"]) == 0) return robber;
            return null;
        }

        /// <summary>Another player's formation, from what the state holds of that player: its troops and heroes.</summary>
        static JsonObject Formation(JsonObject state, JsonObject body)
        {
            var records = ProfileRoutes.Records(state, Convert.ToInt64(body["uid"]));
            var armys = ProfileRoutes.Find(records, "armys");
            if (armys == null) return null;
            return new JsonObject { ["nick"] = ProfileRoutes.Find(records, "nick"), ["icon"] = ProfileRoutes.Find(records, "icon"),
                                    ["heros"] = ProfileRoutes.Find(records, "heros") ?? new JsonArray(), ["armys"] = armys };
        }

        /// <summary>The current relic tile, while it has enemies.</summary>
        static JsonObject RelicTile(JsonObject state)
        {
            var relic = (JsonObject)state["relic"];
            foreach (JsonObject tile in (JsonArray)relic["tiles"])
                if (Convert.ToInt32(tile["step"]) == Convert.ToInt32(relic["step"]) && tile.ContainsKey("enemy")) return tile;
            return null;
        }

        static void ClearRelicTile(JsonObject state, JsonObject tile)
        {
            var relic = (JsonObject)state["relic"];
            tile.Remove("enemy");
            tile["type"] = 0;
            relic["winEnemy"] = Convert.ToInt32(relic["winEnemy"]) + 1;
        }

        /// <summary>A robber's rewards as a reward {type, id, num}: its rewards, its loot, or the boss's rewards.</summary>
        static JsonObject RobberReward(JsonObject robber)
        {
            object boss;
            if (robber.TryGetValue("rewardBoss", out boss)) return (JsonObject)boss;
            var reward = RessReward((JsonArray)robber["ress"]);
            foreach (JsonObject item in (JsonArray)robber["reward"])
            {
                ((JsonArray)reward["type"]).Add(1);
                ((JsonArray)reward["id"]).Add(item["id"]);
                ((JsonArray)reward["num"]).Add(item["num"]);
            }
            return reward;
        }

        static JsonObject RessReward(JsonArray ress)
        {
            var reward = new JsonObject { ["type"] = new JsonArray(), ["id"] = new JsonArray(), ["num"] = new JsonArray() };
            foreach (JsonObject item in ress)
            {
                ((JsonArray)reward["type"]).Add(1);
                ((JsonArray)reward["id"]).Add(item["rid"]);
                ((JsonArray)reward["num"]).Add(item["num"]);
            }
            return reward;
        }

        /// <summary>Takes the AP and sweep cards a fight or sweep costs; a fail reply when the player has too few.</summary>
        static JsonObject Charge(JsonObject state, int ap, int sweepCards)
        {
            var player = (JsonObject)state["player"];
            if (Convert.ToInt32(player["ap"]) < ap) return GameServer.Fail("not enough AP");
            if (Count(state, 7) < sweepCards) return GameServer.Fail("no sweep card");
            player["ap"] = Convert.ToInt32(player["ap"]) - ap;
            Add(state, 7, -sweepCards);
            return null;
        }

        static int Force(JsonArray armys, JsonArray heros)
        {
            int force = 0;
            foreach (JsonObject army in armys) force += Convert.ToInt32(army["num"]);
            if (heros != null)
                foreach (JsonObject hero in heros)
                    force += Convert.ToInt32(hero["herolv"]) * 10 + (hero.ContainsKey("sForce") ? Convert.ToInt32(hero["sForce"]) : 0);
            return force;
        }

        /// <summary>The armies after the fight: the winner loses in proportion to the loser's force, the loser half.</summary>
        static JsonArray AfterFight(JsonArray armys, bool won, int force, int enemyForce)
        {
            var after = new JsonArray();
            foreach (JsonObject army in armys)
            {
                int num = Convert.ToInt32(army["num"]);
                int lost = won ? (int)((long)num * enemyForce / Math.Max(1, 2 * force)) : num / 2;
                after.Add(new JsonObject { ["pos"] = army["pos"], ["armyid"] = army["armyid"], ["num"] = num - lost, ["begin"] = new JsonObject { ["num"] = num } });
            }
            return after;
        }

        /// <summary>The player (with the troops the request sends, or all) fights the defender; a win credits the reward.</summary>
        static JsonObject Fight(JsonObject state, JsonObject body, int apCost, JsonObject defender, JsonObject reward)
        {
            var error = Charge(state, apCost, 0);
            if (error != null) return error;
            var player = (JsonObject)state["player"];
            var attack = new JsonArray();
            object sent;
            var troops = body.TryGetValue("soldiers", out sent) ? (JsonObject)sent : null;
            foreach (JsonObject soldier in (JsonArray)state["soldiers"])
            {
                int have = Convert.ToInt32(soldier["num"]);
                int num = troops == null ? have : troops.ContainsKey(Convert.ToString(soldier["id"])) ? Math.Min(have, Convert.ToInt32(troops[Convert.ToString(soldier["id"])])) : 0;
                if (num > 0) attack.Add(new JsonObject { ["pos"] = attack.Count + 1, ["armyid"] = soldier["id"], ["num"] = num });
            }
            var heros = (JsonArray)defender["heros"];
            int force = Force(attack, null);
            int enemyForce = Force((JsonArray)defender["armys"], heros);
            bool win = force > enemyForce;
            var reply = GameServer.Ok();
            reply["win"] = win ? 1 : 0;
            reply["attacker"] = new JsonObject { ["nick"] = player["nick"], ["icon"] = player["icon"] };
            reply["defender"] = new JsonObject { ["nick"] = defender["nick"], ["icon"] = defender["icon"] };
            reply["attack"] = AfterFight(attack, win, force, enemyForce);
            reply["heros"] = Copy(heros);
            reply["armys"] = AfterFight((JsonArray)defender["armys"], !win, enemyForce, force);
            foreach (JsonObject army in (JsonArray)reply["attack"])
                foreach (JsonObject soldier in (JsonArray)state["soldiers"])
                    if (Convert.ToInt32(soldier["id"]) == Convert.ToInt32(army["armyid"]))
                        soldier["num"] = Convert.ToInt32(soldier["num"]) - Convert.ToInt32(((JsonObject)army["begin"])["num"]) + Convert.ToInt32(army["num"]);
            if (win && reward != null)
            {
                reply["reward"] = Copy(reward);
                Credit(state, reward);
            }
            reply["newAPValue"] = player["ap"];
            return reply;
        }
    }
}
