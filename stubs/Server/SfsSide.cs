// Plain stand-in for the game's SmartFox server (which can't be had), loopback only, in the Sfs2X
// replacement's wire format (JSON lines, {"t":"end"} after the lines that answer one client line):
// login, the boss hunt's board (CB) and report (CS), and a plain arena against a stand-in rival
// with rules of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace StandIn
{
    public class Side
    {
        public const int MaxBlood = 300;
        public const int MaxAngry = 100;
        public int Id;
        public string Name;
        public int Monster;
        public int MonsterLevel;
        public int Level;
        public int Elo;
        public int Blood = MaxBlood;
        public int Angry;
        public int PhysicShield;
        public int MagicShield;
        public int Physic;
        public int Magic;

        /// <summary>"userid,name,monster,blood,maxBlood,maxAngry,level,monsterLevel" (PlayerInfo.SetArenaInfo).</summary>
        public string Text()
        {
            return Id + "," + Name + "," + Monster + "," + Blood + "," + MaxBlood + "," + MaxAngry + "," + Level + "," + MonsterLevel;
        }
    }

    public class Arena
    {
        public const int MaxTurns = 10;
        public int[,] Board;
        public Side Me;
        public Side Rival;
        public bool MyTurn = true;
        public int Turn = 1;
        public bool Over;
    }

    public partial class StandInServer
    {
        public const int GemDamage = 40;

        class Client
        {
            public TcpClient Tcp;
            public StreamWriter Writer;
            public Player Player;

            public void Send(IEnumerable<string> lines)
            {
                lock (this)
                {
                    try
                    {
                        foreach (string line in lines) Writer.WriteLine(line);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        readonly List<Client> clients = new List<Client>();
        int conquerCount;

        /// <summary>An admin message to every connected client.</summary>
        public void SendAdmin(string msg)
        {
            foreach (Client c in Clients()) c.Send(new[] { Line("t", "admin", "msg", msg) });
        }

        /// <summary>Closes every SmartFox connection: the clients see CONNECTION_LOST.</summary>
        public void DropClients()
        {
            foreach (Client c in Clients()) c.Tcp.Close();
        }

        Client[] Clients()
        {
            lock (clients)
            {
                return clients.ToArray();
            }
        }

        static string Line(params object[] pairs)
        {
            return JsonSerializer.Serialize(Obj(pairs));
        }

        static string Ext(string cmd, Dictionary<string, object> p)
        {
            return Line("t", "ext", "cmd", cmd, "p", p);
        }

        void ServeSfs(TcpClient tcp)
        {
            NetworkStream stream = tcp.GetStream();
            Client client = new Client { Tcp = tcp, Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
            lock (clients) clients.Add(client);
            try
            {
                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    List<string> answer = new List<string>();
                    lock (sync)
                    {
                        try
                        {
                            Handle(client, JsonDocument.Parse(line).RootElement, answer);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("stand-in server: " + e.Message);
                        }
                    }
                    answer.Add(Line("t", "end"));
                    client.Send(answer);
                }
            }
            catch (Exception)
            {
            }
            lock (clients) clients.Remove(client);
            tcp.Close();
        }

        void Handle(Client client, JsonElement msg, List<string> answer)
        {
            switch (Str(msg, "t"))
            {
                case "login":
                    Log("login");
                    client.Player = Players.FirstOrDefault(x => x.Token == Str(msg, "pass") && x.Id.ToString() == Str(msg, "user"));
                    answer.Add(client.Player == null ? Line("t", "login_error", "msg", "Invalid token")
                        : Line("t", "login", "id", client.Player.Id, "name", client.Player.Name));
                    break;
                case "pub":
                    Log("pub");
                    // The public message goes to every connected client, since there are no rooms
                    // here, and goes back to the sender in its own answer; SmartFoxServer 2X sends
                    // a public message only to the users in the sender's room, the sender among
                    // them.
                    string pub = Line("t", "pub", "msg", Str(msg, "msg"), "sender", client.Player == null ? "" : client.Player.Name);
                    foreach (Client c in Clients())
                    {
                        if (c != client) c.Send(new[] { pub });
                    }
                    answer.Add(pub);
                    break;
                case "ext":
                    string cmd = Str(msg, "cmd");
                    Log(cmd);
                    if (client.Player != null) Extension(client.Player, cmd, msg.GetProperty("p"), answer);
                    break;
            }
        }

        void Extension(Player p, string cmd, JsonElement param, List<string> answer)
        {
            Arena a = p.Arena;
            switch (cmd)
            {
                case "CB":
                    CreateBoard(p, Str(param, "nid"), answer);
                    break;
                case "CS":
                    ConquerSuccess(p, Str(param, "dm"), Int(param, "iw"), answer);
                    break;
                case "ARS":
                    MatchRival(p, Int(param, "mi"), answer);
                    break;
                case "ARSS":
                    // The stop forgets the arena; a match already sent is cancelled, as a refused one is.
                    answer.Add(Ext("ARSS", Obj()));
                    if (a != null) answer.Add(Ext("CAM", Obj()));
                    p.Arena = null;
                    break;
                case "LAC":
                    if (a != null) answer.Add(Ext("R_CT", Obj("aui", a.Me.Id, "rui", a.Rival.Id, "tog", a.Turn)));
                    break;
                case "CT":
                    if (a != null && !a.Over) ChangeTurn(p, a, answer);
                    break;
                case "SD":
                    if (a != null && !a.Over && a.MyTurn)
                    {
                        int[] n = Str(param, "dl").Split(';', ',').Select(int.Parse).ToArray();
                        Play(p, a, a.Me, a.Rival, n[0], n[1], n[3], n[4], answer);
                    }
                    break;
            }
        }

        /// <summary>
        /// R_CB: a board with no match and a move, "col#row#type" entries encrypted with the game's
        /// Encryptor under the key that GameUtililies.ProcessSecretKey recovers from sk.
        /// </summary>
        void CreateBoard(Player p, string nodeId, List<string> answer)
        {
            if (nodeId == null || !data.Nodes.ContainsKey(nodeId)) return;
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            char[] sk = new char[19];
            for (int i = 0; i < sk.Length; i++) sk[i] = letters[Rng.Next(letters.Length)];
            string secret = new string(sk);
            p.Key = GameUtililies.ProcessSecretKey(secret);
            p.ConquerId = ++conquerCount;
            p.ConquerNode = nodeId;
            string dm = new Encryptor().Encrypt(Board.HuntText(Board.New(Rng)), p.Key);
            answer.Add(Ext("R_CB", Obj("cid", p.ConquerId, "dm", dm, "sk", secret)));
        }

        /// <summary>
        /// R_CS: on a win (iw 1) of the hunt the player's CB opened, the node's gift_config
        /// ("go:100,st:1,exp:50[,mi:3]") is given; the monster only when not owned yet. A loss
        /// gets an empty R_CS, so the client still shows its result.
        /// </summary>
        void ConquerSuccess(Player p, string dm, int iw, List<string> answer)
        {
            bool valid = false;
            try
            {
                valid = p.ConquerId >= 0 && new Encryptor().Decrypt(dm, p.Key).Split(':')[0] == p.ConquerId.ToString();
            }
            catch (Exception)
            {
            }
            Dictionary<string, object> reward = Obj();
            if (valid && iw == 1)
            {
                Dictionary<string, int> gift = new Dictionary<string, int>();
                foreach (string item in Str(data.Nodes[p.ConquerNode], "gift_config").Split(','))
                {
                    string[] kv = item.Split(':');
                    if (kv.Length == 2) gift[kv[0]] = int.Parse(kv[1]);
                }
                gift.TryGetValue("go", out int gold);
                gift.TryGetValue("st", out int stone);
                gift.TryGetValue("exp", out int exp);
                p.Gold += gold;
                p.Stone += stone;
                p.Exp += exp;
                p.CurrentNode = Math.Max(p.CurrentNode, int.Parse(p.ConquerNode));
                reward = Obj("go", gold, "st", stone, "exp", exp, "nid", p.CurrentNode);
                if (gift.TryGetValue("mi", out int monster) && !p.Monsters.ContainsKey(monster.ToString()))
                {
                    p.Monsters[monster.ToString()] = 1;
                    reward["mi"] = monster;
                }
            }
            p.ConquerId = -1;
            answer.Add(Ext("R_CS", reward));
        }

        /// <summary>MC: a stand-in rival at once, with its monster, level, elo, both sides and the board.</summary>
        void MatchRival(Player p, int monster, List<string> answer)
        {
            p.Monsters.TryGetValue(monster.ToString(), out int level);
            List<string> others = data.MonsterIds.Where(id => id != monster.ToString()).ToList();
            Arena a = new Arena { Board = Board.New(Rng) };
            a.Me = new Side { Id = p.Id, Name = p.Name, Monster = monster, MonsterLevel = Math.Max(level, 1), Level = data.Level(p.Exp), Elo = p.Elo };
            a.Rival = new Side { Id = 100000 + p.Id, Name = "Rival", Monster = int.Parse(others[Rng.Next(others.Count)]),
                MonsterLevel = a.Me.MonsterLevel, Level = a.Me.Level, Elo = p.Elo };
            p.Arena = a;
            answer.Add(Ext("MC", Obj("av", data.BoyAvatar, "mi", a.Rival.Monster, "ml", a.Rival.MonsterLevel, "elo", a.Rival.Elo,
                "ta", a.Me.Text(), "tb", a.Rival.Text(), "dl", Board.Text(a.Board))));
        }

        /// <summary>R_CT to the other side; the rival moves at once. After MaxTurns the side with more blood wins.</summary>
        void ChangeTurn(Player p, Arena a, List<string> answer)
        {
            a.Turn++;
            if (a.Turn > Arena.MaxTurns)
            {
                End(p, a, a.Me.Blood >= a.Rival.Blood, true, answer);
                return;
            }
            a.MyTurn = !a.MyTurn;
            Side active = a.MyTurn ? a.Me : a.Rival;
            Side rival = a.MyTurn ? a.Rival : a.Me;
            answer.Add(Ext("R_CT", Obj("aui", active.Id, "rui", rival.Id, "tog", a.Turn)));
            if (!a.MyTurn)
            {
                List<int[]> moves = Board.Moves(a.Board);
                int[] m = moves[Rng.Next(moves.Count)];
                Play(p, a, a.Rival, a.Me, m[0], m[1], m[2], m[3], answer);
            }
        }

        /// <summary>
        /// R_SD for one swap: al = "swape" then "remove"/"Add" pairs for each cascade step (cells
        /// "row#col#type#value"), pp = the attacks ("type,gems,-damage,blood,angry,fullAngry"), then
        /// the angry flag and the dead flag, dl = the board after it. A dead side ends the match.
        /// Plain rules: blood gems heal 20, sword (2) and wand (4) gems hit 40 each less the
        /// matching shield, rage gems add 10 (full rage hits half again), shield gems add 10.
        /// </summary>
        void Play(Player p, Arena a, Side act, Side riv, int r1, int c1, int r2, int c2, List<string> answer)
        {
            int[,] b = a.Board;
            List<string> al = new List<string> { "swape," + r1 + "#" + c1 + "#" + b[r1, c1] + "#1," + r2 + "#" + c2 + "#" + b[r2, c2] + "#1" };
            Board.Swap(b, r1, c1, r2, c2);
            List<(int r, int c)> matched = Board.Matches(b);
            if (matched.Count == 0) Board.Swap(b, r1, c1, r2, c2);
            while (matched.Count > 0)
            {
                Dictionary<int, int> value = new Dictionary<int, int>();
                foreach (IGrouping<int, (int r, int c)> g in matched.GroupBy(x => b[x.r, x.c]))
                    value[g.Key] = Eat(act, g.Key, g.Count());
                al.Add("remove," + string.Join(",", matched.Select(x => x.r + "#" + x.c + "#" + b[x.r, x.c] + "#" + value[b[x.r, x.c]])));
                foreach ((int r, int c) in matched) b[r, c] = 0;
                al.Add("Add," + string.Join(",", Board.Fall(b, Rng).Select(x => x.r + "#" + x.c + "#" + b[x.r, x.c] + "#1")));
                matched = Board.Matches(b);
            }
            if (Board.Moves(b).Count == 0) a.Board = b = Board.New(Rng);

            List<string> pp = new List<string>();
            bool full = act.Angry >= Side.MaxAngry;
            if (act.Physic > 0) pp.Add(Hit(riv, PieceType.Physic, act.Physic, ref riv.PhysicShield, full));
            if (riv.Blood > 0 && act.Magic > 0) pp.Add(Hit(riv, PieceType.Magic, act.Magic, ref riv.MagicShield, full));
            act.Physic = act.Magic = 0;
            if (pp.Count > 0)
            {
                pp.Add(full ? "1" : "0");
                if (full) act.Angry = 0;
            }
            pp.Add(riv.Blood <= 0 ? "1" : "0");
            answer.Add(Ext("R_SD", Obj("al", string.Join(";", al), "pp", string.Join(";", pp), "dl", Board.Text(b))));
            if (riv.Blood <= 0) End(p, a, act == a.Me, false, answer);
        }

        static int Eat(Side s, int type, int count)
        {
            switch (type)
            {
                case PieceType.Blood:
                    int heal = Math.Min(20 * count, Side.MaxBlood - s.Blood);
                    s.Blood += heal;
                    return heal;
                case PieceType.Physic: return s.Physic += count;
                case PieceType.Angry:
                    s.Angry = Math.Min(Side.MaxAngry, s.Angry + 10 * count);
                    return 10 * count;
                case PieceType.Magic: return s.Magic += count;
                case PieceType.PhysicAmor:
                    s.PhysicShield += 10 * count;
                    return 10 * count;
                default:
                    s.MagicShield += 10 * count;
                    return 10 * count;
            }
        }

        static string Hit(Side riv, int type, int gems, ref int shield, bool full)
        {
            int damage = gems * GemDamage;
            if (full) damage += damage / 2;
            damage = Math.Max(0, damage - shield);
            shield = 0;
            riv.Blood = Math.Max(0, riv.Blood - damage);
            return type + "," + gems + "," + (-damage) + "," + riv.Blood + "," + riv.Angry + "," + (full ? "1" : "0");
        }

        /// <summary>R_GRS: rs = "winnerId,+elo,elo,exp,0#loserId,-elo,elo,exp,0"; the player's elo and exp change.</summary>
        void End(Player p, Arena a, bool iWin, bool force, List<string> answer)
        {
            a.Over = true;
            Side win = iWin ? a.Me : a.Rival;
            Side lose = iWin ? a.Rival : a.Me;
            win.Elo += 15;
            lose.Elo -= 15;
            p.Elo = a.Me.Elo;
            p.Exp += iWin ? 50 : 10;
            string rs = win.Id + ",15," + win.Elo + ",50,0#" + lose.Id + ",-15," + lose.Elo + ",10,0";
            answer.Add(Ext("R_GRS", Obj("if", force, "rs", rs)));
        }
    }
}
