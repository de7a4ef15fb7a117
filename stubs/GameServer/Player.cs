// A plain stand-in of the game's server: the state of one user, as the server keeps it.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// One user: made by user/entry from the data file's "player" seed, changed by the APIs. Field
    /// names are the keys of that seed (and of GET /_test/state).
    /// </summary>
    public class Player
    {
        public string uid, pwd, player_id, sessionid, user_name = "", transfer_code, platform_code;
        public int rank = 1, exp, title_id, free_star_value, paid_star_value, tutorial_progress, favorite_team_id = 1;
        public int action_value, age_type, login_days, event_point, errand_id, playing, month_paid, boosts;
        public long action_time, last_login_day, errand_end;
        public int[] errand_characters = { 1, 2 };
        public Dictionary<int, int> items = new(), exchanged = new(), missions = new(), high_scores = new();
        public Dictionary<int, Card> cards = new();
        /// <summary>Soul-link experience of a pair, keyed "lower-higher" character id.</summary>
        public Dictionary<string, int> soul_links = new();
        public List<int> titles = new(), costumes = new(), killer_tricks = new(), received = new(), read = new();
        public List<string> receipts = new();
        public List<JsonObject> teams = new(), presents = new(), present_history = new(), gacha_history = new(), shop_history = new();
    }

    /// <summary>A card held: level, experience, limit breaks, skill-tree bonuses and opened panels.</summary>
    public class Card
    {
        public int level = 1, exp, limit_break, active, stylish, elegant;
        public bool illust;
        public List<int> panels = new();
    }
}
