// The start, log in, home and help, profile, world map, waiting room and boss hunt,
// each driven as a player drives it, through the example's boot against the stand-in server.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HomeAndBossHuntTests
    {
        [Fact]
        public void Start_BootObjectsUp_ConfigParsed_LoginStartsByItself()
        {
            // A new device id means the server has no player for it, so the run waits for the name
            // input to appear.
            Play.Boot();
            // Run steps frames until the condition holds or 900 frames pass, and returns whether
            // it held. The null check keeps the condition from throwing before the controller
            // exists.
            Assert.True(Play.Run(() => GameController.api != null && GameController.api.login.inputUserName.activeSelf));
            GameController gc = GameController.api;
            Assert.NotNull(GameService.api);
            Assert.NotNull(AdsManager.api);
            Assert.NotNull(gc.user);
            Assert.NotNull(gc.notice);
            // Boot clears the request log right after starting the host, so this is everything the
            // first frames sent: the config fetch, then the user check, in that order.
            Assert.Equal(new[] { "main/config", "main/check_user" }, Play.Server.Requests);
            GameConfig config = GameConfig.api;
            MapInfo map = (MapInfo)config.mapConfig[(uint)2];
            Assert.Equal("Red Canyon", map.name);
            // Map 2 starts at node 4, which is why the world map test treats map 2 as locked until
            // node 4 is reached.
            Assert.Equal(4u, map.startNode);
            Assert.Equal("Tide", Monster.GetMonsterInfo(config.GetNode("3").bossId).name);
            Assert.Equal(9933, config.sfsPort);
            Assert.Equal("GameZone", config.gamezone);
            // The exp lookup answers with one '#'-joined string. The same 150 exp shows in the
            // profile test as level 2 with 150/300.
            Assert.Equal("2#300#150", config.GetLevelFromExp(150));
        }

        [Fact]
        public void LogIn_NewDeviceChoosesAvatarAndName_KnownDeviceGoesStraightIn()
        {
            // Home registers another player first, so its name is already taken and can be used to
            // trigger the exists error.
            string taken = Play.Home();
            // The id is kept so that the second boot comes back as the same device.
            string device = "device-" + System.Guid.NewGuid().ToString("N");
            Play.Boot(device);
            Assert.True(Play.Run(() => GameController.api != null && GameController.api.login.inputUserName.activeSelf));
            LoginController login = GameController.api.login;
            Assert.EndsWith("/avatar/1.png", login.avatar.url);
            // After ChooseGirl the girl button shows sprite 2 and the boy's shows sprite 1, and
            // the later login stores avatar 2 as active.
            login.ChooseGirl();
            Assert.Equal("girlavatarIcon2", login.girlAvatar.normalSprite);
            Assert.Equal("boyavatarIcon1", login.boyAvatar.normalSprite);

            // Three characters fall short of the four-character minimum. The check fails on the
            // client and no token request is sent.
            login.username.value = "abc";
            login.InputUsername();
            Assert.Equal("Username between 4 to 10 characters", login.error.text);
            Assert.DoesNotContain("main/get_access_token", Play.Server.Requests);

            // The server refuses the taken name. The error is awaited with Run because the answer
            // comes back over later frames, and the name input stays open for another try.
            login.username.value = taken;
            login.InputUsername();
            Assert.True(Play.Run(() => login.error.text == "Username exists, please choose again!"));
            Assert.True(login.inputUserName.activeSelf);

            // NewName gives 9 characters, inside the allowed 4 to 10.
            string name = Play.NewName();
            Assert.True(Example.Boot.LogIn(name));
            Assert.Equal(name, MyInfo.userName);
            Assert.Equal(2, MyInfo.GetActiveAvatar());
            UserInfo user = GameController.api.user;
            // A new player's header reads level 1, 100 gem, 1000 gold and 10 stone, in that order.
            Assert.Equal(new[] { name, "1", "100", "1000", "10" }, new[] { user.username.text, user.level.text, user.gem.text, user.gold.text, user.stone.text });
            // The header uses the avatar_icon image, while the login screen used the avatar path.
            Assert.EndsWith("/avatar_icon/2.png", user.avatar.url);
            int id = Play.ServerPlayer().Id;
            // Besides the main/ requests, a plain "login" is logged, and the game's sfsUserId must
            // equal the server's Id for this player.
            Assert.True(Play.Run(() => MyInfo.sfsUserId == id && Play.Server.Requests.Contains("login")));

            // The same device again: no name typed, straight to a token and the login.
            Play.Boot(device);
            // A home map controller appearing is the sign that the known device went straight in.
            Assert.True(Play.Run(() => GameController.api != null && GameController.api.homemap != null));
            // Take(4) pins down only the first four requests; anything sent later is not checked.
            Assert.Equal(new[] { "main/config", "main/check_user", "main/get_access_token", "main/login" }, Play.Server.Requests.Take(4));
            Assert.Equal(name, GameController.api.user.username.text);
        }

        [Fact]
        public void HomeAndHelp_FourPages_DoneUnlocksMenu_RefreshWhenFlagged()
        {
            // Home(false) leaves the "help" key unset, so home starts in its first-visit state.
            Play.Home(false);
            GameController gc = GameController.api;
            HomeMapController home = gc.homemap;
            Assert.True(Play.Run(() => home.arrow.activeSelf));
            // Before help is done, mail and world map do nothing: after 60 frames there is still
            // no mail screen and no world map controller.
            home.ShowMail();
            home.WorldMap();
            Play.Frames(60);
            Assert.Null(Play.Find<MailController>());
            Assert.Null(gc.worldmapController);

            home.ShowHelp();
            Play.Frames(1);
            HelpController help = gc.help.GetComponent<HelpController>();
            // PreviousHelp on page 1 stays on page 1, still without Done.
            help.PreviousHelp();
            Assert.True(help.help1.activeSelf && !help.doneBtn.activeSelf);
            // Four NextHelp calls from page 1 end on page 4, so the call past the last page does
            // nothing. Done shows only on page 4.
            help.NextHelp();
            help.NextHelp();
            help.NextHelp();
            help.NextHelp();
            Assert.True(help.help4.activeSelf && !help.help3.activeSelf && help.doneBtn.activeSelf);
            // Going back to page 3 hides Done again.
            help.PreviousHelp();
            Assert.True(help.help3.activeSelf && !help.help4.activeSelf && !help.doneBtn.activeSelf);
            help.NextHelp();
            help.Done();
            Play.Frames(1);
            // gc.help is compared with == rather than Assert.Null because Unity's overloaded
            // equality counts a destroyed object as null.
            Assert.True(gc.help == null);
            // Home(true) sets this same key so that other tests skip help.
            Assert.True(PlayerPrefs.HasKey("help"));
            Assert.Equal(-657f, home.arrow.GetComponent<TweenPosition>().to.x);
            // With help done, mail now opens.
            home.ShowMail();
            Assert.True(Play.Run(() => Play.Find<MailController>() != null));

            // The server's copy is changed directly, and needRefresh asks home to fetch it again
            // when it is shown.
            Play.ServerPlayer().Gold = 4321;
            Play.ServerPlayer().IsStarter = true;
            MyInfo.needRefresh = true;
            // Hiding and reshowing home is what triggers the refresh. Run waits for the round
            // trip, after which gold reads 4321, the flag is cleared and, with IsStarter set, the
            // starter package is hidden.
            home.Show(false);
            home.Show(true);
            Assert.True(Play.Run(() => MyInfo.gold == 4321));
            Assert.Equal("4321", gc.user.gold.text);
            Assert.False(MyInfo.needRefresh);
            Assert.False(home.starterPackage.activeSelf);
        }

        [Fact]
        public void Profile_Details_Sound_ActiveAvatarWithPaging()
        {
            Play.Home();
            // A new player owns one avatar: seven more (as bought in the shop) make a second page.
            for (int id = 3; id <= 9; id++)
            {
                // Both the server's list and MyInfo get each avatar, so they agree without a
                // refresh.
                Play.ServerPlayer().Avatars.Add(id);
                MyInfo.AddAvatar(id);
            }
            // 150 exp gives level 2 with 300 needed, so the bar fills 150 / 300 = 0.5.
            MyInfo.ReceiveExp(150);
            GameController.api.homemap.ShowUserDetail();
            UserDetail detail = GameController.api.user.userDetail;
            Assert.True(detail.gameObject.activeSelf);
            Assert.Equal("2", detail.level.text);
            Assert.Equal("150/300", detail.exp.text);
            Assert.Equal(0.5f, detail.fullExp.fillAmount);

            Assert.Equal("soundon", detail.sound.normalSprite);
            // Sound toggles: the first call turns it off and sets the volume to 0, the second sets
            // it back to 1.
            detail.Sound();
            Assert.Equal("soundoff", detail.sound.normalSprite);
            Assert.Equal(0f, AudioListener.volume);
            detail.Sound();
            Assert.Equal(1f, AudioListener.volume);

            detail.ShowAvatar();
            AvatarOption option = detail.avatars.GetComponent<AvatarOption>();
            // Avatar 1 plus 3 to 9 makes eight; six slots per page gives pages of 6 and 2, hence
            // "1/2". The first slot, avatar 1, is marked active.
            Assert.Equal("1/2", option.page.text);
            Assert.Equal(new[] { 1, 3, 4, 5, 6, 7 }, option.slots.Select(s => s.id));
            Assert.Equal("avatarslotactive", option.slots[0].background.spriteName);
            // Two Next calls still end on page 2, so Next stops at the last page. Only two slots
            // stay visible, holding 8 and 9.
            option.Next();
            option.Next();
            Assert.Equal("2/2", option.page.text);
            Assert.Equal(2, option.slots.Count(s => s.gameObject.activeSelf));
            // On page 2, slots[1] holds avatar 9. Clicking it sends main/active_avatar, and once
            // the answer arrives MyInfo, the server, the detail and the header all show 9.
            option.slots[1].SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            Assert.Contains("main/active_avatar", Play.Server.Requests);
            Assert.True(Play.Run(() => MyInfo.GetActiveAvatar() == 9));
            Assert.Equal(9, Play.ServerPlayer().ActiveAvatar);
            Assert.EndsWith("/avatar/9.png", detail.avatar.url);
            Assert.EndsWith("/avatar_icon/9.png", GameController.api.user.avatar.url);
            option.Previous();
            Assert.Equal("1/2", option.page.text);
        }

        [Fact]
        public void WorldMap_UnlockArrowsWorlds_Nodes_Tap_ComingSoon()
        {
            Play.Home();
            // Node 1 cleared: node 2 is next, node 3 locked, map 2 (from node 4) locked.
            MyInfo.currentNode = 1;
            WorldmapController world = OpenWorld();
            // Indexes 0 and 1 of locks and arrow belong to maps 1 and 2, as the currentNode = 3
            // case further down flips both.
            Assert.False(world.locks[0].activeSelf);
            Assert.True(world.locks[1].activeSelf);
            Assert.True(world.arrow[0].activeSelf && !world.arrow[1].activeSelf);
            Assert.True(world.worldmap1.activeSelf && !world.preBtn.activeSelf && world.nextBtn.activeSelf);
            // Pre and next buttons show only where a neighbouring world exists.
            world.NextMap();
            Assert.True(world.worldmap2.activeSelf && !world.worldmap1.activeSelf && world.preBtn.activeSelf && !world.nextBtn.activeSelf);
            world.PreMap();
            Assert.True(world.worldmap1.activeSelf);

            // Clicking the locked map 2 opens nothing, even after 60 frames.
            Play.Click("2", world.OpenMap);
            Play.Frames(60);
            Assert.Null(world.currentMap);
            MapController map = OpenMap(world);
            Assert.False(world.worldmapContainer.activeSelf);
            Transform node1 = map.transform.Find("Node1"), node2 = map.transform.Find("Node2"), node3 = map.transform.Find("Node3");
            // The cleared node 1 shows a white texture. The next node 2 has no texture but a
            // monster clip that loads over frames. The locked node 3 is blacked out and its
            // collider is off.
            Assert.Equal(Color.white, node1.Find("texture").GetComponent<UITexture>().color);
            Assert.Null(node2.Find("texture"));
            Assert.True(Play.Run(() => node2.Find("Monster").GetComponentInChildren<GAF.Core.GAFMovieClip>() != null));
            Assert.Equal(Color.black, node3.Find("texture").GetComponent<UITexture>().color);
            Assert.True(node1.GetComponent<BoxCollider>().enabled && node2.GetComponent<BoxCollider>().enabled);
            Assert.False(node3.GetComponent<BoxCollider>().enabled);

            // Calling HuntBoss directly skips the disabled collider, so this shows the handler
            // itself refuses the locked node: it names a boss to beat first and opens no waiting
            // room.
            Play.Click("Node3", map.HuntBoss);
            Assert.Equal("You must conquer Ember", GameController.api.notice.content.text);
            Assert.Null(GameController.api.waitingGame);
            // Node 2 opens the waiting room over frames and hides the world map.
            Play.Click("Node2", map.HuntBoss);
            Assert.True(Play.Run(() => GameController.api.waitingGame != null));
            Assert.False(world.gameObject.activeSelf);
            GameController.api.waitingGame.Close();
            Assert.True(world.gameObject.activeSelf);
            // After the room closes, node 3 still has exactly one texture child.
            Assert.Single(node3.Cast<Transform>(), c => c.name == "texture");

            // The world map shown again reads the new progress: map 2 unlocks and the arrow moves
            // to map 2.
            MyInfo.currentNode = 3;
            world.CloseMap();
            Assert.True(world.worldmapContainer.activeSelf);
            Assert.False(world.locks[1].activeSelf);
            Assert.True(world.arrow[1].activeSelf && !world.arrow[0].activeSelf);
            Play.Click("2", world.OpenMap);
            // Opening map 2 now only gives this notice, and the loading overlay is hidden again.
            Assert.True(Play.Run(() => GameController.api.notice.content.text == "Comming Soon"));
            Assert.False(GameController.api.loading.activeSelf);
        }

        [Fact]
        public void WaitingRoom_MonsterVsBoss_Compare_Choose_Play()
        {
            Play.Home();
            // A second monster to choose (as a hunt's reward gives it).
            Play.ServerPlayer().Monsters["1"] = 1;
            MyInfo.addMonster("1");
            WaitingGame waiting = OpenNode("1");
            // Node 1's boss is Pebble, while the player fights with Sprout, the monster with id
            // "0" in the list.
            Assert.Equal("Pebble", waiting.bossName.text);
            Assert.Equal("2", waiting.bossBranch.spriteName);
            Assert.Equal("Sprout", waiting.monsterName.text);
            // The label is compared with the same GetBloodPoint call on the boss's monster info,
            // so the test does not depend on the number itself.
            Assert.Equal(Monster.GetMonsterInfo("1").GetBloodPoint(true, 1).ToString(), waiting.boss.bloodLabel.text);
            // ShowCompare toggles: the first call hides both sides, the second shows them again.
            waiting.ShowCompare();
            Assert.False(waiting.myPet.gameObject.activeSelf || waiting.boss.gameObject.activeSelf);
            waiting.ShowCompare();
            Assert.True(waiting.myPet.gameObject.activeSelf && waiting.boss.gameObject.activeSelf);

            waiting.ShowMonsterList();
            MonstersController list = Play.Find<MonstersController>();
            MonsterIcon[] icons = list.grid.GetComponentsInChildren<MonsterIcon>(true);
            Assert.Equal(new[] { "0", "1" }, icons.Select(i => i.id));
            // Clicking icon "1" and confirming makes Pebble the player's monster, records it as
            // MyInfo's boss monster, and the list closes one frame later.
            icons[1].SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            list.SelectMonster();
            Assert.Equal("Pebble", waiting.monsterName.text);
            Assert.Equal("1", MyInfo.GetBossMonster());
            Play.Frames(1);
            Assert.Null(Play.Find<MonstersController>());

            Play.Server.Requests.Clear();
            waiting.Play();
            // The log was cleared first, so Play sends exactly one request, "CB".
            Assert.Equal(new[] { "CB" }, Play.Server.Requests);
            Assert.True(Play.Run(() => Play.Find<VsController>() != null));
            // The waiting room is destroyed, which Unity's == reports as null.
            Assert.True(waiting == null);
            Assert.Equal(Play.ServerPlayer().ConquerId, MyInfo.conquerId);
            VsController vs = Play.Find<VsController>();
            Assert.Equal(MyInfo.userName, vs.leftUname.text);
            Assert.Equal("Pebble", vs.rightUname.text);
            // The left icon is the pet_icon of the chosen monster, 1.
            Assert.EndsWith("/pet_icon/1.png", vs.leftIcon.url);
        }

        [Fact]
        public void BossHunt_Board_Swaps_BossTurns_End_Rewards_BackToMap()
        {
            Play.Home();
            WaitingGame waiting = OpenNode("1");
            waiting.Play();
            Assert.True(Play.Run(() => Play.Find<VsController>() != null));
            Controller hunt = null;
            // Up to 1500 frames are allowed for the versus screen to give way to the hunt.
            Assert.True(Play.Run(() => (hunt = Play.Find<Controller>()) != null && Play.Find<VsController>() == null, 1500));
            DiamondController board = hunt.diamondController;
            Assert.True(Play.Run(() => board.isCanDrag && hunt.logic.isMyTurn, 1500));
            PieceController[] pieces = board.diamondContainer.GetComponentsInChildren<PieceController>(false);
            // A full 7 by 7 board holds 49 pieces.
            Assert.Equal(49, pieces.Length);
            HashSet<string> dealt = new HashSet<string>(OfflineServer.api.diamonds.Split(','));
            // The offline server deals "col#row#type" entries joined by commas, and every piece on
            // the board must be one of them.
            Assert.All(pieces, p => Assert.Contains(p.col + "#" + p.row + "#" + p.type, dealt));

            // A swap that makes no match bounces back and keeps the turn.
            PieceController[] bad = FindSwap(pieces, false);
            // The cells are noted before the swap so the bounce-back can be checked against them.
            int[] cells = { bad[0].row, bad[0].col, bad[1].row, bad[1].col };
            Drag(bad[0], bad[1]);
            // Input is closed as soon as the drag lands. Within 60 frames it opens again and the
            // turn stays with the player.
            Assert.False(board.isCanDrag);
            Assert.True(Play.Run(() => board.isCanDrag, 60));
            Assert.True(hunt.logic.isMyTurn);
            Assert.Equal(cells, new[] { bad[0].row, bad[0].col, bad[1].row, bad[1].col });

            // A legal swap by drag; the boss plays its turn and the turn comes back.
            List<string> turns = new List<string>();
            HashSet<string> combos = new HashSet<string>();
            PieceController[] good = FindSwap(pieces, true);
            Drag(good[0], good[1]);
            // Watch always returns true, so it can log every frame's state inside the condition.
            // The expected order is the player's move resolving with input shut, the boss's turn,
            // then the player's turn with input open.
            Assert.True(Play.Run(() => Watch(hunt, turns, combos) && turns.Contains("boss") && turns.Last() == "me+", 3000));
            Assert.Equal(new[] { "me", "boss", "me+" }, turns);
            Assert.Contains("Combo 1", combos);
            pieces = board.diamondContainer.GetComponentsInChildren<PieceController>(false);
            // 49 distinct cells and no run of three show the board was refilled and settled.
            Assert.Equal(49, pieces.Select(p => p.row * 7 + p.col).Distinct().Count());
            Assert.Equal(0, Run(Grid(pieces)));

            // The boss's 500 blood, healed by its own blood gems, takes many turns to wear down: cap it
            // at 1 in the offline server so that the next attack ends the hunt within bounded frames.
            // Then swap by two taps until it is over.
            Hashtable infos = (Hashtable)typeof(OfflineServer).GetField("playerInfos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OfflineServer.api);
            // The offline server's player table is private, so reflection reads it. The boss sits
            // under key -1.
            PlayerInfoOfflineServer boss = (PlayerInfoOfflineServer)infos[-1];
            boss.blood = boss.maxBlood = 1;
            Play.Server.Requests.Clear();
            // At most 12 moves are made. The loop stops early once the "CS" request is logged.
            for (int move = 0; move < 12 && !Play.Server.Requests.Contains("CS"); move++)
            {
                Assert.True(Play.Run(() => board.isCanDrag && hunt.logic.isMyTurn || Play.Server.Requests.Contains("CS"), 3000));
                if (!Play.Server.Requests.Contains("CS"))
                {
                    good = FindSwap(board.diamondContainer.GetComponentsInChildren<PieceController>(false), true);
                    Tap(good[0]);
                    Tap(good[1]);
                    // This wait's result is not asserted; it only lets the move resolve before the
                    // next round.
                    Play.Run(() => !hunt.logic.isMyTurn || Play.Server.Requests.Contains("CS"), 3000);
                }
            }
            Assert.True(Play.Run(() => hunt.resultPanel.gameObject.activeSelf, 600));
            Assert.Equal(1, hunt.logic.winteam);
            Assert.True(hunt.resultPanel.winbg.activeSelf);
            // The win pays 100 gold, 1 stone and 50 exp. That turns the starting 1000 gold and 10
            // stone into 1100 and 11, node 1 becomes current, and the server's copy agrees.
            Assert.Equal(new[] { "x100", "x1", "x50" }, new[] { hunt.resultPanel.gold.text, hunt.resultPanel.stone.text, hunt.resultPanel.exp.text });
            Assert.Equal(new[] { 1100, 11, 1, 50 }, new[] { MyInfo.gold, MyInfo.stone, MyInfo.currentNode, (int)MyInfo.exp });
            Assert.Equal("1100", GameController.api.user.gold.text);
            Assert.Equal(new[] { 1100, 11, 50, 1 }, new[] { Play.ServerPlayer().Gold, Play.ServerPlayer().Stone, Play.ServerPlayer().Exp, Play.ServerPlayer().CurrentNode });

            // Two frames after Close the hunt is gone and the world map is back with node 2 now
            // open.
            hunt.Close();
            Play.Frames(2);
            Assert.Null(Play.Find<Controller>());
            WorldmapController world = GameController.api.worldmapController;
            Assert.True(world.gameObject.activeSelf && GameController.api.fixedContent.activeSelf);
            Assert.True(world.currentMap.transform.Find("Node2").GetComponent<BoxCollider>().enabled);
        }

        // ---- a player's moves ----

        static WorldmapController OpenWorld()
        {
            GameController.api.homemap.WorldMap();
            // One extra frame follows before the controller is handed back.
            Assert.True(Play.Run(() => GameController.api.worldmapController != null && GameController.api.worldmapController.gameObject.activeSelf));
            Play.Frames(1);
            return GameController.api.worldmapController;
        }

        static MapController OpenMap(WorldmapController world)
        {
            // The map is always map 1.
            Play.Click("1", world.OpenMap);
            Assert.True(Play.Run(() => world.currentMap != null));
            return world.currentMap;
        }

        static WaitingGame OpenNode(string node)
        {
            MapController map = OpenMap(OpenWorld());
            // HuntBoss reads the node from the name Click gives the button, "Node" plus the id.
            Play.Click("Node" + node, map.HuntBoss);
            Assert.True(Play.Run(() => GameController.api.waitingGame != null));
            Play.Frames(1);
            return GameController.api.waitingGame;
        }

        /// <summary>Notes whose turn it is and whether the board takes input, at each change, and the combos shown.</summary>
        static bool Watch(Controller hunt, List<string> turns, HashSet<string> combos)
        {
            PlayerInfo active = hunt.logic.activePlayer;
            // The label is "me" or "boss" by comparing the active player's userid with sfsUserId,
            // plus "+" while the board takes drags. For example, "me+" means it is the player's
            // turn with input open.
            string turn = (active.userid == MyInfo.sfsUserId ? "me" : "boss") + (hunt.diamondController.isCanDrag ? "+" : "");
            // Only changes are appended, so a state that lasts many frames is logged once.
            if (turns.Count == 0 || turns[turns.Count - 1] != turn)
            {
                turns.Add(turn);
            }
            if (hunt.diamondController.Combo.gameObject.activeSelf)
            {
                combos.Add(hunt.diamondController.Combo.text);
            }
            // Always true, so Run's condition depends only on the turns checked after it.
            return true;
        }

        static void Drag(PieceController a, PieceController b)
        {
            a.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
            // FindSwap only pairs a piece with its right or lower neighbour. (5,0) drags right and
            // (0,-5) drags down on screen.
            a.SendMessage("OnDrag", b.col > a.col ? new Vector2(5, 0) : new Vector2(0, -5), SendMessageOptions.RequireReceiver);
            a.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
        }

        static void Tap(PieceController p)
        {
            // A press and release with no drag selects a piece; two taps on neighbours swap them.
            p.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
            p.SendMessage("OnPress", false, SendMessageOptions.RequireReceiver);
        }

        /// <summary>
        /// A pair of neighbours (right or below) of other types whose swap makes no match, or makes
        /// one, a run of attack gems (sword 2, wand 4) when the board offers it.
        /// </summary>
        static PieceController[] FindSwap(PieceController[] pieces, bool match)
        {
            // Swaps are tried on a copy, so the pieces themselves never move.
            int[,] t = Grid(pieces);
            PieceController[] found = null;
            foreach (PieceController a in pieces)
            {
                // Only right and lower neighbours of a different type are tried, so each pair is
                // tested once and no swap is a no-op.
                foreach (PieceController b in pieces.Where(b => b.type != a.type && (b.row == a.row && b.col == a.col + 1 || b.col == a.col && b.row == a.row + 1)))
                {
                    // Swap, test, then put both types back, so the grid keeps matching the board
                    // for the next pair.
                    t[a.row, a.col] = b.type;
                    t[b.row, b.col] = a.type;
                    int run = Run(t);
                    t[a.row, a.col] = a.type;
                    t[b.row, b.col] = b.type;
                    // With match set, the first pair that makes a run is kept as a fallback, and a
                    // pair making a run of type 2 or 4 replaces it and returns at once. Without
                    // match, the first pair that makes no run is returned. Example: a first swap
                    // giving type 3 is kept, and a later one giving 4 wins.
                    if ((run > 0) == match && (found == null || run == 2 || run == 4))
                    {
                        found = new[] { a, b };
                        if (!match || run == 2 || run == 4)
                        {
                            return found;
                        }
                    }
                }
            }
            // Null when no pair fits.
            return found;
        }

        static int[,] Grid(PieceController[] pieces)
        {
            // Indexed [row, col]; a cell no piece covers stays 0.
            int[,] t = new int[7, 7];
            foreach (PieceController p in pieces)
            {
                t[p.row, p.col] = p.type;
            }
            return t;
        }

        /// <summary>The gem type of a run of three on the board, or 0.</summary>
        static int Run(int[,] t)
        {
            for (int r = 0; r < 7; r++)
            {
                for (int c = 0; c < 7; c++)
                {
                    // c < 5 and r < 5 keep c + 2 and r + 2 within index 6. Cells are scanned row
                    // by row, and the type of the first run found is returned, e.g. 4 for three 4s
                    // at row 0, columns 2 to 4.
                    if (c < 5 && t[r, c] == t[r, c + 1] && t[r, c] == t[r, c + 2] || r < 5 && t[r, c] == t[r + 1, c] && t[r, c] == t[r + 2, c])
                    {
                        return t[r, c];
                    }
                }
            }
            return 0;
        }
    }
}
