// The gem shop, the avatar shop, the starter package, free gold, the asset check,
// the server's messages and the monster clips from asset bundles, driven the way a player drives them.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GAF.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ShopAndAssetTests
    {
        [Fact]
        public void GemShopListsInAppItemsRefusesUnpaidAndCardAndOpensSms()
        {
            Play.Home();
            // The payment version is set before the shop opens, and the card and SMS buttons are
            // checked right after, so the shop reads it when it opens.
            GameController.api.payment = GameController.PaymentVersion.VIETNAM;
            GameController.api.homemap.OpenShop();
            Play.Frames(2);
            Shop shop = Play.Find<Shop>();
            // Passing false returns only active items, so hidden grid entries are not counted; the
            // prices come back in grid order.
            GooglePlayItem[] inapp = shop.inappgrid.GetComponentsInChildren<GooglePlayItem>(false);
            Assert.Equal(new[] { "$0.99", "$4.99" }, inapp.Select(i => i.price.text));
            Assert.Equal("100 Gems", inapp[0].qty.text);
            Assert.True(shop.cardBtn.gameObject.activeSelf && shop.smsBtn.gameObject.activeSelf);
            // An in-app item bought without paying sends no payment request: the only "payment/"
            // request seen at the end is the card charge.
            inapp[0].Buy();

            shop.ShowCard();
            Assert.True(shop.cardPanel.activeInHierarchy && !shop.inappgrid.gameObject.activeInHierarchy);
            Assert.Equal("Card 10,000 VND", shop.cardGrid.transform.Find("CardRatioRow1/Price").GetComponent<UILabel>().text);
            // The card charge sends "payment/cardcharging" but grants nothing: the gem count is
            // still 100 and no "bought" notice shows.
            shop.pin.value = "123456789012";
            shop.serial.value = "98765432101";
            shop.SubmitCard();
            Play.Frames(3);
            Assert.Equal(new[] { "payment/cardcharging" }, Play.Server.Requests.Where(r => r.StartsWith("payment/")));
            Assert.Equal(100, MyInfo.gem);
            Assert.DoesNotContain("bought", GameController.api.notice.content.text);

            shop.ShowSms();
            shop.SelectedVinaphone();
            GooglePlayItem[] sms = shop.smsgrid.GetComponentsInChildren<GooglePlayItem>(false);
            Assert.Equal("15,000 VND", sms[1].price.text);
            // Buying by SMS prints an OpenURL line with short code 9029 and a body of the item
            // code and the user name; "%20" is the encoded space and "\n" ends the printed line.
            Assert.Contains("OpenURL sms:9029?&body=GEM15%20" + MyInfo.userName + "\n", Output(sms[1].Buy));
            shop.ShowCard();
            // Switching to the card panel hides both the SMS grid and the in-app grid.
            Assert.False(shop.smsgrid.gameObject.activeInHierarchy || shop.inappgrid.gameObject.activeInHierarchy);
        }

        [Fact]
        public void AvatarShopPagesSelectsAndBuysWithOwnedMarks()
        {
            Play.Home();
            GameController.api.homemap.OpenShopAvatar();
            Play.Frames(2);
            ShopAvatar shop = Play.Find<ShopAvatar>();
            Notice notice = GameController.api.notice;
            // The avatar list spans two pages; BuyAvatar with no slot tapped only sets a notice.
            Assert.Equal("1/2", shop.page.text);
            shop.BuyAvatar();
            Assert.Equal("You have not chosen any avatar yet!", notice.content.text);

            shop.Next();
            Assert.Equal("2/2", shop.page.text);
            // The second page has one active slot, avatar 9, which costs more gems than the player
            // has.
            Assert.Equal(new[] { 9 }, shop.slots.Where(s => s.gameObject.activeSelf).Select(s => s.id));
            Tap(shop.slots[0]);
            shop.BuyAvatar();
            Assert.Equal("Sorry, you don't have enough gem!", notice.content.text);

            shop.Previous();
            AvatarSlot slot = shop.slots[0];
            Assert.Equal("1/2", shop.page.text);
            // Going back shows avatar 3 first, not yet owned; tapping it switches its background
            // sprite to the selected one.
            Assert.Equal(3, slot.id);
            Assert.False(slot.owned.activeSelf);
            Tap(slot);
            Assert.Equal("selectedavatar", slot.background.spriteName);
            shop.BuyAvatar();
            // The owned mark appears only once the server has answered, so the test polls; the gem
            // label then reads 50 and both MyInfo and the server side list avatar 3.
            Assert.True(Play.Run(() => slot.owned.activeSelf, 30));
            Assert.Equal("Successfully, you have a new avatar!", notice.content.text);
            Assert.Equal("50", GameController.api.user.gem.text);
            Assert.True(MyInfo.HasAvatar(3));
            Assert.Contains(3, Play.ServerPlayer().Avatars);
            // Exactly one "main/buy_avatar" request, so the refused purchase on page two never
            // reached the server.
            Assert.Equal(1, Play.Server.Requests.Count(r => r == "main/buy_avatar"));
            shop.Close();
            // AvatarSlot.onClick is static: after Close no handler may still target this shop, or
            // a closed shop would keep reacting to later slot taps.
            Assert.True(AvatarSlot.onClick == null || !AvatarSlot.onClick.GetInvocationList().Any(d => d.Target == (object)shop));
        }

        [Fact]
        public void StarterPackageByGenderUnpaidInAppCardFailsAndSms()
        {
            Play.Home();
            GameController.api.payment = GameController.PaymentVersion.VIETNAM;
            GameController.api.homemap.ShowStarterPackage();
            Play.Frames(2);
            StarterPackage starter = Play.Find<StarterPackage>();
            // The package opens on the gender choice; the package info shows only after a gender
            // is picked.
            Assert.True(starter.genderOpion.activeSelf && !starter.packageInfo.activeSelf && starter.cardBtn.activeSelf);
            Assert.Equal("100 5000 10 500", string.Join(" ", starter.gemQty.text, starter.goldQty.text, starter.stoneQty.text, starter.expQty.text));
            starter.ChooseBoy();
            Assert.True(starter.packageInfo.activeSelf && !starter.genderOpion.activeSelf);
            // Choosing the boy sets the package avatar to image 19.
            Assert.Equal("http://game.example:8081/images/avatar/19.png", starter.avatar.url);

            // The unpaid in-app purchase sends no payment request; the card purchase sends
            // "payment/cardstartercharging", which fails, leaving isStarter false.
            starter.BuyInapp();
            starter.BuyCard();
            Assert.True(starter.cardPayment.activeSelf);
            starter.pin.value = "123456789012";
            starter.serial.value = "98765432101";
            starter.BuyPackageByCard();
            Assert.True(Play.Run(() => GameController.api.notice.gameObject.activeSelf, 30));
            Assert.Equal("Buy Starter Package Fail", GameController.api.notice.content.text);
            Assert.Equal(new[] { "payment/cardstartercharging" }, Play.Server.Requests.Where(r => r.StartsWith("payment/")));
            Assert.False(MyInfo.isStarter);

            // The SMS body ends in "starterboy_" and the user name because the boy was chosen
            // earlier in this test.
            Assert.Contains("OpenURL sms:9029?&body=MW%2050000%20COC%20NAP%20starterboy_" + MyInfo.userName + "\n", Output(starter.BuySms));
            starter.Close();
            // Closing the package flags MyInfo for a refresh.
            Assert.True(MyInfo.needRefresh);
        }

        [Fact]
        public void FreeGoldRewardsAWatchedVideoThenCountsDown()
        {
            Play.Home();
            GameController.api.homemap.ShowRewardVideo();
            FreeGoldController free = null;
            Assert.True(Play.Run(() => (free = Play.Find<FreeGoldController>()) != null && free.viewLabel.text == "Earn Gold", 30));
            free.ShowVideoAds();
            // After the video the gold rises to 1100 in MyInfo, in the top bar and on the server
            // side at once.
            Assert.True(Play.Run(() => MyInfo.gold == 1100, 30));
            Assert.Equal("Congratulations, you get 100 gold for this video", GameController.api.notice.content.text);
            Assert.Equal("1100", GameController.api.user.gold.text);
            Assert.Equal(1100, Play.ServerPlayer().Gold);
            free.Close();

            GameController.api.homemap.ShowRewardVideo();
            // Reopened within the wait, the label shows a countdown under five minutes instead of
            // "Earn Gold".
            Assert.True(Play.Run(() => (free = Play.Find<FreeGoldController>()) != null && free.viewLabel.text.StartsWith("04:5"), 30));
            double left = Seconds(free.viewLabel.text);
            Play.Frames(35);
            // Thirty-five frames later the countdown reads exactly one second less.
            Assert.Equal(left - 1, Seconds(free.viewLabel.text));
            free.ShowVideoAds();
            Play.Frames(3);
            // A second video during the countdown sends no new "main/rewardvideo" request and pays
            // nothing.
            Assert.Equal(1, Play.Server.Requests.Count(r => r == "main/rewardvideo"));
            Assert.Equal(1100, MyInfo.gold);
        }

        [Fact]
        public void AssetCheckDownloadsTheListedFilesOnceWithProgress()
        {
            // A new device id makes the first boot find nothing downloaded, so every listed file
            // is fetched.
            string device = "device-" + Guid.NewGuid().ToString("N");
            Play.Boot(device);
            AssetsHelper assets = Play.Find<AssetsHelper>();
            // The trailing space is part of the expected text and must match exactly.
            Assert.True(Play.Run(() => assets.NotifyText.text == "Download completed, load game now ", 300));
            Assert.Equal("100%", assets.PercentLabel.text);
            string served = Path.Combine(AppContext.BaseDirectory, "data", "assets");
            // data.txt is the file list and is left out; every other served file must arrive with
            // the same text under persistentDataPath/assets.
            string[] files = Directory.GetFiles(served, "*", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != "data.txt").ToArray();
            Assert.NotEmpty(files);
            foreach (string file in files)
            {
                string local = Path.Combine(Application.persistentDataPath, "assets", Path.GetRelativePath(served, file));
                Assert.Equal(File.ReadAllText(file), File.ReadAllText(local));
            }

            // A second boot on the same device finds everything present: a check with 0%
            // downloaded.
            Play.Boot(device);
            assets = Play.Find<AssetsHelper>();
            Assert.True(Play.Run(() => assets.NotifyText.text == "Checking completed, load game now", 60));
            Assert.Equal("0%", assets.PercentLabel.text);

            // The list server is down: the local list stands.
            Play.Boot(device);
            assets = Play.Find<AssetsHelper>();
            // With the list server unreachable for the first frames, the check still completes
            // from the local list.
            Offline(() => Play.Frames(3));
            Assert.Equal("Checking completed, load game now", assets.NotifyText.text);

            // No local list, the files already there: each still counts and the next one follows.
            File.Delete(Path.Combine(Application.persistentDataPath, "data.txt"));
            Play.Boot(device);
            assets = Play.Find<AssetsHelper>();
            Assert.True(Play.Run(() => assets.NotifyText.text == "Download completed, load game now ", 300));
            Assert.Equal("100%", assets.PercentLabel.text);

            // The first download fails: the next one is still fetched.
            Play.Boot();
            Play.Frames(1);
            // One offline frame makes the first download, the localization file, fail, while the
            // store item file after it still arrives.
            Offline(() => Play.Frames(1));
            Play.Frames(3);
            string folder = Path.Combine(Application.persistentDataPath, "assets");
            Assert.False(File.Exists(Path.Combine(folder, "Localization", "Localization.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "StoreItem", "storeItem.txt")));

            // The connection drops after the first file: once it is back, the rest is fetched.
            Play.Boot();
            assets = Play.Find<AssetsHelper>();
            Play.Frames(2);
            // Ninety offline frames drop the connection after the first file; once the hosts are
            // restored the download resumes and finishes.
            Offline(() => Play.Frames(90));
            Assert.True(Play.Run(() => assets.NotifyText.text == "Download completed, load game now ", 300));
            Assert.Equal("100%", assets.PercentLabel.text);
        }

        /// <summary>Runs the action with the asset server and the reachability check out of reach.</summary>
        static void Offline(Action action)
        {
            // The current host mappings are kept so the finally block can restore them exactly,
            // even if the action throws.
            string hosts = Environment.GetEnvironmentVariable("GAME_HOSTS");
            try
            {
                // The asset server and the reachability host are mapped to port 1 on loopback,
                // where no connection succeeds; the existing mappings follow unchanged.
                Environment.SetEnvironmentVariable("GAME_HOSTS", "assets-server.example=127.0.0.1:1;google.com=127.0.0.1:1;" + hosts);
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_HOSTS", hosts);
            }
        }

        [Fact]
        public void AdminBroadcastShowsABannerAndALostConnectionLogsInAgain()
        {
            string name = Play.Home();
            GameController first = GameController.api;
            Broadcast banner = Play.Find<Broadcast>();
            Play.Server.SendAdmin("Double gold today");
            // The admin message arrives over the network, so Wait runs frames in real time rather
            // than a fixed count.
            Assert.True(Wait(() => banner.message.text == "Double gold today"));
            Assert.True(banner.container.activeSelf);
            // Sixteen seconds' worth of frames at 30 per second; by then the banner has hidden
            // itself.
            Play.Frames(16 * 30);
            Assert.False(banner.container.activeSelf);

            Play.Server.DropClients();
            Assert.True(Wait(() => first.notice.gameObject.activeSelf));
            Assert.Equal("Lost connection from server, please try to login again!", first.notice.content.text);
            // The request log is cleared so the assertions below see only the login that follows
            // the lost connection.
            Play.Server.Requests.Clear();
            first.notice.Confirm();
            // Confirming the notice reboots into a new GameController, logged in under the same
            // name with the home map shown.
            Assert.True(Play.Run(() => (object)GameController.api != first && GameController.api.homemap != null
                && GameController.api.homemap.gameObject.activeInHierarchy, 600));
            Assert.Equal(name, GameController.api.user.username.text);
            Assert.True(Wait(() => Play.Server.Requests.Contains("login")));
            Assert.Contains("main/login", Play.Server.Requests);
            // The reboot leaves a single Broadcast in the scene, not one per login.
            Assert.Single(UnityHost.SceneObjects(), g => g.GetComponent<Broadcast>() != null);
        }

        [Fact]
        public void MonsterClipsLoadFromAssetBundles()
        {
            Play.Home();
            GameController.api.ShowWaitingGame("1");
            WaitingGame room = GameController.api.waitingGame;
            Assert.True(Play.Run(() => room.petmovieright.GetComponent<GAFMovieClip>() != null, 60));
            // Both pets in the waiting room load their clips from bundles; their assets are named
            // "0" and "1".
            Assert.Equal(new[] { "0", "1" }, new[] { room.petmovieleft, room.petmovieright }.Select(p => p.GetComponent<GAFMovieClip>().asset.name));
            foreach (LoadGafFromBundle pet in new[] { room.petmovieleft, room.petmovieright })
            {
                GAFMovieClip clip = pet.GetComponent<GAFMovieClip>();
                // Each loaded clip is set to sprite layer 10 and starts on the "normal" sequence.
                Assert.Equal(10, clip.settings.spriteLayerValue);
                Assert.Equal("normal", clip.currentSequence.name);
            }

            // A bare LoadAssetBundle on a new object loads clip "0" as a child, playing "normal".
            GameObject holder = new GameObject("bundle");
            holder.AddComponent<LoadAssetBundle>();
            GAFMovieClip loaded = null;
            Assert.True(Play.Run(() => (loaded = holder.GetComponentInChildren<GAFMovieClip>()) != null, 30));
            Assert.Equal("normal", loaded.currentSequence.name);
            Assert.Equal("0", loaded.asset.name);
        }

        /// <summary>A tap on a widget: NGUI sends it OnClick.</summary>
        static void Tap(Component widget)
        {
            // RequireReceiver makes a widget with no OnClick handler get reported instead of the
            // tap being silently lost.
            widget.gameObject.SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
        }

        /// <summary>What the game prints while the action runs (the engine stand-in prints OpenURL there).</summary>
        static string Output(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is redirected only for the action and restored in finally, so a
            // throwing action cannot leave it captured.
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        static double Seconds(string mmss)
        {
            // The label must be exactly two-digit minutes, a colon and two-digit seconds, or
            // ParseExact throws.
            return TimeSpan.ParseExact(mmss, @"mm\:ss", null).TotalSeconds;
        }

        /// <summary>Runs frames in real time, at most 2 s, until a network event has taken effect.</summary>
        static bool Wait(Func<bool> until)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            // Each pass steps the host one frame and sleeps 1 ms so network events can land; the
            // loop gives up after 2000 ms.
            while (!until() && watch.ElapsedMilliseconds < 2000)
            {
                UnityHost.Step();
                Thread.Sleep(1);
            }
            // The condition is checked once more, so a change in the last step still counts as
            // success.
            return until();
        }
    }
}
