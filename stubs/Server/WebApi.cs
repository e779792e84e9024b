// Plain stand-in for the game's web service (which can't be had), loopback only: index.php/<method>;
// each method answers {"result", "data", "msg"} shaped as the client's handler for it reads it.
// Players in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace StandIn
{
    public partial class StandInServer
    {
        public const int SpinCost = 20;
        public const int VideoGold = 100;
        public const int VideoWaitSeconds = 300;
        public const int CheckInDays = 7;

        /// <summary>The wheel's prizes by index (LuckySpinController.itemAngles has 8 entries).</summary>
        static readonly string[] SpinTypes = { "gold", "stone", "gem", "gold", "incantation", "stone", "gold", "gem" };
        static readonly int[] SpinQty = { 100, 5, 10, 500, 1, 10, 200, 50 };

        // New devices between main/get_access_token and main/login: token to device id and avatar.
        readonly Dictionary<string, (string device, int avatar)> pending = new Dictionary<string, (string, int)>();

        static string Str(JsonElement e, string key)
        {
            if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(key, out JsonElement v)) return null;
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }

        static int Int(JsonElement e, string key)
        {
            int.TryParse(Str(e, key), out int n);
            return n;
        }

        static string Answer(int result, object data, string msg = "")
        {
            return JsonSerializer.Serialize(new Dictionary<string, object> { { "result", result }, { "data", data }, { "msg", msg } });
        }

        static Dictionary<string, object> Obj(params object[] pairs)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2) d[(string)pairs[i]] = pairs[i + 1];
            return d;
        }

        string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        string Web(string method, string json)
        {
            JsonElement root = JsonDocument.Parse(json).RootElement;
            string token = Str(root, "token") ?? string.Empty;
            JsonElement d = root.TryGetProperty("data", out JsonElement v) ? v : default;
            Player p = Players.FirstOrDefault(x => x.Token == token);
            switch (method)
            {
                case "main/config":
                    return "{\"result\":1,\"data\":" + data.Text + ",\"msg\":\"\"}";
                case "main/check_user":
                    return Answer(1, Obj("exist", Players.Any(x => x.DeviceId == Str(d, "gid")) ? "1" : "0"));
                case "main/get_access_token":
                    return GetAccessToken(d);
                case "main/login":
                    return LogIn(p, token, d);
                case "main/topv2":
                    return Answer(1, Obj("top", Players.OrderByDescending(x => x.Elo).Take(10)
                        .Select(x => (object)Obj("user_name", x.Name, "avatar_id", x.ActiveAvatar, "elo", x.Elo)).ToList()));
                case "payment/cardcharging":
                case "payment/cardstartercharging":
                case "payment/inAppStarterV2":
                    return Answer(-1, null, "Not paid");
                case "payment/inAppBillingV2":
                    return Answer(-1, Obj(), "Not paid");
            }
            if (p == null) return Answer(-100, null, "Invalid token");
            switch (method)
            {
                case "main/refresh":
                    return Answer(1, p.Info());
                case "main/spin":
                    return Spin(p);
                case "inbox/get_inbox":
                    return Answer(1, p.Inbox.Select(m => (object)Obj("id", m.Id, "title", m.Title, "send_name", "Admin",
                        "content", m.Content, "created_date", DateTime.Today.ToString("yyyy-MM-dd"))).ToList());
                case "inbox/receive_inbox":
                    return ReceiveInbox(p, Str(d, "id"));
                case "event/event_login":
                    return Answer(1, Obj("cur_day", p.CheckedDays, "is_checked_today", p.LastCheckIn == DateTime.Today ? "1" : "0",
                        "days", CheckInDays));
                case "event/do_event_login":
                    return CheckIn(p);
                case "upgrade/monster":
                    return Upgrade(p, Str(d, "monster"), Str(d, "is_incantation") == "1");
                case "main/buy_avatar":
                    return BuyAvatar(p, Int(d, "avatar_id"));
                case "main/active_avatar":
                    int avatar = Int(d, "avatar_id");
                    if (!p.Avatars.Contains(avatar)) return Answer(-1, null, "Not your avatar");
                    p.ActiveAvatar = avatar;
                    return Answer(1, Obj("avatar_id", avatar));
                case "main/showrewardvideo":
                    p.RewardKey = Rng.Next(1, 1000000);
                    return Answer(1, Obj("remain_time", RemainTime(p), "reward_key", p.RewardKey));
                case "main/rewardvideo":
                    if (RemainTime(p) > 0 || Int(d, "reward_key") != p.RewardKey)
                        return Answer(-1, Obj("remain_time", RemainTime(p), "reward_gold", 0, "gold", p.Gold), "Not yet");
                    p.Gold += VideoGold;
                    p.NextVideo = DateTime.Now.AddSeconds(VideoWaitSeconds);
                    return Answer(1, Obj("remain_time", VideoWaitSeconds, "reward_gold", VideoGold, "gold", p.Gold));
            }
            return Answer(-1, null, "Unknown method");
        }

        string GetAccessToken(JsonElement d)
        {
            string device = Str(d, "gid");
            string token = NewToken();
            Player p = Players.FirstOrDefault(x => x.DeviceId == device);
            if (p != null) p.Token = token;
            else pending[token] = (device, Int(d, "avatar_id"));
            return Answer(1, Obj("info", Obj("token", token)));
        }

        /// <summary>A known token logs in; a new device's token needs a free name of 4 to 10 characters.</summary>
        string LogIn(Player p, string token, JsonElement d)
        {
            if (p != null) return Answer(1, p.Info());
            if (!pending.TryGetValue(token, out var device)) return Answer(-100, null, "Invalid token");
            string name = Str(d, "user_name") ?? string.Empty;
            if (name.Length < 4) return Answer(-1, null, "Username too short");
            if (name.Length > 10) return Answer(-3, null, "Username too long");
            if (Players.Any(x => x.Name == name)) return Answer(-2, null, "Username exists");
            pending.Remove(token);
            p = new Player { Id = Players.Count + 1, DeviceId = device.device, Token = token, Name = name, ActiveAvatar = device.avatar };
            p.Avatars.Add(device.avatar);
            p.Inbox.Add(new Mail { Id = "1", Title = "Welcome", Content = "Welcome! Here is some gold.", GiftType = 1, GiftQty = 500 });
            p.Inbox.Add(new Mail { Id = "2", Title = "Stones", Content = "Stones to upgrade your monsters.", GiftType = 2, GiftQty = 5 });
            Players.Add(p);
            return Answer(1, p.Info());
        }

        string Spin(Player p)
        {
            if (p.Gem < SpinCost) return Answer(-1, null, "Not enough gem");
            p.Gem -= SpinCost;
            int index = Rng.Next(SpinTypes.Length);
            string type = SpinTypes[index];
            int qty = SpinQty[index];
            int after = 0;
            switch (type)
            {
                case "gold": after = p.Gold += qty; break;
                case "stone": after = p.Stone += qty; break;
                case "gem": after = p.Gem += qty; break;
                case "incantation": after = p.Lucky += qty; break;
            }
            // "gem" is the total after paying for the spin, before the prize.
            return Answer(1, Obj("t", type, "qty", qty, "gem", type == "gem" ? p.Gem - qty : p.Gem, "after_qty", after, "index", index));
        }

        string ReceiveInbox(Player p, string id)
        {
            Mail mail = p.Inbox.FirstOrDefault(m => m.Id == id);
            if (mail == null) return Answer(-1, Obj("id", id, "value", new List<object>()), "No such mail");
            p.Inbox.Remove(mail);
            p.Receive(mail.GiftType, mail.GiftQty);
            return Answer(1, Obj("id", id, "value", new List<object> { Obj("gt", mail.GiftType, "gi", "", "cq", mail.GiftQty) }));
        }

        /// <summary>One check-in a day over a 7-day round; day n gives gold, stone or exp in turn.</summary>
        string CheckIn(Player p)
        {
            if (p.LastCheckIn == DateTime.Today) return Answer(-1, null, "Checked today");
            p.LastCheckIn = DateTime.Today;
            p.CheckedDays = p.CheckedDays % CheckInDays + 1;
            int type = (p.CheckedDays - 1) % 3 + 1;
            int qty = type == 1 ? 100 * p.CheckedDays : type == 2 ? p.CheckedDays : 20 * p.CheckedDays;
            p.Receive(type, qty);
            return Answer(1, Obj("days", p.CheckedDays, "gift", new List<object> { Obj("gt", type, "gi", "", "cq", qty) }));
        }

        /// <summary>
        /// -5 an unknown monster, -4 one not owned, -3 no next level or too low a player level,
        /// -1 too few stones, -2 too little gold; else the cost is paid and the table's chance
        /// (plus its lucky bonus when an incantation is used) decides.
        /// </summary>
        string Upgrade(Player p, string monster, bool incantation)
        {
            if (monster == null || !data.MonsterIds.Contains(monster)) return Answer(-5, null, "No such monster");
            if (!p.Monsters.ContainsKey(monster)) return Answer(-4, null, "Not your monster");
            if (!data.Upgrades.TryGetValue(p.Monsters[monster] + 1, out JsonElement require)) return Answer(-3, null, "Top level");
            if (p.Stone < Int(require, "s")) return Answer(-1, null, "Not enough stone");
            if (p.Gold < Int(require, "g")) return Answer(-2, null, "Not enough gold");
            if (data.Level(p.Exp) < Int(require, "lv")) return Answer(-3, null, "Not enough level");
            p.Stone -= Int(require, "s");
            p.Gold -= Int(require, "g");
            int chance = Int(require, "pc");
            if (incantation && p.Lucky > 0)
            {
                p.Lucky--;
                chance += Int(require, "lk");
            }
            bool success = Rng.Next(100) < chance;
            if (success) p.Monsters[monster]++;
            return Answer(1, Obj("is_success", success ? "1" : "0", "cur_gold", p.Gold, "cur_gem", p.Gem, "cur_stone", p.Stone,
                "cur_lucky_incantation", p.Lucky, "monster_id", monster, "monster_level", p.Monsters[monster]));
        }

        string BuyAvatar(Player p, int avatar)
        {
            if (!data.AvatarPrices.TryGetValue(avatar, out int price) || p.Avatars.Contains(avatar)) return Answer(-1, null, "Not for sale");
            if (p.Gem < price) return Answer(-1, null, "Not enough gem");
            p.Gem -= price;
            p.Avatars.Add(avatar);
            return Answer(1, Obj("avatar_id", avatar, "gem", p.Gem));
        }

        int RemainTime(Player p)
        {
            return Math.Max(0, (int)Math.Ceiling((p.NextVideo - DateTime.Now).TotalSeconds));
        }
    }
}
