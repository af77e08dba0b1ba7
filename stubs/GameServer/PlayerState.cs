// The servers' stand-in: the rows of the player's state that several routes read and change (a row by id, a
// resource's count, crediting a reward).
using System;
using System.Linq;
using SimpleJson;

namespace GameServer
{
    public static class PlayerState
    {
        /// <summary>The diamonds' resource id.</summary>
        public const long Diamond = 5;

        /// <summary>The row of that id in a section of the state (resources, heros, soldiers, …), or null.</summary>
        public static JsonObject Row(JsonObject state, string section, long id)
        {
            return ((JsonArray)state[section]).Cast<JsonObject>().FirstOrDefault(r => Convert.ToInt64(r["id"]) == id);
        }

        public static long Count(JsonObject state, long resourceId)
        {
            var resource = Row(state, "resources", resourceId);
            return resource == null ? 0 : Convert.ToInt64(resource["num"]);
        }

        /// <summary>Adds to a resource's count and returns the count.</summary>
        public static long Add(JsonObject state, long resourceId, long delta)
        {
            var resource = Row(state, "resources", resourceId);
            resource["num"] = Convert.ToInt64(resource["num"]) + delta;
            return Convert.ToInt64(resource["num"]);
        }

        /// <summary>Credits a reward {type:[],id:[],num:[]} and returns it.</summary>
        public static JsonObject Credit(JsonObject state, JsonObject reward)
        {
            var types = (JsonArray)reward["type"];
            for (int i = 0; i < types.Count; i++)
                CreditItem(state, Convert.ToInt64(types[i]), Convert.ToInt64(((JsonArray)reward["id"])[i]), Convert.ToInt64(((JsonArray)reward["num"])[i]));
            return reward;
        }

        /// <summary>Credits one item of the game's kinds: a resource (1), a hero (2), soldiers (3), hero souls (4)
        /// and props (9) by their resource, AP (5), diamonds (8).</summary>
        public static void CreditItem(JsonObject state, long type, long id, long num)
        {
            var player = (JsonObject)state["player"];
            switch (type)
            {
                case 1: Add(state, id, num); break;
                case 2: var hero = Row(state, "heros", id); hero["gained"] = true; hero["level"] = Math.Max(Convert.ToInt64(hero["level"]), 1); break;
                case 3: var soldier = Row(state, "soldiers", id); soldier["num"] = Convert.ToInt64(soldier["num"]) + num; break;
                case 4: Add(state, Convert.ToInt64(Row(state, "heroSouls", id)["rid"]), num); break;
                case 5: player["ap"] = Convert.ToInt64(player["ap"]) + num; break;
                case 8: Add(state, Diamond, num); break;
                case 9: Add(state, Convert.ToInt64(Row(state, "props", id)["rid"]), num); break;
                default: throw new NotSupportedException("item type " + type);
            }
        }
    }
}
