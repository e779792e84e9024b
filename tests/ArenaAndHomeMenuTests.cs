// One test each for the arena, upgrade, lucky spin, mail, daily check-in and leaderboard,
// each driven the way a player drives it, against the stand-in server.
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ArenaAndHomeMenuTests
    {
        [Fact]
        public void ArenaSearchesStopsIsCancelledThenPlaysAMatchToItsResult()
        {
            HomeWith(p => p.Monsters["3"] = 1); // a second monster to choose
            GameController.api.homemap.ShowArena();
            ArenaController arena = Play.Find<ArenaController>();
            Play.Frames(2);
            Assert.Equal("1000", arena.myElo.text);
            arena.ShowPocoList();
            MonstersController list = Play.Find<MonstersController>();
            // Only active icons are searched (the false argument), so monster "3", added by
            // HomeWith, must already be shown in the list before the click is sent.
            list.grid.GetComponentsInChildren<MonsterIcon>(false).First(i => i.id == "3").SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            list.SelectMonster();
            Assert.Equal("3", MyInfo.GetArenaMonster());

            arena.ClickSearching();
            Assert.True(arena.searchingEffect.activeSelf && arena.stopBtn.activeSelf && !arena.startBtn.activeSelf);
            arena.ClickStopSearching(); // the match was already sent: the stand-in cancels it
            Assert.True(Play.Run(() => GameController.api.notice.gameObject.activeSelf && arena.startBtn.activeSelf));
            Assert.Equal("Match cancel because someone refuse it!", GameController.api.notice.content.text);
            Assert.False(arena.stopBtn.activeSelf || arena.searchingEffect.activeSelf || arena.countdown.gameObject.activeSelf);
            Assert.Equal("1000", arena.competitorElo.text);
            // Filtering on the "AR" prefix keeps just the arena requests, so the exact sequence
            // proves that one search and one stop were sent and nothing else from the arena.
            Assert.Equal(new[] { "ARS", "ARSS" }, Play.Server.Requests.Where(r => r.StartsWith("AR")));
            Assert.Null(Play.ServerPlayer().Arena);
            // Two hundred more frames after the cancel check that the refused match does not still
            // open the versus screen late.
            Play.Frames(200);
            Assert.Null(Play.Find<VsController>());
            GameController.api.HideNotice();

            arena.ClickSearching();
            // The countdown reaching "2" is the sign that this second search found a match, after
            // which the versus screen and then the match scene must follow.
            Assert.True(Play.Run(() => arena.countdown.text == "2"));
            Assert.True(Play.Run(() => Play.Find<VsController>() != null));
            VsController vs = Play.Find<VsController>();
            Assert.Equal(MyInfo.userName, vs.leftUname.text);
            Assert.Equal("Rival", vs.rightUname.text);
            Assert.EndsWith("/3.png", vs.leftIcon.url);
            Assert.True(Play.Run(() => Play.Find<ArenaPlayController>() != null));

            ArenaPlayController match = Play.Find<ArenaPlayController>();
            // Counts the swaps made so they can later be matched against the "SD" requests the
            // server logged.
            int swaps = 0;
            // The player drags a matching swap on each own turn until the match ends.
            Assert.True(Play.Run(() =>
            {
                // The predicate runs once per frame: it tries at most one swap, and only while it
                // is the player's turn and the board accepts drags, then ends the wait once a
                // winner's name shows.
                if (match.logic.isMyTurn && match.diamondController.isCanDrag && Swap(match.diamondController))
                {
                    swaps++;
                }
                return match.resultPanel.winusername.text.Length > 0;
            }, 20000));
            Assert.True(swaps > 0);
            // Equality means every swap the test made reached the server exactly once, with none
            // lost or sent twice.
            Assert.Equal(swaps, Play.Server.Requests.Count(r => r == "SD"));
            Player me = Play.ServerPlayer();
            ResultController result = match.resultPanel;
            // The outcome is taken from the server's Elo, not from the panel, so every panel text
            // below is checked against an independent source; above the starting 1000 means a win.
            bool won = me.Elo > 1000;
            Assert.True(result.gameObject.activeSelf);
            Assert.Equal(won, result.winbg.activeSelf);
            Assert.Equal(won ? "x50" : "x10", result.exp.text);
            Assert.Equal(won ? MyInfo.userName : "Rival", result.winusername.text);
            Assert.Equal("+15", result.winElo.text);
            Assert.Equal("-15", result.loseElo.text);
            Assert.Equal(me.Elo.ToString(), won ? result.winplayerElo.text : result.losePlayerElo.text);
        }

        [Fact]
        public void UpgradeShowsTheChosenMonsterAndUpgradesItOrFails()
        {
            HomeWith(p => { p.Exp = 100; p.Lucky = 1; }); // level 2, one lucky incantation
            GameController.api.homemap.Upgrade();
            UpgradeController up = Play.Find<UpgradeController>();
            up.Upgrade();
            Assert.Equal("You must choose Monster first", up.errorDetail.text);

            up.ShowMonsters();
            MonstersController list = Play.Find<MonstersController>();
            list.grid.GetComponentsInChildren<MonsterIcon>(false).First(i => i.id == "0").SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            list.SelectMonster();
            Assert.Equal(new[] { "26", "+9", "50", "+16" }, new[] { up.bloodValue.text, up.bloodIncreaseValue.text, up.physicValue.text, up.physicIncreaseValue.text });
            // The bar fill is the shown blood over 200, here 26 / 200 = 0.13.
            Assert.Equal(26f / 200, up.bloodBar.fillAmount);
            Assert.Equal("1", up.pocolevel.text);
            Assert.Equal(new[] { "100%", "1", "100" }, new[] { up.percentValue.text, up.stoneValue.text, up.goldValue.text });

            up.Upgrade();
            Assert.True(Play.Run(() => MyInfo.GetMonster("0").level == 2));
            Assert.True(up.upgradeSuccess.gameObject.activeSelf && !up.upgradeFail.gameObject.activeSelf);
            Assert.True(Play.Run(() => !up.upgradeSuccess.gameObject.activeSelf));
            // Against the costs shown above (1 stone, 100 gold), 1000 gold and 10 stones become
            // 900 and 9.
            Assert.Equal(new[] { 900, 9 }, new[] { MyInfo.gold, MyInfo.stone });
            Assert.Equal("900", GameController.api.user.gold.text);
            Assert.Equal(new[] { "2", "35", "80%", "2", "300" }, new[] { up.pocolevel.text, up.bloodValue.text, up.percentValue.text, up.stoneValue.text, up.goldValue.text });

            up.ActionLuckyIncantation();
            // The single lucky incantation raises the 80% chance shown after the first upgrade to
            // 90%.
            Assert.Equal("90%", up.percentValue.text);
            Play.Server.Rng = new System.Random(10); // draws 95: a fail even at 90%
            up.Upgrade();
            // The failed upgrade still charges the new cost of 300 gold and 2 stones, 900 → 600
            // and 9 → 7, and uses up the one incantation.
            Assert.True(Play.Run(() => MyInfo.gold == 600));
            Assert.True(up.upgradeFail.gameObject.activeSelf && !up.upgradeSuccess.gameObject.activeSelf);
            Assert.Equal(2, MyInfo.GetMonster("0").level);
            Assert.Equal(new[] { 7, 0 }, new[] { MyInfo.stone, MyInfo.luckyIncantaton });

            Play.ServerPlayer().Stone = 0; // spent elsewhere: only the server knows
            up.Upgrade();
            Assert.True(Play.Run(() => up.errorDetail.text == "NotEnoughStone"));
            // The refusal came from the server, so the client's own count of 7 stones is left as
            // it was.
            Assert.Equal(7, MyInfo.stone);
            up.Close();
            // After Close the controller must no longer be subscribed: either no delegate remains
            // or none of its targets is this controller, so later monster choices do not reach a
            // closed screen.
            Assert.True(MonstersController.chooseMonster == null || !MonstersController.chooseMonster.GetInvocationList().Any(d => d.Target == (object)up));
        }

        [Fact]
        public void LuckySpinLandsOnTheAnswersIndexAndNeedsGems()
        {
            Play.Home();
            GameController.api.homemap.OpenLucky();
            LuckySpinController lucky = Play.Find<LuckySpinController>();
            Notice notice = GameController.api.notice;
            lucky.Spin(); // the seeded stand-in draws index 3: 500 gold
            // Gems drop to 80 as soon as the spin is answered, but gold stays at 1000 until the
            // wheel stops and the notice appears.
            Assert.True(Play.Run(() => MyInfo.gem == 80));
            Assert.Equal(1000, MyInfo.gold);
            // A cap of 600 frames leaves room for the wheel's spin before the notice shows.
            Assert.True(Play.Run(() => notice.gameObject.activeSelf, 600));
            Assert.Equal("Congratulation, you get 500 gold", notice.content.text);
            // The wheel must come to rest at the angle listed for index 3, the drawn answer.
            Assert.Equal(lucky.itemAngles[3], lucky.rotateSpin.transform.localEulerAngles.z);
            Assert.Equal(1500, MyInfo.gold);
            Assert.Equal("1500", GameController.api.user.gold.text);

            GameController.api.HideNotice();
            // Only the server's record drops to 10 gems, so the refusal below has to come from the
            // server while the client still shows 80.
            Play.ServerPlayer().Gem = 10;
            lucky.Spin();
            Assert.True(Play.Run(() => notice.gameObject.activeSelf));
            Assert.Equal("Not enough Gem to spin", notice.content.text);
            Assert.Equal(80, MyInfo.gem);
        }

        [Fact]
        public void MailListsTheInboxShowsAMailAndClaimsItsGift()
        {
            Play.Home();
            GameController.api.homemap.ShowMail();
            MailController mail = Play.Find<MailController>();
            Assert.True(Play.Run(() => mail.grid.transform.childCount == 2));
            InboxDetailRow row = mail.grid.GetComponentsInChildren<InboxDetailRow>(false).First(r => r.title.text == "Welcome");
            Assert.Equal("Admin", row.sender.text);
            row.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            Assert.True(mail.detail.activeSelf && !mail.mailList.activeSelf);
            Assert.Equal(new[] { "Welcome", "Welcome! Here is some gold." }, new[] { mail.title.text, mail.content.text });

            mail.ReceiveInbox();
            // Claiming the "Welcome" mail removes its row and adds its gold, 1000 → 1500, leaving
            // only the "Stones" mail on the server.
            Assert.True(Play.Run(() => mail.grid.transform.childCount == 1));
            Assert.Equal(1500, MyInfo.gold);
            Assert.Equal("1500", GameController.api.user.gold.text);
            Assert.Equal("Stones", Play.ServerPlayer().Inbox.Single().Title);

            mail.ReceiveInbox(); // tapped again: the server refuses, and no other row goes
            Play.Frames(3);
            // The remaining row is opened and claimed so that the last claim empties the grid.
            mail.grid.GetComponentInChildren<InboxDetailRow>().SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            mail.ReceiveInbox();
            Assert.True(Play.Run(() => mail.grid.transform.childCount == 0));
        }

        [Fact]
        public void DailyCheckInShowsTheCalendarRewardsOnceADay()
        {
            Play.Home();
            GameController.api.ShowMuster(); // the check-in button
            CheckIn checkIn = Play.Find<CheckIn>();
            Assert.True(Play.Run(() => checkIn.Table.transform.childCount == StandInServer.CheckInDays));
            DayInfo day1 = checkIn.Table.transform.Find("day1").GetComponent<DayInfo>();
            Assert.False(day1.VSprite.gameObject.activeSelf || checkIn.isChecked || checkIn.receiveContainer.activeSelf);

            day1.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            // Gold going from 1000 to 1100 matches the single "x100" gold reward checked below.
            Assert.True(Play.Run(() => MyInfo.gold == 1100));
            Assert.True(checkIn.receiveContainer.activeSelf && day1.VSprite.gameObject.activeSelf);
            Assert.Equal(new[] { "gold", "x100" }, new[] { checkIn.receiveItems[0].item.spriteName, checkIn.receiveItems[0].qtyLabel.text });
            // The day's reward has one item, so the second reward slot stays hidden.
            Assert.False(checkIn.receiveItems[1].gameObject.activeSelf);
            Assert.Equal("1100", GameController.api.user.gold.text);

            checkIn.CloseReceive();
            // A second day clicked on the same day must be refused with "CheckedToday", and gold
            // stays at 1100.
            checkIn.Table.transform.Find("day2").SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            Assert.True(Play.Run(() => GameController.api.notice.gameObject.activeSelf));
            Assert.Equal("CheckedToday", GameController.api.notice.content.text);
            Assert.False(checkIn.receiveContainer.activeSelf);
            Assert.Equal(1100, MyInfo.gold);
        }

        [Fact]
        public void LeaderboardShowsTheTopPlayers()
        {
            Play.Home();
            // Setting a 5000 Elo on the server before the board opens places this player in the
            // first row, PlayerTopInfo1.
            Play.ServerPlayer().Elo = 5000;
            GameController.api.homemap.ShowTop();
            // The loading screen shows at once and must be gone before the rows are read.
            Assert.True(GameController.api.loading.activeSelf);
            Assert.True(Play.Run(() => !GameController.api.loading.activeSelf));
            Transform row = Play.Find<TopController>().transform.Find("PlayerTopInfo1");
            Assert.Equal(MyInfo.userName, row.Find("Username").GetComponent<UILabel>().text);
            Assert.Equal("5000", row.Find("Power").GetComponent<UILabel>().text);
            Assert.EndsWith("/" + MyInfo.GetActiveAvatar() + ".png", row.Find("Monster/Texture").GetComponent<DownloadTexture>().url);
        }

        /// <summary>A new player whose record the server changes, logged in again from the same device.</summary>
        static void HomeWith(Action<Player> change)
        {
            // Home returns the new player's name, which the second login below reuses.
            string name = Play.Home();
            change(Play.ServerPlayer());
            // Changes made to the server record after the first login reach the client only
            // through this second boot and login, which reuse the same device id and name.
            Play.Boot(Environment.GetEnvironmentVariable("GAME_DEVICE_ID"));
            Assert.True(Example.Boot.LogIn(name));
            PlayerPrefs.SetInt("help", 1);
        }

        /// <summary>Drags the first piece whose swap with its right or lower neighbour makes a line of three.</summary>
        static bool Swap(ArenaDiamondController board)
        {
            // Only active pieces count, and each one's row, col and type are copied into a 7 by 7
            // table so swaps can be tried without touching the board.
            PieceController[] pieces = board.diamondContainer.GetComponentsInChildren<PieceController>(false);
            int[,] t = new int[7, 7];
            foreach (PieceController p in pieces)
            {
                t[p.row, p.col] = p.type;
            }
            foreach (PieceController p in pieces)
            {
                // down 0 tries the right neighbour and down 1 the lower one, e.g. the piece at
                // (2,3) is tried with (2,4) and then with (3,3).
                for (int down = 0; down < 2; down++)
                {
                    int r = p.row + down, c = p.col + 1 - down;
                    // A piece in the last column has no right neighbour, and one in the last row
                    // has no lower neighbour, so those tries are skipped.
                    if (r > 6 || c > 6)
                    {
                        continue;
                    }
                    (t[p.row, p.col], t[r, c]) = (t[r, c], t[p.row, p.col]);
                    // The swapped table is searched at all 49 cells for three in a row, across
                    // (0,1) or down (1,0), and the swap is then undone so later tries see the real
                    // board.
                    bool line = Enumerable.Range(0, 49).Any(i => Line(t, i / 7, i % 7, 0, 1) || Line(t, i / 7, i % 7, 1, 0));
                    (t[p.row, p.col], t[r, c]) = (t[r, c], t[p.row, p.col]);
                    if (line)
                    {
                        p.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                        // The drag direction follows the swap: (1,0) moves right, and (0,-1), with
                        // y negative, moves down.
                        p.SendMessage("OnDrag", new Vector2(1 - down, -down), SendMessageOptions.RequireReceiver);
                        p.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
                        return true;
                    }
                }
            }
            return false;
        }

        static bool Line(int[,] t, int r, int c, int dr, int dc)
        {
            // The bounds check comes first so indexes stay within 0..6, e.g. r = 5 with dr = 1
            // gives 5 + 2 = 7, which is false before any cell is read.
            return r + 2 * dr < 7 && c + 2 * dc < 7 && t[r, c] == t[r + dr, c + dc] && t[r, c] == t[r + 2 * dr, c + 2 * dc];
        }
    }
}
