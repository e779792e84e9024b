// Plain stand-in for the game's servers (which can't be had), loopback only: a player as the
// stand-in server keeps it in memory, and the few tables of the game config (data/config.json)
// that the server itself needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace StandIn
{
    public class Player
    {
        public int Id;
        public string DeviceId;
        public string Token;
        public string Name;
        public int Gold = 1000;
        public int Gem = 100;
        public int Stone = 10;
        public int Exp;
        public int Elo = 1000;
        public int Lucky;
        public int CurrentNode;
        public bool IsStarter;
        /// <summary>Owned monsters: id to level.</summary>
        public Dictionary<string, int> Monsters = new Dictionary<string, int> { { "0", 1 } };
        public List<int> Avatars = new List<int>();
        public int ActiveAvatar;
        public List<Mail> Inbox = new List<Mail>();
        public int CheckedDays;
        public DateTime LastCheckIn = DateTime.MinValue;
        public DateTime NextVideo = DateTime.MinValue;
        public int RewardKey;
        // The boss hunt in play (CB to CS) and the arena match in play.
        public int ConquerId = -1;
        public string ConquerNode;
        public string Key;
        public Arena Arena;

        /// <summary>The "info" object of main/login and main/refresh, as MyInfo.Init reads it.</summary>
        public Dictionary<string, object> Info()
        {
            List<object> monsters = new List<object>();
            foreach (KeyValuePair<string, int> m in Monsters)
                monsters.Add(new Dictionary<string, object> { { "monster_id", m.Key }, { "level", m.Value }, { "items", "" } });
            List<object> avatars = new List<object>();
            foreach (int a in Avatars)
                avatars.Add(new Dictionary<string, object> { { "avatar_id", a }, { "active", a == ActiveAvatar ? 1 : 0 } });
            return new Dictionary<string, object>
            {
                { "info", new Dictionary<string, object>
                    {
                        { "id", Id }, { "user_name", Name }, { "exp", Exp }, { "gem", Gem }, { "elo", Elo },
                        { "is_starter", IsStarter ? 1 : 0 }, { "current_node", CurrentNode }, { "gold", Gold },
                        { "stone", Stone }, { "monsters", monsters }, { "avatars", avatars }
                    }
                }
            };
        }

        /// <summary>Gift types as MyInfo names them: 1 gold, 2 stone, 3 exp.</summary>
        public void Receive(int giftType, int qty)
        {
            if (giftType == 1) Gold += qty;
            if (giftType == 2) Stone += qty;
            if (giftType == 3) Exp += qty;
        }
    }

    public class Mail
    {
        public string Id;
        public string Title;
        public string Content;
        public int GiftType;
        public int GiftQty;
    }

    /// <summary>The parts of data/config.json the server reads; the whole file is main/config's data.</summary>
    public class GameData
    {
        public readonly string Text;
        public readonly List<string> MonsterIds = new List<string>();
        public readonly Dictionary<string, JsonElement> Nodes = new Dictionary<string, JsonElement>();
        public readonly Dictionary<int, JsonElement> Upgrades = new Dictionary<int, JsonElement>();
        public readonly Dictionary<int, int> AvatarPrices = new Dictionary<int, int>();
        public readonly List<int> LevelExp = new List<int>();
        public readonly int BoyAvatar;

        public GameData(string path)
        {
            Text = File.ReadAllText(path);
            JsonElement root = JsonDocument.Parse(Text).RootElement;
            foreach (JsonElement m in root.GetProperty("monsters").EnumerateArray())
                MonsterIds.Add(m.GetProperty("id").GetString());
            foreach (JsonElement n in root.GetProperty("nodes").EnumerateArray())
                Nodes[n.GetProperty("id").GetString()] = n;
            foreach (JsonProperty u in root.GetProperty("upgrade_monster").EnumerateObject())
                Upgrades[int.Parse(u.Name)] = u.Value;
            foreach (JsonElement a in root.GetProperty("shop_avatars").EnumerateArray())
                AvatarPrices[a.GetProperty("id").GetInt32()] = a.GetProperty("price").GetInt32();
            foreach (JsonElement e in root.GetProperty("level_exp").EnumerateArray())
                LevelExp.Add(e.GetInt32());
            BoyAvatar = root.GetProperty("boy_default_avatar").GetInt32();
        }

        /// <summary>The level reached with this exp, as GameConfig.GetLevelFromExp counts it.</summary>
        public int Level(int exp)
        {
            int level = 1;
            while (level < LevelExp.Count && exp >= LevelExp[level]) level++;
            return level;
        }
    }
}
