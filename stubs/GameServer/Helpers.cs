// A plain stand-in of the game's server: the reads of the data and the changes to a user that several APIs share.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        // ---- the request and the data

        private static int Int(JsonObject r, string key) => (int?)r[key] ?? 0;

        private static int[] Ints(JsonNode n) => n?.AsArray().Select(x => (int)x).ToArray() ?? new int[0];

        private int Rule(string key) => (int?)data["rules"]?[key] ?? 0;

        private JsonArray Table(string key) => data[key]?.AsArray() ?? new JsonArray();

        private JsonObject Find(string list, string key, object value) => Table(list).FirstOrDefault(x => x?[key]?.ToString() == value.ToString())?.AsObject();

        private JsonObject Item(int id) => Find("items", "item_id", id) ?? throw Fail(3, 4, "No such item: " + id);

        /// <summary>An item of the data, or a card as an item (type 10).</summary>
        private JsonObject Master(int id) => Find("items", "item_id", id)
            ?? (Find("cards", "card_id", id) is JsonObject c ? new JsonObject { ["item_id"] = id, ["item_type"] = 10, ["item_name"] = (string)c["card_name"], ["item_effect_type"] = 0 } : throw Fail(3, 4, "No such item: " + id));

        private static JsonObject Pick(JsonNode n, params string[] keys) => new(keys.Select(k => KeyValuePair.Create(k, n[k]?.DeepClone())));

        private static JsonObject Merge(JsonNode a, JsonNode b) => b.AsObject().Aggregate(a.DeepClone().AsObject(), (o, kv) => { o[kv.Key] = kv.Value?.DeepClone(); return o; });

        private string Date() => DateTimeOffset.FromUnixTimeSeconds(Now).ToString("yyyy/MM/dd HH:mm");

        private bool EventOn => (int?)data["event"]?["event_id"] > 0;

        private int RecoveryItem => (int)Table("items").First(i => (int)i["item_effect_type"] == 1)["item_id"];

        /// <summary>A name of 1 to rules.name_length characters, else the refusal code.</summary>
        private string Name(JsonObject r, string key, int code)
        {
            var s = ((string)r[key] ?? "").Trim();
            return s.Length == 0 || s.Length > Rule("name_length") ? throw Fail(3, code, "The name is not allowed.") : s;
        }

        private static bool AddOnce(List<int> list, int value)
        {
            if (list.Contains(value)) return false;
            list.Add(value);
            return true;
        }

        // ---- items, stars and stamina

        private static int Count(Player p, int id) => p.items.GetValueOrDefault(id);

        private static void Take(Player p, int id, int n)
        {
            if (n < 0 || Count(p, id) < n) throw Fail(3, 1401, "Not enough items.");
            p.items[id] -= n;
        }

        private JsonObject ItemData(int id, int count) => Item(id).DeepClone().AsObject().With("item_count", count);

        private JsonObject RewardData(int id, int count) => Master(id).DeepClone().AsObject().With("add_count", count);

        /// <summary>The RewardData of a reward of the data, {"item_id","count"}.</summary>
        private JsonObject Reward(JsonNode x) => RewardData((int)x["item_id"], (int)x["count"]);

        private JsonObject Grant(Player p, JsonNode x) => Grant(p, (int)x["item_id"], (int)x["count"]);

        /// <summary>Adds an item (free stars 98, paid stars 99, a card 10: its card_type in the answer) and gives its RewardData.</summary>
        private JsonObject Grant(Player p, int id, int n)
        {
            var r = RewardData(id, n);
            switch ((int)r["item_type"])
            {
                case 98: p.free_star_value += n; break;
                case 99: p.paid_star_value += n; break;
                case 10: r["card_type"] = AddCard(p, id); break;
                default: p.items[id] = Count(p, id) + n; break;
            }
            return r;
        }

        /// <summary>Puts a reward of the data into the present box; gives its RewardData.</summary>
        private JsonObject Present(Player p, JsonNode x)
        {
            var id = 1 + p.presents.Concat(p.present_history).Select(e => (int)e["present_id"]).DefaultIfEmpty(0).Max();
            p.presents.Add(new JsonObject { ["present_id"] = id, ["item_id"] = (int)x["item_id"], ["item_count"] = (int)x["count"], ["receipt_deadline"] = 30 });
            return Reward(x);
        }

        private static object Stars(Player p) => new { p.free_star_value, p.paid_star_value };

        /// <summary>Takes stars, the free ones first (paid ones only when paidOnly); 1403 when short.</summary>
        private static void SpendStars(Player p, int n, bool paidOnly)
        {
            if ((paidOnly ? 0 : p.free_star_value) + p.paid_star_value < n) throw Fail(3, 1403, "Not enough stars.");
            var free = paidOnly ? 0 : Math.Min(p.free_star_value, n);
            p.free_star_value -= free;
            p.paid_star_value -= n - free;
        }

        private object Tickets(Player p) => Table("items").Where(i => (int)i["item_type"] == 2).Select(i => ItemData((int)i["item_id"], Count(p, (int)i["item_id"])));

        /// <summary>Brings the stamina up to the clock (one point each per_recovery_second, up to the maximum) and gives UserActionValueData.</summary>
        private object Stamina(Player p)
        {
            int max = Rule("max_action_value") + p.rank - 1, per = Math.Max(1, Rule("per_recovery_second"));
            var n = (int)Math.Clamp((Now - p.action_time) / per, 0, Math.Max(0, max - p.action_value));
            p.action_value += n;
            p.action_time = p.action_value >= max ? Now : p.action_time + n * per;
            return new { max_action_value = max, current_action_value = p.action_value, per_recovery_second = per, recovery_second = p.action_value >= max ? 0 : (max - p.action_value) * per - (Now - p.action_time) };
        }

        private void SpendStamina(Player p, int n)
        {
            Stamina(p);
            if (p.action_value < n) throw Fail(3, 1501, "Not enough stamina.");
            p.action_value -= n;
        }

        // ---- cards, characters, teams

        private int Chara(int cardId) => (int)(Find("cards", "card_id", cardId) ?? throw Fail(3, 1301, "No such card.")).AsObject()["character_id"];

        private JsonNode Skill(JsonObject m) => Find("skills", "skill_id", (int?)m["skill_id"] ?? 0);

        private int Stat(JsonObject m, string key, int level) => (int)m[key] * (100 + (level - 1) * Rule("card_growth")) / 100;

        private static int MaxLevel(JsonObject m, Card c) => (int)m["max_level"] + 5 * c.limit_break;

        private (JsonObject, Card) HeldCard(Player p, int id) => p.cards.TryGetValue(id, out var c) ? (Find("cards", "card_id", id), c) : throw Fail(3, 1301, "The card is not held.");

        /// <summary>A new card (card type 1), else one more limit break (2), else over the limit (3).</summary>
        private static int AddCard(Player p, int id)
        {
            if (!p.cards.TryGetValue(id, out var c)) p.cards[id] = new Card();
            else if (c.limit_break < 4) c.limit_break++;
            else return 3;
            return c == null ? 1 : 2;
        }

        /// <summary>Adds experience, levelling up to the maximum (experience 0 there); gives the levels reached.</summary>
        private List<int> AddCardExp(JsonObject m, Card c, int exp)
        {
            var passed = new List<int>();
            for (c.exp += exp; c.level < MaxLevel(m, c) && c.exp >= c.level * Rule("card_exp"); passed.Add(++c.level)) c.exp -= c.level * Rule("card_exp");
            if (c.level >= MaxLevel(m, c)) c.exp = 0;
            return passed;
        }

        /// <summary>The CardData of a card as the user holds it (a card not held: at level 1).</summary>
        private JsonObject CardData(Player p, int id)
        {
            var m = Find("cards", "card_id", id) ?? throw Fail(3, 1301, "No such card: " + id);
            var c = p.cards.GetValueOrDefault(id) ?? new Card();
            return Pick(m, "card_id", "card_name", "character_id", "rarity", "card_attribute").With(new
            {
                card_level = c.level, max_level = MaxLevel(m, c), card_exp = c.exp, need_exp = c.level * Rule("card_exp"),
                active = Stat(m, "active", c.level) + c.active, stylish = Stat(m, "stylish", c.level) + c.stylish, elegant = Stat(m, "elegant", c.level) + c.elegant,
                limit_break_count = c.limit_break, skill_tree_open_rate = OpenRate(c, m), is_illust_changed = c.illust, center_skill = Skill(m),
            });
        }

        private object CharacterData(Player p, JsonNode c)
        {
            var id = (int)c["character_id"];
            return new
            {
                character_id = id,
                killer_trick_list = c["killer_trick_list"].AsArray().Where(k => p.killer_tricks.Contains((int)k["killer_trick_id"])),
                soul_link_list = Table("characters").Select(o => (int)o["character_id"]).Where(o => o != id)
                    .Select(o => new { character_id = o, soul_link = SoulLevel(p, id, o), current_exp = SoulExp(p, id, o), next_max_exp = Ints(data["soul_link_table"]).ElementAtOrDefault(SoulLevel(p, id, o) - 1) }),
                costume_list = c["costume_list"].AsArray().Where(k => p.costumes.Contains((int)k["costume_id"])),
            };
        }

        /// <summary>A killer trick or costume of the characters, by its id.</summary>
        private JsonNode Named(string list, string key, int id) => Table("characters").SelectMany(c => c[list].AsArray()).First(x => (int)x[key] == id);

        private bool Owned(string list, string key, int id, int chara) => Find("characters", "character_id", chara)[list].AsArray().Any(x => (int)x[key] == id);

        private static JsonObject Team(Player p, int id) => p.teams.FirstOrDefault(t => (int)t["team_id"] == id) ?? throw Fail(3, 4, "No such team.");

        private static JsonObject Slot(Player p, JsonObject r)
        {
            var list = Team(p, Int(r, "team_id"))["dancer_list"].AsArray();
            var i = Int(r, "position") - 1;
            return i >= 0 && i < list.Count ? list[i].AsObject() : throw Fail(3, 4, "No such position.");
        }

        /// <summary>Puts a card into a team's slot; a dancer new to the slot wears their first costume and killer trick held.</summary>
        private void SetCard(Player p, JsonObject slot, int id)
        {
            var chara = Find("characters", "character_id", Chara(id));
            if (Chara((int)slot["card_id"]) != Chara(id))
            {
                slot["costume_id"] = chara["costume_list"].AsArray().Select(x => (int)x["costume_id"]).FirstOrDefault(p.costumes.Contains);
                slot["killer_trick_id"] = chara["killer_trick_list"].AsArray().Select(x => (int)x["killer_trick_id"]).FirstOrDefault(p.killer_tricks.Contains);
            }
            slot["card_id"] = id;
            slot["is_illust_changed"] = p.cards[id].illust;
        }

        private (JsonNode, JsonNode) Level(int masterId) => Table("musics").SelectMany(m => m["music_level_list"].AsArray().Select(l => (m, l))).FirstOrDefault(x => (int)x.l["master_id"] == masterId) is var (m, l) && l != null
            ? (m, l) : throw Fail(3, 4, "No such music.");

        // ---- soul link

        private static string SoulKey(int a, int b) => Math.Min(a, b) + "-" + Math.Max(a, b);

        private static int SoulExp(Player p, int a, int b) => p.soul_links.GetValueOrDefault(SoulKey(a, b));

        /// <summary>1, plus one for each total of soul_link_table reached (before a gain of <paramref name="gain"/>).</summary>
        private int SoulLevel(Player p, int a, int b, int gain = 0) => 1 + Ints(data["soul_link_table"]).Count(t => SoulExp(p, a, b) - gain >= t);

        /// <summary>Adds a pair's experience; gives the rewards of the levels it reached.</summary>
        private List<JsonObject> AddSoulLink(Player p, int a, int b, int exp)
        {
            var before = SoulLevel(p, a, b);
            p.soul_links[SoulKey(a, b)] = SoulExp(p, a, b) + exp;
            return Table("soul_link_rewards").Where(x => before < (int)x["level"] && (int)x["level"] <= SoulLevel(p, a, b)).Select(x => Grant(p, x)).ToList();
        }

        /// <summary>A pair's link after a gain, with the need of each level from the one before the gain to the one after (0 past the last).</summary>
        private object TargetSoulLink(Player p, int a, int b, int gain) => new
        {
            target_id = b, after_soul_link_level = SoulLevel(p, a, b), after_soul_link_exp = SoulExp(p, a, b),
            soul_link_table_list = Enumerable.Range(SoulLevel(p, a, b, gain), SoulLevel(p, a, b) - SoulLevel(p, a, b, gain) + 1).Select(l => new { soul_link_level = l, need_exp = Ints(data["soul_link_table"]).ElementAtOrDefault(l - 1) }),
        };

        // ---- missions

        /// <summary>1 to receive, 2 not achieved, 3 received.</summary>
        private static int MissionState(Player p, JsonNode m) => p.received.Contains((int)m["mission_id"]) ? 3 : Progress(p, m) >= (int)m["max_achievement_num"] ? 1 : 2;

        private static int Progress(Player p, JsonNode m) => ((int?)m["achievement_num"] ?? 0) + p.missions.GetValueOrDefault((int)m["mission_id"]);

        private object MissionData(Player p, JsonNode m) => new
        {
            mission_id = (int)m["mission_id"], mission_description = (string)m["mission_description"], state = MissionState(p, m),
            achievement_num = Math.Min(Progress(p, m), (int)m["max_achievement_num"]), max_achievement_num = (int)m["max_achievement_num"], achievement_date = "",
            mission_reward = ItemData((int)m["mission_reward"]["item_id"], (int)m["mission_reward"]["count"]),
        };

        private IEnumerable<JsonNode> MissionsOf(int type, int eventId) => Table("missions").Where(m => (int)m["mission_type"] == type && ((int?)m["event_id"] ?? 0) == eventId);

        private object Missions(Player p, int type, int eventId) => MissionsOf(type, eventId).Select(m => MissionData(p, m)).ToList();

        private object ByCharacter(Player p, int type) => MissionsOf(type, 0).GroupBy(m => (int)m["character_id"]).Select(g => new { character_id = g.Key, mission_list = g.Select(m => MissionData(p, m)) });

        private object ReceiveByCharacter(Player p, int type) => MissionsOf(type, 0).GroupBy(m => (int)m["character_id"]).Select(g => new { character_id = g.Key, is_receive = g.Any(m => MissionState(p, m) == 1) });

        private object ReceiveFlags(Player p)
        {
            bool Any(int type) => MissionsOf(type, 0).Any(m => MissionState(p, m) == 1);
            return new { is_daily = Any(1), is_weekly = Any(2), is_dancer = Any(3), is_coach = Any(4) };
        }

        /// <summary>Grants an achieved mission's reward and marks it received (1803 otherwise).</summary>
        private JsonObject ReceiveMission(Player p, int id)
        {
            var m = Find("missions", "mission_id", id) ?? throw Fail(3, 1801, "No such mission.");
            if (MissionState(p, m) != 1) throw Fail(3, 1803, "The mission's reward cannot be received.");
            p.received.Add(id);
            return Grant(p, m["mission_reward"]);
        }
    }

    internal static class JsonObjectExtensions
    {
        private static readonly JsonSerializerOptions Options = new() { IncludeFields = true };

        /// <summary>Sets one key to a value (serialized).</summary>
        public static JsonObject With(this JsonObject o, string key, object value)
        {
            o[key] = JsonSerializer.SerializeToNode(value, Options);
            return o;
        }

        /// <summary>Sets the keys of an object (serialized).</summary>
        public static JsonObject With(this JsonObject o, object values)
        {
            foreach (var kv in JsonSerializer.SerializeToNode(values, Options).AsObject().ToList()) o[kv.Key] = kv.Value?.DeepClone();
            return o;
        }
    }
}
