// A plain stand-in of the game's server: one handler an API, named as the client's command class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Each method (JsonObject request, Player user) answers the API of its name (UserEntry answers
    /// "user/entry") with the command's data, keyed as the client's response classes read it. The
    /// request's keys are the client's field names. Refusals are Others (3xxxxx) with the client's
    /// ErrorCode, so that the caller's error handler gets them.
    /// </summary>
    public partial class Server
    {
        // ---- user, tutorial, transfer

        private object GateOpen(JsonObject r, Player p)
        {
            var need = (string)ServerSettings["min_client_version"];
            if (Version.TryParse(need, out var v) && !(Version.TryParse((string)r["api"]?["cver"], out var c) && c >= v))
            {
                throw new Refusal(400000, "A new version is out.", new JsonObject { ["url_update"] = (string)ServerSettings["update_url"] });
            }
            return null;
        }

        private object UserEntry(JsonObject r, Player p)
        {
            p = data["player"].Deserialize<Player>(Json);
            p.uid = Guid.NewGuid().ToString("N");
            p.pwd = Guid.NewGuid().ToString("N");
            p.player_id = rng.Next(100000000, 999999999).ToString();
            p.action_time = Now;
            Users[p.uid] = Player = p;
            return new { p.uid, p.pwd, p.player_id };
        }

        private object UserLogin(JsonObject r, Player p)
        {
            if (p == null || p.pwd != (string)r["pwd"]) throw Fail(9, 2, "The account was not found.");
            p.sessionid = Guid.NewGuid().ToString("N");
            return new { p.sessionid, shared_key = Guid.NewGuid().ToString("N"), p.player_id, p.tutorial_progress, policy_information = new { policy_revision = data["policy_revision"] } };
        }

        private object UserInfo(JsonObject r, Player p) => new
        {
            p.user_name, p.rank, next_exp = p.exp, next_max_exp = p.rank * Rule("rank_exp"), p.title_id, p.free_star_value, p.paid_star_value,
            action_value = Stamina(p),
            card_list = p.cards.Keys.Select(id => CardData(p, id)),
            character_list = Table("characters").Select(c => CharacterData(p, c)),
            team_list = p.teams, p.favorite_team_id,
            item_list = p.items.Where(x => x.Value > 0).Select(x => ItemData(x.Key, x.Value)),
        };

        private object TutorialUpdateProgress(JsonObject r, Player p) => p.tutorial_progress = Int(r, "progress");

        private object TutorialNameEntry(JsonObject r, Player p)
        {
            p.user_name = Name(r, "user_name", 1101);
            return p.tutorial_progress = 3;
        }

        private object TutorialEnd(JsonObject r, Player p)
        {
            // The client sends a placeholder name here; the name given at the name entry stays.
            if (string.IsNullOrEmpty(p.user_name) && !string.IsNullOrEmpty((string)r["user_name"])) p.user_name = Name(r, "user_name", 1101);
            return p.tutorial_progress = 0;
        }

        private object TutorialGacha(JsonObject r, Player p)
        {
            var pool = Ints(data["tutorial"]["gacha_pool"]);
            var id = pool[rng.Next(pool.Length)];
            AddCard(p, id);
            p.tutorial_progress = 10;
            return new { card_info_list = new { card_info = CardData(p, id) } };
        }

        private object TutorialCompRewardList(JsonObject r, Player p) => new { reward_list = Ints(data["tutorial"]["reward_cards"]).Select(id => Pick(Find("cards", "card_id", id), "card_id", "card_name", "character_id")) };

        private object TutorialGetReward(JsonObject r, Player p)
        {
            // The client sends the chosen dancer's character id (TutorialRewardItem): the reward card of that dancer.
            var id = Ints(data["tutorial"]["reward_cards"]).FirstOrDefault(c => (int)Find("cards", "card_id", c)["character_id"] == Int(r, "card_id"));
            if (id == 0) throw Fail(3, 4, "Not a reward card.");
            var reward = Grant(p, id, 1);
            p.tutorial_progress = 11;
            return new { card_info = CardData(p, id), reward };
        }

        private object UserTransferGetUrl(JsonObject r, Player p) => new { garvetra_id_url = data["transfer_url"] };

        private object UserTransferInfo(JsonObject r, Player p) => new { garvetra_id_url = data["transfer_url"], registered_company = p.transfer_code != null, registered_platform = p.platform_code != null };

        /// <summary>Links the code to the user; another user that had it loses it (the overwrite the client confirmed).</summary>
        private object UserTransferRegister(JsonObject r, Player p)
        {
            var (type, code) = (Int(r, "transfer_type"), (string)r["transfer_code"]);
            if (string.IsNullOrEmpty(code)) throw Fail(3, 204, "No transfer code.");
            foreach (var u in Users.Values.Where(u => Code(u, type) == code)) Code(u, type) = null;
            return Code(p, type) = code;
        }

        /// <summary>
        /// Whether the code is registered to a user. A device whose user is unknown or still in the
        /// tutorial becomes that user (a restore: the answer carries its uid and pwd); a user past the
        /// tutorial only learns that it is registered (the overwrite confirmation).
        /// </summary>
        private object UserTransferConfirm(JsonObject r, Player p)
        {
            var (type, code) = (Int(r, "transfer_type"), (string)r["transfer_code"]);
            var owner = Users.Values.FirstOrDefault(u => !string.IsNullOrEmpty(code) && Code(u, type) == code);
            if (owner == null || owner == p || (p != null && p.tutorial_progress == 0)) return new { registered = owner != null };
            Player = owner;
            return new { registered = true, owner.uid, owner.pwd };
        }

        /// <summary>The user's transfer code of a type: 1 the company id, else the platform's.</summary>
        private static ref string Code(Player u, int type) => ref type == 1 ? ref u.transfer_code : ref u.platform_code;

        // ---- player, home, presents

        private object PlayerRename(JsonObject r, Player p) => p.user_name = Name(r, "user_name", 1101);

        private object PlayerTitleList(JsonObject r, Player p) => new { title_list = p.titles.Select(t => new { title_id = t }) };

        private object PlayerTitleChange(JsonObject r, Player p) => p.title_id = p.titles.Contains(Int(r, "title_id")) ? Int(r, "title_id") : throw Fail(3, 4, "The title is not held.");

        private object PlayerActionValueInfo(JsonObject r, Player p) => new { action_value = Stamina(p), recovery_item = ItemData(RecoveryItem, Count(p, RecoveryItem)) };

        private object PlayerRecoveryActionValue(JsonObject r, Player p)
        {
            // item_count is the count the client holds; a request uses one item.
            Take(p, RecoveryItem, 1);
            Stamina(p);
            p.action_value += (int)Item(RecoveryItem)["item_effect_value"];
            return PlayerActionValueInfo(r, p);
        }

        private object HomeIndex(JsonObject r, Player p)
        {
            var today = Now / 86400;
            var first = p.last_login_day != today;
            if (first)
            {
                p.last_login_day = today;
                p.login_days++;
            }
            var day = DateTimeOffset.FromUnixTimeSeconds(Now);
            var bonus = data["login_bonus"];
            var favorite = Team(p, p.favorite_team_id);
            return new
            {
                background_image_name = data["home"]?["background_image_name"],
                event_id = EventOn ? (int)data["event"]["event_id"] : 0,
                story_unread_count = Unread(p).Values.Sum(),
                is_news_added = first,
                present_count = p.presents.Count,
                is_mission_flag = Table("missions").Any(m => MissionState(p, m) == 1),
                gacha_notice_text = data["home"]?["gacha_notice_text"],
                has_normal_login_bonus = first && bonus != null,
                normal_login_bonus = first && bonus != null ? Bonus(p, bonus.DeepClone().AsObject(), new[] { day.Year, day.Month }) : null,
                special_login_bonus_list = first ? Table("special_login_bonus").Select(b => Bonus(p, b.DeepClone().AsObject(), null)).ToList() : new(),
                total_bonus_list = first ? Table("total_bonus").Where(b => (int)b["total_day"] == p.login_days).Select(b => new { total_day = p.login_days, reward = Present(p, b["reward"]) }).ToList() : new(),
                news_list = data["news"],
                user_data = Stamina(p),
                banner_list = data["banners"],
                errand_status = new { status_type = p.errand_id == 0 ? 1 : Now < p.errand_end ? 2 : 3, remaining_time = Math.Max(0, p.errand_end - Now) },
                is_adrenaline_burst = false,
                voice_message_list = favorite["dancer_list"].AsArray().Select(d => (int)Find("cards", "card_id", (int)d["card_id"])["character_id"])
                    .Select(c => new { character_id = c, voice_id = (int?)Find("characters", "character_id", c)["voices"]?[0]?["voice_id"] ?? 0 }),
                p.favorite_team_id,
            };
        }

        /// <summary>A login bonus of "days" for today's login: today's reward goes to the presents. The monthly
        /// (normal) one repeats its days over every day of the month, as its calendar reads them.</summary>
        private JsonObject Bonus(Player p, JsonObject b, int[] yearMonth)
        {
            var days = b["days"].AsArray();
            if (yearMonth != null) days = new JsonArray(Enumerable.Range(0, DateTime.DaysInMonth(yearMonth[0], yearMonth[1])).Select(i => days[i % days.Count].DeepClone()).ToArray());
            var today = (p.login_days - 1) % days.Count;
            b.Remove("days");
            if (yearMonth != null) b["year_month"] = new JsonArray(yearMonth[0], yearMonth[1]);
            b["bonus_list"] = new JsonArray(days.Select((d, i) => (JsonNode)new JsonObject { ["get_status"] = i < today ? 1 : i == today ? 2 : 0, ["reward"] = Reward(d) }).ToArray());
            b["received_reward"] = Present(p, days[today]);
            b["tomorrow_reward"] = Reward(days[(today + 1) % days.Count]);
            return b;
        }

        private object HomeNewsList(JsonObject r, Player p) => new { news_list = data["news"] };

        private object HomePresentList(JsonObject r, Player p) => new { present_list = p.presents.Select(x => Merge(Item((int)x["item_id"]), x)) };

        private object HomeHistoryList(JsonObject r, Player p) => new { history_list = p.present_history };

        private object HomePresentGet(JsonObject r, Player p)
        {
            var got = Receive(p, Int(r, "present_id"));
            var card = (int?)got["card_type"] ?? 0;
            return new { card_type = card, receive_message_type = 0, present_info = got, card_info = card > 0 ? CardData(p, (int)got["item_id"]) : null, limit_boost_info = (object)null };
        }

        private object HomePresentGetAll(JsonObject r, Player p) => new
        {
            present_list = Ints(r["present_ids"]).Where(id => p.presents.Any(x => (int)x["present_id"] == id)).Select(id => new { present_id = id, receive_message_type = 0, present_info = Receive(p, id) }).ToList(),
        };

        /// <summary>Moves a present into what the user holds and into the history.</summary>
        private JsonObject Receive(Player p, int presentId)
        {
            var x = p.presents.FirstOrDefault(e => (int)e["present_id"] == presentId) ?? throw Fail(3, 1601, "The present is gone.");
            p.presents.Remove(x);
            var got = Grant(p, (int)x["item_id"], (int)x["item_count"]);
            var h = Merge(Item((int)x["item_id"]), x);
            h["receipt_date"] = Date();
            p.present_history.Insert(0, h);
            return got;
        }

        // ---- team, cards, skill tree

        private object TeamMember(JsonObject r, Player p)
        {
            var list = Team(p, Int(r, "team_id"))["dancer_list"].AsArray();
            int slot = Int(r, "position") - 1, id = Int(r, "card_id");
            if (!p.cards.ContainsKey(id)) throw Fail(3, 1301, "The card is not held.");
            var other = list.Select(d => Chara((int)d["card_id"])).ToList().IndexOf(Chara(id));
            if (other >= 0 && other != slot)
            {
                var a = list[slot].DeepClone();
                list[slot] = list[other].DeepClone();
                list[other] = a;
            }
            SetCard(p, list[slot].AsObject(), id);
            return new { team_dancer_list = list };
        }

        private object TeamRecommend(JsonObject r, Player p)
        {
            var list = Team(p, Int(r, "team_id"))["dancer_list"].AsArray();
            var stat = Int(r, "recommend_type") switch { 1 => "active", 2 => "stylish", 3 => "elegant", _ => null };
            var best = p.cards.Keys.OrderByDescending(id => { var c = CardData(p, id); return stat == null ? (int)c["active"] + (int)c["stylish"] + (int)c["elegant"] : (int)c[stat]; }).ToList();
            var charas = Int(r, "dancer_change_type") == 1 ? list.Select(d => Chara((int)d["card_id"])).ToList() : best.Select(Chara).Distinct().Take(list.Count).ToList();
            for (var i = 0; i < list.Count && i < charas.Count; i++) SetCard(p, list[i].AsObject(), best.First(id => Chara(id) == charas[i]));
            return new { dancer_list = list };
        }

        private object TeamFavorite(JsonObject r, Player p) => new { team_id = p.favorite_team_id = (int)Team(p, Int(r, "team_id"))["team_id"] };

        private object TeamName(JsonObject r, Player p) => new { team_name = (string)(Team(p, Int(r, "team_id"))["team_name"] = Name(r, "team_name", 1102)) };

        private object TeamKillerTrick(JsonObject r, Player p)
        {
            var slot = Slot(p, r);
            var id = Int(r, "killer_trick_id");
            if (id != 0 && !(p.killer_tricks.Contains(id) && Owned("killer_trick_list", "killer_trick_id", id, Chara((int)slot["card_id"])))) throw Fail(3, 1302, "The killer trick is not held.");
            return new { killer_trick_id = (int)(slot["killer_trick_id"] = id) };
        }

        private object TeamCostume(JsonObject r, Player p)
        {
            var slot = Slot(p, r);
            var id = Int(r, "costume_id");
            if (!(p.costumes.Contains(id) && Owned("costume_list", "costume_id", id, Chara((int)slot["card_id"])))) throw Fail(3, 1303, "The costume is not held.");
            slot["costume_id"] = id;
            return new { team_id = Int(r, "team_id"), position = Int(r, "position"), costume_id = id };
        }

        private object TeamIllustChange(JsonObject r, Player p)
        {
            var slot = Slot(p, r);
            var on = !(bool)slot["is_illust_changed"];
            slot["is_illust_changed"] = on;
            return new { is_illust_changed = on };
        }

        private object CardTrainingInfo(JsonObject r, Player p)
        {
            var (m, c) = HeldCard(p, Int(r, "card_id"));
            return new
            {
                training_item_list = TrainingItems(p),
                skill_tree_params = new { c.active, c.stylish, c.elegant },
                card_params_list = Enumerable.Range(1, MaxLevel(m, c)).Select(l => new { level = l, next_exp = l * Rule("card_exp"), active = Stat(m, "active", l), stylish = Stat(m, "stylish", l), elegant = Stat(m, "elegant", l) }),
            };
        }

        private object CardTraining(JsonObject r, Player p)
        {
            var id = Int(r, "card_id");
            var (m, c) = HeldCard(p, id);
            if (c.level >= MaxLevel(m, c)) throw Fail(3, 1304, "The card is at its highest level.");
            var use = JsonNode.Parse((string)r["use_item_list"] ?? "{}")["useItem"]?.AsArray() ?? new JsonArray();
            foreach (var u in use) if ((int?)Item((int)u["item_id"])["item_effect_type"] != 10) throw Fail(3, 4, "Not a training item.");
            foreach (var u in use) Take(p, (int)u["item_id"], (int)u["use_num"]);
            AddCardExp(m, c, use.Sum(u => (int)u["use_num"] * (int)Item((int)u["item_id"])["item_effect_value"]));
            return new { card_after_training = CardData(p, id), training_item_list = TrainingItems(p) };
        }

        private object CardSkillTreeInfo(JsonObject r, Player p)
        {
            var (m, c) = HeldCard(p, Int(r, "card_id"));
            return new { is_event_card = false, skill_tree_list = Tree(m).Select(o => { o["open_type"] = OpenType(c, o, c.panels); return o; }), stardust_list = Stardust(p) };
        }

        private object CardSkillTreeOpen(JsonObject r, Player p)
        {
            var (opened, rewards, kt, costume, c, m) = OpenPanels(p, r, new List<int> { Int(r, "panel_id") });
            return new
            {
                panel_id = opened[0], open_type = 2, next_panel_list = NextPanels(c, m, opened), panel_open_reward = rewards[0], card_result = CardResult(p, m),
                killer_trick_result = kt, costume_result = costume, skill_tree_open_rate = OpenRate(c, m), stardust_list = Stardust(p), user_data = Stars(p),
            };
        }

        /// <summary>Opens the chosen panel and the unopened panels on the path before it.</summary>
        private object CardSkillTreeBulkOpen(JsonObject r, Player p)
        {
            var (m, c) = HeldCard(p, Int(r, "card_id"));
            var path = new List<int>();
            for (var id = Int(r, "panel_id"); id != 0 && !c.panels.Contains(id); id = (int)Tree(m).Find(t => (int)t["panel_id"] == id)["skill_tree_panel"]["prev_panel_id"]) path.Insert(0, id);
            var (opened, rewards, kt, costume, _, _) = OpenPanels(p, r, path);
            return new
            {
                open_panel_list = opened.Select(id => new { panel_id = id, open_type = 2 }), next_panel_list = NextPanels(c, m, opened), panel_open_reward_list = rewards, card_result = CardResult(p, m),
                killer_trick_result = kt, costume_result = costume, skill_tree_open_rate = OpenRate(c, m), stardust_list = Stardust(p), user_data = Stars(p),
            };
        }

        /// <summary>
        /// Opens panels in order, each after its previous one, at its level: the cost (the panels'
        /// items with is_stardust, else their stars) is checked and taken first; the rewards raise the
        /// card's values or give the card's killer trick or costume.
        /// </summary>
        private (List<int>, List<JsonObject>, object, object, Card, JsonObject) OpenPanels(Player p, JsonObject r, List<int> path)
        {
            var (m, c) = HeldCard(p, Int(r, "card_id"));
            var done = new List<int>(c.panels);
            var panels = path.Select(id => Tree(m).Find(t => (int)t["panel_id"] == id) ?? throw Fail(3, 1305, "No such panel.")).ToList();
            foreach (var t in panels)
            {
                var state = OpenType(c, t, done);
                if (state != 1) throw Fail(3, state == 2 ? 1306 : 1305, state == 4 ? "The card's level is too low." : "The panel cannot be opened yet.");
                done.Add((int)t["panel_id"]);
            }
            if ((bool?)r["is_stardust"] == true)
            {
                var need = panels.SelectMany(t => t["skill_tree_need_open_list"].AsArray()).GroupBy(n => (int)n["item_id"], n => (int)n["need_value"]);
                if (need.Any(g => Count(p, g.Key) < g.Sum())) throw Fail(3, 1401, "Not enough items.");
                foreach (var g in need) Take(p, g.Key, g.Sum());
            }
            else
            {
                SpendStars(p, panels.Sum(t => (int)t["need_star_value"]), false);
            }
            object kt = null, costume = null;
            var rewards = new List<JsonObject>();
            foreach (var t in panels)
            {
                var panel = Panel(m, t)["skill_tree_panel"];
                int type = (int)panel["reward_type"], value = (int)panel["reward_value"];
                c.panels.Add((int)t["panel_id"]);
                if (type == 1) c.active += value;
                if (type == 2) c.stylish += value;
                if (type == 3) c.elegant += value;
                if (type == 6 && value > 0 && AddOnce(p.killer_tricks, value)) kt = new { character_id = (int)m["character_id"], get_killer_trick = Named("killer_trick_list", "killer_trick_id", value) };
                if (type == 8 && value > 0 && AddOnce(p.costumes, value)) costume = new { character_id = (int)m["character_id"], get_costume = Named("costume_list", "costume_id", value) };
                rewards.Add(Pick(panel, "reward_type", "reward_name", "reward_value"));
            }
            return (path, rewards, kt, costume, c, m);
        }

        private object NextPanels(Card c, JsonObject m, List<int> opened) => Tree(m).Where(t => opened.Contains((int)t["skill_tree_panel"]["prev_panel_id"]) && !c.panels.Contains((int)t["panel_id"]))
            .Select(t => new { next_panel_id = (int)t["panel_id"], next_open_type = OpenType(c, t, c.panels) });

        private object CardResult(Player p, JsonObject m) => Pick(CardData(p, (int)m["card_id"]), "active", "stylish", "elegant");

        /// <summary>1 openable, 2 open, 3 its previous panel not open, 4 the card's level too low.</summary>
        private static int OpenType(Card c, JsonNode t, List<int> opened)
        {
            var prev = (int)t["skill_tree_panel"]["prev_panel_id"];
            return opened.Contains((int)t["panel_id"]) ? 2 : prev != 0 && !opened.Contains(prev) ? 3 : c.level < (int)t["open_level"] ? 4 : 1;
        }

        /// <summary>A panel of the tree for a card: a killer-trick or costume panel (value 0 in the data) gives the card's own.</summary>
        private JsonObject Panel(JsonObject m, JsonNode t)
        {
            var o = t.DeepClone().AsObject();
            var panel = o["skill_tree_panel"];
            var (list, key) = (int)panel["reward_type"] == 6 ? ("killer_trick_list", "killer_trick_id") : (int)panel["reward_type"] == 8 ? ("costume_list", "costume_id") : (null, null);
            if (list != null && (int)panel["reward_value"] == 0 && (int)m[key] > 0)
            {
                panel["reward_value"] = (int)m[key];
                panel["reward_name"] = (string)Named(list, key, (int)m[key])[key.Replace("_id", "_name")];
            }
            return o;
        }

        private int OpenRate(Card c, JsonObject m) => c.panels.Count * 100 / Math.Max(1, Tree(m).Count);

        /// <summary>
        /// The card's tree: a card with no killer trick of its own has no killer-trick panel; the panel after it
        /// follows the one before it, and the panels after it move up one id (the client finds a panel at id - 1).
        /// </summary>
        private List<JsonObject> Tree(JsonObject m)
        {
            var tree = Table("skill_tree").Select(t => Panel(m, t)).ToList();
            foreach (var gone in tree.Where(t => (int)t["skill_tree_panel"]["reward_type"] == 6 && (int)t["skill_tree_panel"]["reward_value"] == 0).OrderByDescending(t => (int)t["panel_id"]).ToList())
            {
                tree.Remove(gone);
                int id = (int)gone["panel_id"], prev = (int)gone["skill_tree_panel"]["prev_panel_id"];
                foreach (var t in tree)
                {
                    var link = (int)t["skill_tree_panel"]["prev_panel_id"];
                    t["skill_tree_panel"]["prev_panel_id"] = link == id ? prev : link > id ? link - 1 : link;
                    if ((int)t["panel_id"] > id) t["panel_id"] = (int)t["panel_id"] - 1;
                }
            }
            return tree;
        }

        private object TrainingItems(Player p) => Table("items").Where(i => (int)i["item_effect_type"] == 10).Select(i => ItemData((int)i["item_id"], Count(p, (int)i["item_id"])));

        private object Stardust(Player p) => Table("items").Where(i => (int)i["item_type"] == 6).Select(i => ItemData((int)i["item_id"], Count(p, (int)i["item_id"])));

        // ---- dancers, soul link

        private object DancerVoiceList(JsonObject r, Player p) => new { dancer_voice_list = Find("characters", "character_id", Int(r, "character_id"))?["voices"] };

        private object DancerCostume(JsonObject r, Player p)
        {
            var id = Int(r, "character_id");
            return new
            {
                character_id = id,
                dancer_costume_list = Find("characters", "character_id", id)["costume_list"].AsArray().Select(x => new
                {
                    card_id = (int?)Table("cards").FirstOrDefault(c => (int)c["costume_id"] == (int)x["costume_id"])?["card_id"] ?? 0,
                    dancer_costume = x,
                    is_open_costume = p.costumes.Contains((int)x["costume_id"]),
                }),
            };
        }

        private object DancerUseSoulLinkItem(JsonObject r, Player p)
        {
            int a = Int(r, "character_id"), b = Int(r, "target_id"), id = Int(r, "item_id");
            var item = Item(id);
            if ((int)item["item_type"] != 7) throw Fail(3, 4, "Not a present.");
            Take(p, id, 1);
            var value = (int)item["item_effect_value"];
            return new
            {
                soul_link_reward_list = AddSoulLink(p, a, b, value),
                pleasure_rating = value >= 100 ? 3 : value >= 50 ? 2 : 1,
                soul_link_item_list = Table("items").Where(i => (int)i["item_type"] == 7).Select(i => ItemData((int)i["item_id"], Count(p, (int)i["item_id"]))),
                character_soul_link = TargetSoulLink(p, a, b, value),
                killer_trick_result_list = new object[0],
            };
        }

        private object DancerSoulLinkRewardList(JsonObject r, Player p)
        {
            var ids = Ints(r["character_ids"]);
            var level = ids.Length < 2 ? 0 : SoulLevel(p, ids[0], ids[1]);
            return new { reward_list = Table("soul_link_rewards").Select(x => new { level = (int)x["level"], is_received_reward = (int)x["level"] <= level, reward = Reward(x) }) };
        }

        // ---- dance

        private object MusicList(JsonObject r, Player p)
        {
            var list = data["musics"].DeepClone().AsArray();
            foreach (var l in list.SelectMany(m => m["music_level_list"].AsArray())) l["high_score"] = p.high_scores.GetValueOrDefault((int)l["master_id"]);
            var boost = data["boost_info"].DeepClone();
            boost["remaining_count"] = Math.Max(0, (int)boost["remaining_count"] - p.boosts);
            return new { dance_music_list = list, boost_info = boost };
        }

        private object DanceItemInfo(JsonObject r, Player p) => new { dance_item_list = Table("items").Where(i => (int)i["item_type"] == 4).Select(i => ItemData((int)i["item_id"], Count(p, (int)i["item_id"]))) };

        private object DancePlay(JsonObject r, Player p)
        {
            var (music, level) = Level(Int(r, "music_master_id"));
            var team = Team(p, Int(r, "team_id"));
            var characters = team["dancer_list"].AsArray().Select(d => (int)Find("cards", "card_id", (int)d["card_id"])["character_id"]).ToList();
            foreach (var id in Ints(r["use_item_ids"])) if (Count(p, id) < 1) throw Fail(3, 1401, "The item is not held.");
            SpendStamina(p, (int)level["behavior_cost"]);
            foreach (var id in Ints(r["use_item_ids"])) Take(p, id, 1);
            p.playing = Int(r, "music_master_id");
            if ((bool?)r["is_boost"] == true) p.boosts++;
            return new
            {
                music_id = music["music_info"]["music_id"], field_name = music["field_name"], music_attribute_list = music["music_attribute_list"],
                // The opening and ending show the team's own dancers, in the team's order.
                demo_level = music["demo_level"].DeepClone().AsObject().With("demo_character_list", string.Join(",", characters)),
                select_dancer_list = team["dancer_list"].AsArray().Select(d => CardData(p, (int)d["card_id"]).With("skill_info", Skill(Find("cards", "card_id", (int)d["card_id"])))),
                // A rival never shares a character with the team (the result keys costumes by character).
                rival_team_info = data["rival"]["dancer_list"].AsArray().Any(x => characters.Contains((int)x["character_id"])) ? data["alternate_rival"] : data["rival"], auto_play_info = data["auto_play"],
            };
        }

        /// <summary>
        /// Records the battle that dance/play started (else 1505): the high score, rank and card
        /// experience, the team's soul links, the rewards of a win, the event points and their rewards,
        /// the progress of the "dance" missions, and the short story a level's first win opens.
        /// </summary>
        private object DanceResult(JsonObject r, Player p)
        {
            var master = Int(r, "music_master_id");
            if (p.playing != master) throw Fail(3, 1505, "No dance to record.");
            p.playing = 0;
            var (music, level) = Level(master);
            int score = Int(r, "score"), rankExp = (int)level["rank_exp"];
            var win = score >= Int(r, "rival_score");
            var first = !p.high_scores.ContainsKey(master);
            p.high_scores[master] = Math.Max(score, p.high_scores.GetValueOrDefault(master));
            for (p.exp += rankExp; p.exp >= p.rank * Rule("rank_exp"); p.rank++) p.exp -= p.rank * Rule("rank_exp");
            var team = Team(p, Int(r, "team_id"))["dancer_list"].AsArray().Select(d => (int)d["card_id"]).ToList();
            var cards = team.Select(id =>
            {
                var (m, c) = HeldCard(p, id);
                var from = c.level;
                AddCardExp(m, c, (int)level["card_exp"]);
                return new { card_id = id, card_level = c.level, card_exp = c.exp, result_card_params_list = Enumerable.Range(from, c.level - from + 1).Select(l => new { level = l, need_exp = l * Rule("card_exp"), active = Stat(m, "active", l), stylish = Stat(m, "stylish", l), elegant = Stat(m, "elegant", l) }) };
            }).ToList();
            var charas = team.Select(Chara).ToList();
            var soulRewards = charas.SelectMany(a => charas.Where(b => a < b).SelectMany(b => AddSoulLink(p, a, b, Rule("dance_soul_link_exp")))).ToList();
            var links = charas.Select(a => new { character_id = a, target_soul_link_list = charas.Where(b => b != a).Select(b => TargetSoulLink(p, a, b, Rule("dance_soul_link_exp"))).ToList() }).ToList();
            var items = (win ? level["rewards"]?.AsArray().Select(x => Grant(p, x)).ToList() : null) ?? new List<JsonObject>();
            var before = p.event_point;
            if (EventOn) p.event_point += score / Math.Max(1, Rule("event_point_divisor"));
            items.AddRange(Table("event_point_rewards").Where(x => before < (int)x["required_point"] && (int)x["required_point"] <= p.event_point).SelectMany(x => x["reward_list"].AsArray()).Select(x => Grant(p, x)).ToList());
            foreach (var m in Table("missions").Where(m => (string)m["count"] == "dance")) p.missions[(int)m["mission_id"]] = p.missions.GetValueOrDefault((int)m["mission_id"]) + 1;
            var ranks = Ints(level["rank_scores"]);
            return new
            {
                score_rank = ranks.TakeWhile(t => score < t).Count() + 1,
                winning_or_losing = win,
                is_full_combo = Int(r, "miss") == 0 && Int(r, "ok") == 0,
                limit_boost_rate = 0,
                get_rank_exp = rankExp, after_rank = p.rank, after_rank_exp = p.exp,
                rank_exp_list = Enumerable.Range(1, p.rank + 1).Select(n => new { rank = n, need_exp = n * Rule("rank_exp") }),
                after_card_list = cards,
                result_soul_link_list = links,
                killer_trick_result_list = new object[0],
                main_story_reward_list = new object[0],
                result_item_list = items,
                soul_link_reward_list = soulRewards,
                mission_reward_list = new object[0],
                short_story = win && first ? level["short_story"] : null,
                user_action_info = Stamina(p),
            };
        }

        // ---- gacha

        private object GachaList(JsonObject r, Player p) => new
        {
            gacha_list = Table("gachas").Select(g => g.DeepClone().AsObject().With("card_info_list", Ints(g["pool"]).Select(id => new
            {
                card_info = CardData(p, id),
                has_costume = (int?)Find("cards", "card_id", id)["costume_id"] > 0,
                has_killer_trick = (int?)Find("cards", "card_id", id)["killer_trick_id"] > 0,
            }))),
            ticket_list = Tickets(p), user_data = Stars(p), limit_boost_num = 0, limit_boost_gauge_value = 0,
        };

        private object GachaRate(JsonObject r, Player p)
        {
            var g = Gacha(r);
            var rates = Rates(g);
            var sum = rates.Sum(x => x.rate);
            return new
            {
                discharge_conditions_list = new[]
                {
                    new
                    {
                        conditions_type = 1,
                        appearance_probability_list = rates.Select(x => new
                        {
                            x.rarity, rate = (100 * x.rate / sum).ToString("0.000") + "%",
                            card_list = x.cards.Select(id => new { card_id = id, card_name = (string)Find("cards", "card_id", id)["card_name"], rate = (100 * x.rate / sum / x.cards.Count).ToString("0.000") + "%", sort_weighting = 0, pickup_type = 0 }),
                        }),
                    },
                },
            };
        }

        /// <summary>Draws the count's cards (1, or 10 for count type 2) by the rates, taking the cost in stars (paid stars only for a paid-only gacha) or tickets.</summary>
        private object GachaPlay(JsonObject r, Player p)
        {
            var g = Gacha(r);
            var cost = g["cost_list"].AsArray().FirstOrDefault(x => (int)x["gacha_count_type"] == Int(r, "gacha_count_type") && (int)x["cost_type"] == Int(r, "cost_type")) ?? throw Fail(3, 1705, "No such way to draw.");
            if ((int)cost["cost_type"] == 2) Take(p, (int)cost["ticket_id"], (int)cost["cost_value"]);
            else SpendStars(p, (int)cost["cost_value"], (int)g["gacha_type"] == 4);
            var rates = Rates(g);
            var drawn = Enumerable.Range(0, Int(r, "gacha_count_type") == 2 ? 10 : 1).Select(_ =>
            {
                var roll = rng.NextDouble() * rates.Sum(x => x.rate);
                var pick = rates.SkipWhile(x => (roll -= x.rate) >= 0).DefaultIfEmpty(rates.Last()).First();
                var id = pick.cards[rng.Next(pick.cards.Count)];
                return new { card_type = AddCard(p, id), card_info = CardData(p, id), appearance_production_words = "" };
            }).ToList();
            p.gacha_history.Insert(0, new JsonObject
            {
                ["date"] = Date(), ["gacha_title"] = (string)g["gacha_title"],
                ["card_list"] = new JsonArray(drawn.Select(d => (JsonNode)new JsonObject { ["card_name"] = (string)d.card_info["card_name"], ["card_type"] = d.card_type, ["rarity"] = (int)d.card_info["rarity"], ["limit_break_count"] = (int)d.card_info["limit_break_count"] }).ToArray()),
            });
            return new { card_info_list = drawn, ticket_list = Tickets(p), user_data = Stars(p), limit_boost_info = new { before_boost_num = 0, before_boost_gauge_value = 0, after_boost_num = 0, after_boost_gauge_value = 0 }, cost_list = g["cost_list"] };
        }

        private object GachaHistory(JsonObject r, Player p) => new { gacha_history_list = p.gacha_history };

        private JsonNode Gacha(JsonObject r) => Find("gachas", "gacha_id", Int(r, "gacha_id")) ?? throw Fail(3, 1703, "The gacha is closed.");

        /// <summary>The gacha's rarities that its pool holds, each with its weight and cards.</summary>
        private List<(int rarity, double rate, List<int> cards)> Rates(JsonNode g) => g["rates"].AsArray()
            .Select(x => ((int)x["rarity"], (double)x["rate"], Ints(g["pool"]).Where(id => (int)Find("cards", "card_id", id)["rarity"] == (int)x["rarity"]).ToList()))
            .Where(x => x.Item3.Count > 0).ToList();

        // ---- shop

        private object ShopProductList(JsonObject r, Player p) => new { user_data = Stars(p), is_event_active = EventOn, product_shop_list = data["products"] };

        /// <summary>1 go to the store, 2 ask the age first, 3 over the month's limit for the age.</summary>
        private object ShopPurchaseCheck(JsonObject r, Player p)
        {
            if (Int(r, "age_type") > 0) p.age_type = Int(r, "age_type");
            var limit = (int?)data["purchase_limits"]?[p.age_type] ?? 0;
            var check = p.age_type == 0 ? 2 : limit > 0 && p.month_paid + (double?)r["price"] > limit ? 3 : 1;
            return new { check_type = check, nonce = Guid.NewGuid().ToString("N") };
        }

        /// <summary>A receipt is valid when it is the store's record of this product, purchased, and not yet used (102 when used).</summary>
        private object ShopPurchaseBuy(JsonObject r, Player p)
        {
            var product = Find("products", "product_id", (string)r["product_id"] ?? "") ?? throw Fail(3, 103, "No such product.");
            JsonNode receipt;
            try { receipt = JsonNode.Parse((string)r["receipt"] ?? ""); }
            catch (Exception) { throw Fail(3, 101, "The receipt is not valid."); }
            var token = (string)receipt?["purchaseToken"];
            if (p.receipts.Contains(token)) throw Fail(3, 102, "The purchase was already granted.");
            if (string.IsNullOrEmpty(token) || (string)receipt["productId"] != (string)product["product_id"] || (int?)receipt["purchaseState"] != 0) throw Fail(3, 101, "The receipt is not valid.");
            p.receipts.Add(token);
            var previous = p.free_star_value + p.paid_star_value;
            p.paid_star_value += (int)product["product_count"];
            p.month_paid += (int?)product["price"] ?? 0;
            var bonus = product["bonus_info"];
            if ((int?)bonus?["item_id"] > 0) Grant(p, (int)bonus["item_id"], (int)bonus["item_count"]);
            p.shop_history.Insert(0, new JsonObject { ["acquired_date"] = Date(), ["acquired_type"] = 1, ["free_star_count"] = 0, ["paid_star_count"] = (int)product["product_count"] });
            return new { user_data = Stars(p), product_name = product["product_name"], previous_count = previous, bonus_info = bonus };
        }

        private object ShopItemList(JsonObject r, Player p) => new { user_data = Stars(p), is_event_active = EventOn, item_shop_list = data["shop_items"] };

        /// <summary>Takes the price in stars (free ones first) and adds the product (or its pack) within its exchange limit (1902).</summary>
        private object ShopItemExchange(JsonObject r, Player p)
        {
            var id = Int(r, "shop_product_id");
            var x = Find("shop_items", "shop_product_id", id) ?? throw Fail(3, 4, "No such product.");
            var limit = (int?)x["exchange_limit"] ?? 0;
            if (limit > 0 && p.exchanged.GetValueOrDefault(id) >= limit) throw Fail(3, 1902, "The exchange limit is reached.");
            SpendStars(p, (int)(double)x["item_price"], false);
            p.exchanged[id] = p.exchanged.GetValueOrDefault(id) + 1;
            var item = (int)x["item_id"];
            var previous = Count(p, item);
            var pack = x["pack_info_list"]?.AsArray();
            if (pack?.Count > 0) foreach (var e in pack) Grant(p, (int)e["item_id"], (int)e["item_count"]);
            else Grant(p, item, (int)x["product_count"]);
            return new { item_id = item, item_type = x["item_type"], product_name = x["product_name"], item_count = Count(p, item), previous_count = previous, pack_info_list = pack };
        }

        private object ShopHistoryList(JsonObject r, Player p) => new
        {
            year_month_list = p.shop_history.GroupBy(h => ((string)h["acquired_date"]).Substring(0, 7)).Select(g => new { year_month = g.Key, history_list = g }),
        };

        // ---- missions, events, errands

        private object MissionDailyList(JsonObject r, Player p)
        {
            var left = TimeSpan.FromSeconds(86400 - Now % 86400);
            return new { receive_mission = ReceiveFlags(p), daily_mission_list = Missions(p, 1, 0), reset_time = "00:00", remaining_time_hour = (int)left.TotalHours, remaining_time_minute = left.Minutes };
        }

        private object MissionWeeklyList(JsonObject r, Player p)
        {
            var left = TimeSpan.FromSeconds(7 * 86400 - (Now + 3 * 86400) % (7 * 86400));
            return new { receive_mission = ReceiveFlags(p), weekly_mission_list = ByCharacter(p, 2), receive_character_list = ReceiveByCharacter(p, 2), reset_time = "Mon 00:00", remaining_time_day = left.Days, remaining_time_hour = left.Hours, remaining_time_minute = left.Minutes };
        }

        private object MissionDancerList(JsonObject r, Player p) => new { receive_mission = ReceiveFlags(p), dancer_mission_list = ByCharacter(p, 3), receive_character_list = ReceiveByCharacter(p, 3) };

        private object MissionCoachList(JsonObject r, Player p) => new { receive_mission = ReceiveFlags(p), coach_mission_list = Missions(p, 4, 0) };

        private object MissionReceive(JsonObject r, Player p) => new { receive_date = Date(), mission_reward = ReceiveMission(p, Int(r, "mission_id")), receive_mission = ReceiveFlags(p) };

        private object MissionBulkReceive(JsonObject r, Player p)
        {
            int type = Int(r, "mission_type"), chara = Int(r, "character_id");
            var ids = Table("missions").Where(m => (int)m["mission_type"] == type && (chara == 0 || (int?)m["character_id"] == chara) && MissionState(p, m) == 1).Select(m => (int)m["mission_id"]).ToList();
            return new { receive_date = Date(), mission_reward_list = ids.Select(id => ReceiveMission(p, id)).ToList(), receive_mission = ReceiveFlags(p) };
        }

        private object EventMissionList(JsonObject r, Player p) => new { duration = data["event"]["duration"], mission_list = Missions(p, 0, Int(r, "event_id")) };

        private object EventMissionReceive(JsonObject r, Player p)
        {
            var reward = ReceiveMission(p, Int(r, "mission_id"));
            return new { receive_date = Date(), mission_reward = reward };
        }

        private object EventMissionBulkReceive(JsonObject r, Player p)
        {
            var ids = Ints(r["mission_ids"]).Where(id => MissionState(p, Find("missions", "mission_id", id)) == 1).ToList();
            return new { receive_date = Date(), mission_reward_list = ids.Select(id => ReceiveMission(p, id)).ToList() };
        }

        private object EventInfo(JsonObject r, Player p)
        {
            var e = data["event"];
            var next = Table("event_point_rewards").FirstOrDefault(x => (int)x["required_point"] > p.event_point);
            return new
            {
                event_id = e["event_id"], event_type = e["event_type"], event_status = e["event_status"], story_id = p.read.Contains((int)e["story_id"]) ? 0 : (int)e["story_id"], duration = e["duration"],
                is_story_unread = !p.read.Contains((int)e["story_id"]),
                point_event = new { p.event_point, next_reward_point = (int?)next?["required_point"] ?? 0, next_available_reward_list = next?["reward_list"].AsArray().Select(Reward), ranking_event = new { rank_order = RankOrder(p) } },
                exchange_event = new { is_exchange_period = EventOn, necessary_victory = e["necessary_victory"], exchange_item_list = e["exchange_item_list"]?.AsArray().Select(x => ItemData((int)x["item_id"], (int)x["count"])) },
            };
        }

        private object EventPointRewardList(JsonObject r, Player p) => new
        {
            p.event_point,
            point_reward_list = Table("event_point_rewards").Select(x => new { required_point = (int)x["required_point"], is_received_reward = p.event_point >= (int)x["required_point"], reward_list = x["reward_list"].AsArray().Select(Reward) }),
        };

        private object EventRankingRewardList(JsonObject r, Player p) => new
        {
            p.event_point, rank_order = RankOrder(p),
            ranking_reward_list = Table("event_ranking_rewards").Select(x => new { reward_order = (string)x["reward_order"], reward_list = x["reward_list"].AsArray().Select(Reward) }),
        };

        /// <summary>The place among the data's rivals' event points.</summary>
        private int RankOrder(Player p) => 1 + Table("event_rival_points").Count(x => (int)x > p.event_point);

        /// <summary>Sends two characters on an errand: it takes its cost in stamina and ends time_required minutes later on the server's clock.</summary>
        private object ErrandExecution(JsonObject r, Player p)
        {
            if (p.errand_id != 0) throw Fail(3, 2001, "An errand is still out.");
            var e = Find("errands", "errand_id", Int(r, "errand_id")) ?? throw Fail(3, 2004, "No such errand.");
            var charas = Ints(r["character_ids"]);
            if (charas.Length != 2 || charas[0] == charas[1]) throw Fail(3, 4, "Two dancers go on an errand.");
            SpendStamina(p, (int)e["cost"]);
            (p.errand_id, p.errand_characters, p.errand_end) = ((int)e["errand_id"], charas, Now + 60L * (int)e["time_required"]);
            return new { remaining_time = p.errand_end - Now };
        }

        /// <summary>The errands; once the errand out has ended, its result (given here, once): its rewards and the pair's soul-link gain.</summary>
        private object ErrandInfo(JsonObject r, Player p)
        {
            object result = null;
            if (p.errand_id != 0 && Now >= p.errand_end)
            {
                var e = Find("errands", "errand_id", p.errand_id);
                int a = p.errand_characters[0], b = p.errand_characters[1];
                int gain = (int?)e["soul_link_exp"] ?? 0;
                var soul = AddSoulLink(p, a, b, gain);
                result = new
                {
                    success_type = 1,
                    reward_list = e["rewards"]?.AsArray().Select(x => Grant(p, x)).ToList(),
                    soul_link_reward_list = soul,
                    killer_trick_result_list = new object[0],
                    soul_link_result_list = new[] { new { character_id = a, target_soul_link_info = TargetSoulLink(p, a, b, gain) }, new { character_id = b, target_soul_link_info = TargetSoulLink(p, b, a, gain) } },
                };
                p.errand_id = 0;
            }
            return new { character_id = p.errand_characters, errand_list = data["errands"], errand_result = result };
        }

        // ---- stories

        private object StoryMainList(JsonObject r, Player p) => new { chapter_list = Stories(p, "main") };

        private object StoryCardList(JsonObject r, Player p) => new { character_list = Stories(p, "card") };

        private object StoryKillerTrickList(JsonObject r, Player p) => new { character_list = Stories(p, "killer_trick") };

        private object StorySoulLinkList(JsonObject r, Player p) => new { character_list = Stories(p, "soul_link") };

        private object StoryEventList(JsonObject r, Player p) => new { event_list = Stories(p, "event") };

        private object StoryUnreadList(JsonObject r, Player p)
        {
            var u = Unread(p);
            return new { unread_story = new { main_story_unread = u["main"], card_story_unread = u["card"], killer_trick_story_unread = u["killer_trick"], soul_link_story_unread = u["soul_link"], event_story_unread = u["event"] } };
        }

        private object StoryCardPlay(JsonObject r, Player p) => new { story_card_reward = ReadStory(p, "card", Int(r, "character_id"), s => (int)s["story_number"] == Int(r, "story_number"), 1203) };

        private object StoryKillerTrickPlay(JsonObject r, Player p) => new { story_killer_trick_reward = ReadStory(p, "killer_trick", Int(r, "character_id"), s => (int)s["story_number"] == Int(r, "story_number"), 1205) };

        private object StoryEventPlay(JsonObject r, Player p) => new { story_reward = ReadStory(p, "event", 0, s => (int)s["story_id"] == Int(r, "story_id"), 1203) };

        /// <summary>
        /// A story list of the data with each story's open_type (1 open, 2 read, 3 locked): an entry
        /// with card_id opens with the card held, with target_id at its open_level (default 1) of soul
        /// link, with open_value at that many event points, else at its open_level of rank.
        /// </summary>
        private JsonArray Stories(Player p, string kind)
        {
            var list = data["stories"][kind].DeepClone().AsArray();
            foreach (var g in list)
            {
                foreach (var e in g.AsObject().Select(kv => kv.Value).OfType<JsonArray>().SelectMany(a => a))
                {
                    var s = e.AsObject().First(kv => kv.Key.EndsWith("_story")).Value;
                    var open = e["card_id"] != null ? p.cards.ContainsKey((int)e["card_id"])
                        : e["target_id"] != null ? SoulLevel(p, (int)g["character_id"], (int)e["target_id"]) >= ((int?)e["open_level"] ?? 1)
                        : e["open_value"] != null ? p.event_point >= (int)e["open_value"]
                        : p.rank >= ((int?)e["open_level"] ?? 1);
                    s["open_type"] = p.read.Contains((int)s["story_id"]) ? 2 : open ? 1 : 3;
                }
            }
            return list;
        }

        private Dictionary<string, int> Unread(Player p) => new[] { "main", "card", "killer_trick", "soul_link", "event" }.ToDictionary(k => k, k => Stories(p, k).SelectMany(Descendants).Count(n => n is JsonObject o && o["story_id"] != null && (int?)o["open_type"] == 1));

        /// <summary>Marks a story of the character (0: any) read; its reward the first time; refused while locked.</summary>
        private JsonObject ReadStory(Player p, string kind, int chara, Func<JsonNode, bool> match, int lockedCode)
        {
            var s = Stories(p, kind).Where(g => chara == 0 || (int?)g["character_id"] == chara).SelectMany(Descendants).OfType<JsonObject>().FirstOrDefault(o => o["story_id"] != null && o["open_type"] != null && match(o)) ?? throw Fail(3, 4, "No such story.");
            if ((int)s["open_type"] == 3) throw Fail(3, lockedCode, "The story is locked.");
            if (!AddOnce(p.read, (int)s["story_id"]) || s["reward"] == null) return null;
            return Grant(p, s["reward"]);
        }

        private static IEnumerable<JsonNode> Descendants(JsonNode n) => new[] { n }.Concat(n is JsonObject o ? o.SelectMany(kv => kv.Value == null ? new JsonNode[0] : Descendants(kv.Value)) : n is JsonArray a ? a.SelectMany(Descendants) : new JsonNode[0]);
    }
}
