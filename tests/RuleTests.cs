// Rule tests: the boss hunt's offline board (matches, legal moves,
// cascade and refill, the boss's move, damage and armour, the end), Config's scaling, GameConfig's
// parsing and look-ups, the answer parsing of the hunt and arena logic, MyInfo's updates,
// Encryptor with ProcessSecretKey, and ServiceUtil's error paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Assets.Scripts.Constant;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RuleTests : IDisposable
    {
        // A secret key as the server sends it: ProcessSecretKey drops the X, the Y and the Z.
        const string Sk = "abXcdYeZfghijklmnop";
        readonly List<ReceivePackage> answers = new List<ReceivePackage>();

        public void Dispose()
        {
            OfflineServer.ExtensionResponse = null;
        }

        /// <summary>
        /// A board as the server deals it ("col#row#type", encrypted): the background
        /// colours[(row + col) % 3] has no run and no move; then the cells "row,col,type;...".
        /// </summary>
        static string Dm(string colours, string cells)
        {
            int[,] b = new int[7, 7];
            for (int i = 0; i < 49; i++)
            {
                b[i / 7, i % 7] = colours[(i / 7 + i % 7) % 3] - '0';
            }
            foreach (string cell in cells.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int[] v = cell.Split(',').Select(int.Parse).ToArray();
                b[v[0], v[1]] = v[2];
            }
            string text = string.Join(",", Enumerable.Range(0, 49).Select(i => i % 7 + "#" + i / 7 + "#" + b[i / 7, i % 7]));
            return new Encryptor().Encrypt(text, GameUtililies.ProcessSecretKey(Sk));
        }

        /// <summary>
        /// A fresh boot and a hunt at this node on this board, its answers coming to the test: CB,
        /// SGI and LRC as WaitingGame, VsController and Controller send them. Gives R_CD and R_CT.
        /// </summary>
        List<ReceivePackage> Hunt(string node, string colours, string cells)
        {
            Play.Home();
            OfflineServer.ExtensionResponse = answers.Add;
            MyInfo.privateKey = GameUtililies.ProcessSecretKey(Sk);
            Send("CB", "nid", node, "pid", "0", "dm", Dm(colours, cells));
            Send("SGI", "pid", "0");
            return Send("LRC");
        }

        /// <summary>A new board in the same hunt, and the player's turn again.</summary>
        List<ReceivePackage> Redeal(string colours, string cells)
        {
            OfflineServer.api.diamonds = Dm(colours, cells);
            return Send("LRC");
        }

        /// <summary>The offline server's answers to one request.</summary>
        List<ReceivePackage> Send(string cmd, params string[] param)
        {
            answers.Clear();
            GamePackage gp = new GamePackage();
            gp.setCommand(cmd);
            for (int i = 0; i < param.Length; i += 2)
            {
                gp.addParam(param[i], param[i + 1]);
            }
            OfflineServer.api.HandleRequest(gp);
            return new List<ReceivePackage>(answers);
        }

        static string[] Actions(ReceivePackage sd)
        {
            return sd.getParamByKey("al").Split(';');
        }

        /// <summary>The "2,gems,-damage,blood,..." physical hit of an R_SD's pp, as numbers.</summary>
        static int[] PhysicHit(ReceivePackage sd)
        {
            return sd.getParamByKey("pp").Split(';').First(s => s.StartsWith("2,")).Split(',').Select(int.Parse).ToArray();
        }

        // ---- the offline board ----

        [Theory]
        [InlineData("3,0,2;3,2,2;3,3,2", "3,0,3,1")] // the left gem moved right ends a row
        [InlineData("2,3,2;4,3,2;3,4,2", "3,3,3,4")] // the right gem moved left fills a column's middle
        [InlineData("2,3,2;3,2,2;3,4,2", "2,3,3,3")] // the upper gem moved down fills a row's middle
        [InlineData("1,3,2;2,3,2;4,3,2", "3,3,4,3")] // the lower gem moved up ends a column
        [InlineData("", "")]                          // the bare background: no move
        public void LegalMovesAreTheSwapsThatMakeARun(string cells, string move)
        {
            Hunt("1", "135", cells);
            Assert.Empty(OfflineServer.api.lookForMatch());
            string[] found = OfflineServer.api.lookForSwapDiamonds().Cast<int[]>().Select(m => string.Join(",", m)).Distinct().ToArray();
            Assert.Equal(move.Split(';', StringSplitOptions.RemoveEmptyEntries), found);
        }

        [Fact]
        public void ASwapWithoutARunIsUndoneUnansweredAndTheTurnGoesOn()
        {
            Hunt("1", "135", "3,0,2;3,2,2;3,3,2");
            string board = OfflineServer.api.ParseDiamondBoardString();
            Assert.Empty(Send("SD", "dl", "0,0;0,1"));
            Assert.Equal(board, OfflineServer.api.ParseDiamondBoardString());
            Assert.True(Send("SD", "dl", "3,0;3,1").Single().Contain("al"));
        }

        [Fact]
        public void ASwapRemovesItsRunDropsTheGemsAboveAndRefillsUntilNoRunIsLeft()
        {
            // Moving the 2 at (5,0) down makes a bottom row of 2s; once it is gone the 4s at (5,1)
            // and (5,2) fall next to the 4 at (6,3): a second run in the same answer.
            List<ReceivePackage> dealt = Hunt("1", "135", "5,0,2;6,1,2;6,2,2;5,1,4;5,2,4;6,3,4");
            Assert.Contains(",5#0#2#1#1,", dealt[0].getParamByKey("dl"));
            Assert.Equal("1", dealt[1].getParamByKey("at"));
            Assert.Equal(MyInfo.sfsUserId.ToString(), dealt[1].getParamByKey("aui"));
            UnityEngine.Random.InitState(1);

            ReceivePackage sd = Send("SD", "dl", "5,0;6,0").Single();
            string[] al = Actions(sd);
            Assert.Equal("swape,6#0#2#1,5#0#1#1", al[0]);
            // Each gem of the run carries what it gave: the player's physic count.
            Assert.Equal("remove,6#0#2#3,6#1#2#3,6#2#2#3", al[1]);
            Assert.Equal(new[] { "0#0", "0#1", "0#2" }, al[2].Split(',').Skip(1).Select(c => c.Substring(0, 3)).OrderBy(c => c));
            Assert.StartsWith("remove,", al[3]);
            Assert.Contains("6#1#4#", al[3]);
            Assert.Contains("6#3#4#", al[3]);
            for (int i = 1; i < al.Length; i += 2)
            {
                // Every removal is refilled cell for cell, with gems of the six types.
                string[] added = al[i + 1].Split(',');
                Assert.Equal("Add", added[0]);
                Assert.Equal(al[i].Split(',').Length, added.Length);
                Assert.All(added.Skip(1), c => Assert.InRange(int.Parse(c.Split('#')[2]), 1, 6));
            }
            Assert.Empty(OfflineServer.api.lookForMatch());
            Assert.Equal("-1", sd.getParamByKey("dl"));
            Assert.NotEmpty(OfflineServer.api.lookForSwapDiamonds());
            Assert.StartsWith("2,3,", sd.getParamByKey("pp"));
            Assert.Contains(";4,3,", sd.getParamByKey("pp"));
        }

        [Fact]
        public void WhenNoMoveIsLeftANewBoardIsDealtInTheAnswer()
        {
            Hunt("1", "135", "1,3,2;2,3,2;4,3,2");
            // With this seed the refills leave no legal move.
            UnityEngine.Random.InitState(108);
            string dl = Send("SD", "dl", "3,3;4,3").Single().getParamByKey("dl");
            Assert.Equal(OfflineServer.api.ParseDiamondBoardString(), dl);
            Assert.Equal(49, dl.Split(',').Length);
            Assert.Empty(OfflineServer.api.lookForMatch());
            Assert.NotEmpty(OfflineServer.api.lookForSwapDiamonds());
        }

        [Theory]
        [InlineData("1", 0, "135", "424")] // Pebble, physic 18 over magic 15: the run of 2s
        [InlineData("3", 0, "135", "242")] // Tide, magic 25 over physic 20: the run of 4s
        [InlineData("1", 0, "124", "656")] // no damage run; Pebble's armours are even: physical
        [InlineData("3", 0, "124", "565")] // Tide's magic armour 12 over physical 10
        [InlineData("1", 2, "346", "515")] // Pebble hit twice, at 70% blood or less: blood
        public void TheBossTakesTheRunOfItsStrongerStatThenOfItsArmourOrBlood(string node, int hits, string colours, string gems)
        {
            Hunt(node, "135", "3,0,2;3,2,2;3,3,2");
            for (int i = 0; i < hits; i++)
            {
                Send("SD", "dl", "3,0;3,1");
                Redeal("135", "3,0,2;3,2,2;3,3,2");
            }
            // Three moves, (r,0)-(r,1) making a row of gems[i] in row r = 1, 3, 5: the boss's choice
            // is the middle one, so neither the first nor the last move is taken by default.
            Redeal(colours, string.Join(";", gems.Select((g, i) => $"{2 * i + 1},0,{g};{2 * i + 1},2,{g};{2 * i + 1},3,{g}")));
            List<ReceivePackage> turn = Send("CT");
            Assert.Equal("2", turn[0].getParamByKey("at"));
            Assert.StartsWith("swape,3#1#" + gems[1] + "#", Actions(turn[1])[0]);
        }

        [Theory]
        [InlineData("1", false)] // the hit is larger than the armour
        [InlineData("5", true)]  // a level-5 Storm's armour is larger than a level-1 hit
        public void ArmourTakesOffOneHitThenIsGone(string node, bool stopsTheHit)
        {
            Hunt(node, "136", "3,0,5;3,2,5;3,3,5");
            // The boss's only move: a run of physical-armour gems, each carrying the armour gained.
            ReceivePackage boss = Send("CT")[1];
            int armour = Actions(boss).Where(a => a.StartsWith("remove")).Sum(a => a.Split(',').Skip(1)
                .Select(c => c.Split('#')).Where(c => c[2] == "5").Select(c => int.Parse(c[3])).FirstOrDefault());
            int before = int.Parse(Redeal("135", "3,0,2;3,2,2;3,3,2")[1].getParamByKey("ruin").Split(',')[4]);
            int[] first = PhysicHit(Send("SD", "dl", "3,0;3,1")[0]);
            Redeal("135", "3,0,2;3,2,2;3,3,2");
            int[] second = PhysicHit(Send("SD", "dl", "3,0;3,1")[0]);

            int plain = Config.GetValueWithLevel(false, first[1], 1, 20, false);
            Assert.InRange(-first[2], Math.Max(0, plain + 90 - armour), Math.Max(0, plain + 109 - armour));
            Assert.Equal(stopsTheHit, first[2] == 0);
            Assert.Equal(before + first[2], first[3]);
            plain = Config.GetValueWithLevel(false, second[1], 1, 20, false);
            Assert.InRange(-second[2], plain + 90, plain + 109);
            Assert.Equal(first[3] + second[2], second[3]);
        }

        [Fact]
        public void FullRageAddsItsPercentToTheHitAndIsSpent()
        {
            // One swap makes a row of four rage gems (5 rage each: full at Sprout's 20) and a row of 2s.
            Hunt("1", "146", "2,0,2;2,1,2;2,2,3;3,0,3;3,1,3;3,2,2;3,3,3");
            string[] pp = Send("SD", "dl", "2,2;3,2")[0].getParamByKey("pp").Split(';');
            int[] hit = pp[0].Split(',').Select(int.Parse).ToArray();
            int plain = Config.GetValueWithLevel(false, 3, 1, 20, false);
            Assert.InRange(-hit[2], (plain + 90) * 120 / 100, (plain + 109) * 120 / 100);
            Assert.Equal(new[] { 1, 1, 0 }, new[] { hit[5], int.Parse(pp[1]), int.Parse(pp[2]) });
            Redeal("146", "3,0,2;3,2,2;3,3,2");
            pp = Send("SD", "dl", "3,0;3,1")[0].getParamByKey("pp").Split(';');
            hit = pp[0].Split(',').Select(int.Parse).ToArray();
            Assert.InRange(-hit[2], plain + 90, plain + 109);
            Assert.Equal(new[] { 0, 0 }, new[] { hit[5], int.Parse(pp[1]) });
        }

        [Fact]
        public void TheBossKillingThePlayerEndsTheGame()
        {
            // A level-5 Storm; its best move makes a row of four 2s and a row of three 4s at once.
            Hunt("5", "135", "2,0,4;2,1,4;2,2,2;3,0,2;3,1,2;3,2,4;3,3,2");
            List<ReceivePackage> turn = Send("CT");
            Assert.Equal(3, turn.Count);
            string[] pp = turn[1].getParamByKey("pp").Split(';');
            int[] hit = PhysicHit(turn[1]);
            Assert.Equal(4, hit[1]);
            Assert.Equal(0, hit[3]);
            // The magic hit is skipped on a dead rival; then the rage flag and the dead flag.
            Assert.Equal(new[] { "0", "1" }, pp.Skip(1));
            Assert.Equal("2", turn[2].getParamByKey("wt"));
            Assert.Empty(Send("CT"));
        }

        // ---- scaling and config ----

        [Fact]
        public void ConfigScalesWithLevelAndGemsAndRollsOnlyWhenAsked()
        {
            // Base 20: 20 + 20^0.8 + 20 at level 1 (the comment's example), compounded per level.
            Assert.Equal(40, Config.GetValueWithLevel(false, 1, 0, 20, false));
            Assert.Equal(50, Config.GetValueWithLevel(false, 1, 1, 20, false));
            Assert.Equal(66, Config.GetValueWithLevel(false, 1, 2, 20, false));
            Assert.Equal(101, Config.GetValueWithLevel(false, 2, 1, 20, false));
            Assert.Equal(50, Config.GetValueWithLevel(false, 1, 1, 20, true));
            Assert.Equal(420, Config.GetRealBlood(1, 400, 0.5));
            UnityEngine.Random.InitState(3);
            int rolled = Config.GetValueWithLevel(true, 1, 1, 20, false);
            Assert.InRange(rolled - 50, 90, 109);
            UnityEngine.Random.InitState(3);
            Assert.Equal(rolled, Config.GetValueWithLevel(true, 1, 1, 20, false));
        }

        [Fact]
        public void GameConfigKeysMapsByUintAndLooksUpNodesAndAvatarPrices()
        {
            Play.Home();
            GameConfig config = GameConfig.api;
            MapInfo map = (MapInfo)config.mapConfig[2u];
            Assert.Equal("Red Canyon", map.name);
            Assert.Equal(4u, map.startNode);
            Assert.Null(config.mapConfig[2]);
            Node node = config.GetNode("3");
            Assert.Equal("3", node.bossId);
            Assert.Equal(3, node.level);
            Assert.True(node.isBoss);
            Assert.Equal(new[] { "go:300", "st:3", "exp:150", "mi:3" }, node.items);
            Assert.Null(config.GetNode("9"));
            Assert.Equal(100, config.GetAvatarPrice(5));
            Assert.Equal(0, config.GetAvatarPrice(1));
            Assert.Equal(2, ((UpgradeRequire)config.upgradeMonsterRequire[3]).stone);
        }

        [Theory]
        [InlineData(99, "1#100#99")]       // below the next level's start
        [InlineData(100, "2#300#100")]     // on it
        [InlineData(4500, "10#4500#4500")] // the top level: its own start is the bar's end
        public void GameConfigGivesTheLevelReachedAndWhereTheNextStarts(double exp, string expected)
        {
            Play.Home();
            Assert.Equal(expected, GameConfig.api.GetLevelFromExp(exp));
        }

        // ---- answer parsing ----

        [Fact]
        public void TheHuntLogicReadsTheOfflineServersAnswers()
        {
            Play.Home();
            MyInfo.UpdateMonsterLevel("0", 10);
            GameController.api.homemap.WorldMap();
            Assert.True(Play.Run(() => Play.Find<WorldmapController>() != null));
            GameController.api.ShowWaitingGame("1");
            Play.Frames(3);
            // WaitingGame.ResCreatePlayboard's step, on a board of the test's own.
            MyInfo.privateKey = GameUtililies.ProcessSecretKey(Sk);
            Send("CB", "nid", "1", "pid", "0", "dm", Dm("135", "3,0,2;3,2,2;3,3,2"));
            Controller hunt = null;
            Assert.True(Play.Run(() => (hunt = Play.Find<Controller>()) != null && hunt.logic.activePlayer != null));
            HuntBossLogic logic = hunt.logic;
            PlayerInfo me = logic.GetMyPlayerInfo();
            PlayerInfo boss = logic.rivalsPlayer;
            Assert.True(logic.isMyTurn);
            Assert.Same(me, logic.activePlayer);
            // PlayerInfo.SetInfo on R_SGI's records.
            Assert.Equal(new object[] { MyInfo.userName, 1, "0", false, MyInfo.level, 10, 20f },
                new object[] { me.username, me.team, me.monsterId, me.isNpc, me.level, me.monsterLevel, me.maxAngry });
            Assert.Equal(Config.GetRealBlood(10, 400, 0.5) + 400, me.maxBlood);
            Assert.Equal(me.maxBlood, me.blood);
            Assert.Equal(new object[] { -1, "Pebble", 2, "1", true, -1, 1, 921f },
                new object[] { boss.userid, boss.username, boss.team, boss.monsterId, boss.isNpc, boss.level, boss.monsterLevel, boss.maxBlood });

            // A level-10 Sprout's run of 2s kills the boss: R_SD, then R_GRS.
            Send("SD", "dl", "3,0,2;3,1,3");
            ActivePieceInfo hit = Assert.Single(logic.activePieceInfos);
            Assert.Equal(2, hit.type);
            Assert.Equal(3, hit.amount);
            Assert.True(hit.activeBlood <= -921);
            Assert.Equal(0, hit.currentBlood);
            Assert.False(logic.isAngry);
            Assert.True(logic.isDead);
            Assert.Equal("-1", logic.newDiamondBoardStr);
            Assert.Equal(1, logic.winteam);
        }

        [Fact]
        public void TheArenaLogicReadsTheMatchAnswers()
        {
            Play.Home();
            // Levels told apart on the server's side: player level 3, monster level 2.
            Play.ServerPlayer().Exp = 300;
            Play.ServerPlayer().Monsters["0"] = 2;
            GameController.api.ShowArena();
            ArenaController arena = null;
            Assert.True(Play.Run(() => (arena = Play.Find<ArenaController>()) != null));
            Play.Frames(2);
            arena.ClickSearching();
            ArenaPlayController play = null;
            Assert.True(Play.Run(() => (play = Play.Find<ArenaPlayController>()) != null && play.logic.activePlayer != null, 3000));
            ArenaPlayLogic logic = play.logic;
            Arena a = Play.ServerPlayer().Arena;
            foreach ((PlayerInfo info, Side side) in new[] { (logic.leftPlayer, a.Me), (logic.rightPlayer, a.Rival) })
            {
                Assert.Equal(new object[] { side.Id, side.Name, side.Monster.ToString(), (float)side.Blood, (float)Side.MaxBlood, (float)Side.MaxAngry, side.Level, side.MonsterLevel },
                    new object[] { info.userid, info.username, info.monsterId, info.blood, info.maxBlood, info.maxAngry, info.level, info.monsterLevel });
            }
            Assert.True(logic.isMyTurn);
            Assert.Same(logic.leftPlayer, logic.activePlayer);
            Assert.Same(logic.rightPlayer, logic.rivalsPlayer);

            // A move of the server's board that makes a run of 2s or 4s, on a rival of 1 blood.
            int[,] b = a.Board;
            int[] m = Board.Moves(b).First(mv =>
            {
                Board.Swap(b, mv[0], mv[1], mv[2], mv[3]);
                bool hits = Board.Matches(b).Any(x => b[x.r, x.c] == 2 || b[x.r, x.c] == 4);
                Board.Swap(b, mv[0], mv[1], mv[2], mv[3]);
                return hits;
            });
            a.Rival.Blood = 1;
            GamePackage gp = new GamePackage();
            gp.setCommand("SD");
            gp.addParam("dl", m[0] + "," + m[1] + "," + b[m[0], m[1]] + ";" + m[2] + "," + m[3] + "," + b[m[2], m[3]]);
            GameController.api.SendRoomRequest(gp, MyInfo.currentRoom);
            Assert.True(Play.Run(() => logic.isDead));
            ActivePieceInfo hit = logic.activePieceInfos[0];
            Assert.Contains(hit.type, new[] { PieceType.Physic, PieceType.Magic });
            Assert.Equal(-StandInServer.GemDamage * hit.amount, hit.activeBlood);
            Assert.Equal(0, hit.currentBlood);
            Assert.False(logic.isAngry);

            // The result ("winner,+elo,elo,exp,0#loser,...") shows once the board has played out.
            ResultController result = play.resultPanel;
            Assert.True(Play.Run(() => result.winElo.text.Length > 0, 3000));
            Assert.Equal(new[] { MyInfo.userName, "Rival", "1015", "+15", "985", "-15", "x50" },
                new[] { result.winusername.text, result.loseusername.text, result.winplayerElo.text, result.winElo.text,
                    result.losePlayerElo.text, result.loseElo.text, result.exp.text });
        }

        [Theory]
        [InlineData("4,3,-120,800,5,1", 4, 3, -120, 800, 5, true)] // a magic hit
        [InlineData("1,3,184,900,0,0", 0, 0, 0, 0, 0, false)]      // not a hit: left as it was
        public void AnActivePieceReadsOnlyHits(string text, int type, int amount, float active, float blood, float angry, bool full)
        {
            ActivePieceInfo info = new ActivePieceInfo();
            info.SetValueWithString(text);
            Assert.Equal(new object[] { type, amount, active, blood, angry, full },
                new object[] { info.type, info.amount, info.activeBlood, info.currentBlood, info.currentAngry, info.isFullAngry });
        }

        // ---- the player, keys and service answers ----

        [Fact]
        public void MyInfoFollowsTheLoginAndEveryChange()
        {
            string name = Play.Home();
            Player p = Play.ServerPlayer();
            p.Exp = 300;
            p.Gold = 1234;
            p.IsStarter = true;
            p.Monsters["3"] = 4;
            p.Avatars = new List<int> { 3, 4 };
            p.ActiveAvatar = 4;
            Play.Boot(Environment.GetEnvironmentVariable("GAME_DEVICE_ID"));
            Assert.True(Example.Boot.LogIn(name));

            // Init: level 3 starts at 300 exp, level 4 at 600.
            Assert.Equal(new object[] { 3, 600.0, 300.0, 1234, true, 4, 4 },
                new object[] { MyInfo.level, MyInfo.nextExp, MyInfo.curExp, MyInfo.gold, MyInfo.isStarter, MyInfo.GetMonster("3").level, MyInfo.GetActiveAvatar() });
            Assert.True(MyInfo.HasAvatar(3));
            Assert.False(MyInfo.HasAvatar(5));
            UserInfo user = GameController.api.user;
            Assert.Equal("3", user.level.text);

            MyInfo.ReceiveGold(66);
            Assert.Equal("1300", user.gold.text);
            MyInfo.UpdateGold(7);
            Assert.Equal("7", user.gold.text);
            // Gifts: 1 gold, 2 stone, 3 exp; a gift without a count gives nothing, junk is skipped.
            MyInfo.UpdateReceive(new List<object>
            {
                new Dictionary<string, object> { { "gt", 1L }, { "cq", 10L } },
                new Dictionary<string, object> { { "gt", 2L }, { "gi", "x" }, { "cq", 3L } },
                new Dictionary<string, object> { { "gt", 1L } },
                "junk",
                new Dictionary<string, object> { { "gt", 3L }, { "cq", 300L } },
            });
            Assert.Equal(new object[] { 17, 13, 600.0, 4, 1000.0 }, new object[] { MyInfo.gold, MyInfo.stone, MyInfo.exp, MyInfo.level, MyInfo.nextExp });
            Assert.Equal(new[] { "17", "13", "4" }, new[] { user.gold.text, user.stone.text, user.level.text });
            MyInfo.UpdateExp(100);
            Assert.Equal(2, MyInfo.level);

            // An owned monster given again is reset to level 1; a new one is added.
            int owned = MyInfo.monsters.Count;
            Assert.Equal(1, MyInfo.addMonster("3").level);
            Assert.Equal(1, MyInfo.GetMonster("3").level);
            Assert.Equal(owned, MyInfo.monsters.Count);
            MyInfo.addMonster("5").UpdateItems(null);
            Assert.Equal(owned + 1, MyInfo.monsters.Count);
            Assert.Empty(MyInfo.GetMonster("5").items);

            Assert.Equal("on", MyInfo.GetSound());
            Assert.Equal("off", MyInfo.ChangeSound());
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal("on", MyInfo.ChangeSound());
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void TheSecretKeyDecryptsWhatItEncryptedAndNoOtherKeyDoes()
        {
            string key = GameUtililies.ProcessSecretKey(Sk);
            Assert.Equal("abcdefghijklmnop", key);
            Encryptor encryptor = new Encryptor();
            string plain = "12:0#0#1,1#0#2,2#0#3";
            string secret = encryptor.Encrypt(plain, key);
            Assert.DoesNotContain("0#0#1", secret);
            Assert.Equal(plain, encryptor.Decrypt(secret, key));
            Assert.ThrowsAny<CryptographicException>(() => encryptor.Decrypt(secret, Sk));
        }

        [Fact]
        public void ServiceUtilTellsFailedAndEmptyAnswersApart()
        {
            Play.Home();
            string file = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N") + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));

            // An HTTP error.
            ServiceUtil failed = new ServiceUtil(new WWW("http://game.example:8081/nothing"));
            Assert.Equal("404 Not Found", failed.error);
            Assert.Equal(-1, failed.result);
            // Text that is not JSON.
            ServiceUtil bad = new ServiceUtil(new WWW("http://google.com/"));
            Assert.Equal(new[] { "service error ", "SERVICE_ERROR" }, new[] { bad.error, bad.msg });
            Assert.Null(bad.data);
            // An error result, with its message and no data.
            ServiceUtil refused = null;
            GameService.handleExtensionResponse take = w => refused = new ServiceUtil(w);
            GameService.extensionResponse += take;
            GameService.api.SendRequest(ServiceNameMapper.ActiveAvatar, new Dictionary<string, object> { { "avatar_id", 99 } });
            Assert.True(Play.Run(() => refused != null));
            GameService.extensionResponse -= take;
            Assert.Equal(new object[] { "main/active_avatar", -1, "Not your avatar", string.Empty },
                new object[] { refused.method, refused.result, refused.msg, refused.error });
            Assert.Null(refused.data);
            // A result without data or message.
            File.WriteAllText(file, "{\"result\":1}");
            ServiceUtil empty = new ServiceUtil(new WWW("file://" + file));
            Assert.Equal(new object[] { 1, string.Empty, string.Empty, null, null },
                new object[] { empty.result, empty.msg, empty.error, empty.data, empty.dataList });
        }
    }
}
