// The example host: the part the Unity engine and the game's scenes play. It starts the stand-in
// server, fills the asset table with the prefabs the game loads (root script plus blank placeholders
// for its scene references and the few inspector values a script needs), stands the boot objects up
// and runs frames. The tests reuse it.
using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Example
{
    public static class Boot
    {
        /// <summary>
        /// Created by the first Start and kept for every later Start, which rebuilds only the
        /// engine side; Program stops it before exiting.
        /// </summary>
        public static StandInServer Server;

        /// <summary>The game's own scripts that stand as parts of a screen; references to the others are the game's to set.</summary>
        static readonly Type[] Parts =
        {
            typeof(DownloadTexture), typeof(LoadGafFromBundle), typeof(UserDetail), typeof(HeroController), typeof(ResultController),
            typeof(WinPocoEffect), typeof(DiamondController), typeof(ArenaDiamondController), typeof(PlayerInfoController), typeof(MonsterInfo)
        };

        /// <summary>A fresh boot: a clean engine, the asset table, and scene 0 stood up.</summary>
        public static void Start()
        {
            // A repeated Start reuses the running server instead of starting a second one.
            if (Server == null)
            {
                Server = StandInServer.Start();
            }
            UnityHost.Reset();
            FillAssets();
            // Every scene load, whatever scene is asked for, rebuilds the same boot objects; the
            // scene argument is not read.
            UnityHost.SceneLoader = scene => StandUpScene();
            // The banner survives scene loads (DontDestroyOnLoad), so it is stood up once, here.
            GameObject banner = new GameObject("Broadcast");
            // Unity puts off Awake for components added to an inactive object until it is
            // activated, so the banner is switched back on only after Fill has given Broadcast its
            // references.
            banner.SetActive(false);
            banner.tag = "Broadcast";
            Fill(banner.AddComponent<Broadcast>(), 0);
            banner.SetActive(true);
            StandUpScene();
        }

        /// <summary>Scene 0: the boot objects with blank placeholders for their scene references.</summary>
        public static void StandUpScene()
        {
            // The root holds the three containers the GameController is wired to; loading starts
            // hidden.
            GameObject root = new GameObject("UI Root");
            GameObject container = Child(root, "container");
            GameObject fixedContent = Child(root, "fixedContent");
            GameObject loading = Child(root, "loading");
            loading.SetActive(false);

            GameObject gcObj = new GameObject("GameController");
            // Kept inactive until every reference and sibling component below is in place, and
            // activated last, so the game's scripts wake up with a complete scene.
            gcObj.SetActive(false);
            GameController gc = gcObj.AddComponent<GameController>();
            gcObj.AddComponent<GameService>();
            gcObj.AddComponent<GameConfig>();
            gcObj.AddComponent<AdsManager>();
            gc.container = container;
            gc.fixedContent = fixedContent;
            gc.loading = loading;
            // Placeholder creates a named child and fills its public fields, which is why
            // login.inputUserName and user.userDetail already exist when read below.
            gc.login = Placeholder<LoginController>(root, "login");
            gc.user = Placeholder<UserInfo>(fixedContent, "user");
            gc.notice = Placeholder<Notice>(root, "notice");
            gc.notice.gameObject.SetActive(false);
            // Starts hidden; LogIn reads its activeSelf to tell whether the game is asking for a
            // name.
            gc.login.inputUserName.SetActive(false);
            // UserDetail is listed in Parts, so Fill gave the user placeholder a filled UserDetail
            // child, including its avatars GameObject.
            UserDetail detail = gc.user.userDetail;
            detail.gameObject.SetActive(false);
            detail.avatars.SetActive(false);
            // AvatarOption is not created by Fill here, so it is added by hand with six slots,
            // slot1 to slot6, while its object is still inactive.
            AvatarOption avatars = detail.avatars.AddComponent<AvatarOption>();
            Fill(avatars, 0);
            avatars.slots = List<AvatarSlot>(detail.avatars, "slot", 6);

            GameObject assets = new GameObject("AssetsHelper");
            assets.SetActive(false);
            Fill(assets.AddComponent<AssetsHelper>(), 0);
            assets.SetActive(true);
            // Activated after AssetsHelper, so both are fully wired when the GameController's
            // scripts start.
            gcObj.SetActive(true);
        }

        /// <summary>Runs frames until the home screen shows; a new device types the name first.</summary>
        public static bool LogIn(string userName)
        {
            // Waits for either outcome of the login flow: the home map existing, or the name input
            // shown. api is checked first so the condition never reads through it while it is
            // null. The result of this wait is not used; the second wait gives the return value.
            UnityHost.RunUntil(() => GameController.api != null && (GameController.api.homemap != null || GameController.api.login.inputUserName.activeSelf), 600);
            GameController gc = GameController.api;
            if (gc.homemap == null && gc.login.inputUserName.activeSelf)
            {
                gc.login.username.value = userName;
                gc.login.InputUsername();
            }
            // True only once the home map is active in the hierarchy; Program turns this into exit
            // code 0 or 1.
            return UnityHost.RunUntil(() => gc.homemap != null && gc.homemap.gameObject.activeInHierarchy, 600);
        }

        // ---- the asset table ----

        public static void FillAssets()
        {
            // Each Prefab call registers a filled prefab under its full path in UnityHost.Assets;
            // the object itself is named after the last path segment, so "Prefabs/Home/HomeMapVn"
            // gives an object named HomeMapVn.
            Prefab<VsController>("Prefabs/Game/Vs");
            Prefab<HomeMapController>("Prefabs/Home/HomeMap");
            Prefab<HomeMapController>("Prefabs/Home/HomeMapVn");
            Prefab<HelpController>("Prefabs/Home/Help");
            ShopAvatar shopAvatar = Prefab<ShopAvatar>("Prefabs/ShopAvatar/ShopAvatar");
            // Fill leaves lists alone, so the six slots are made here.
            shopAvatar.slots = List<AvatarSlot>(shopAvatar.gameObject, "slot", 6);
            Prefab<LuckySpinController>("Prefabs/Lucky/Lucky").itemAngles = new float[] { 0, 45, 90, 135, 180, 225, 270, 315 };
            UpgradeController upgrade = Prefab<UpgradeController>("Prefabs/Upgrade/Upgrade");
            // Monsters builds a new, unregistered prefab on each call, so each screen gets its
            // own.
            upgrade.monsterPrefab = Monsters();
            // These objects were created by Fill and start hidden.
            upgrade.upgradeEff.gameObject.SetActive(false);
            upgrade.upgradeSuccess.gameObject.SetActive(false);
            upgrade.upgradeFail.gameObject.SetActive(false);
            TopController top = Prefab<TopController>("Prefabs/Top/Top");
            // Five rows, PlayerTopInfo1 to PlayerTopInfo5, each with Username and Power labels and
            // a Monster/Texture DownloadTexture, which AddPlaceholder pairs with a UITexture.
            for (int i = 1; i <= 5; i++)
            {
                GameObject row = Child(top.gameObject, "PlayerTopInfo" + i);
                Placeholder<UILabel>(row, "Username");
                Placeholder<UILabel>(row, "Power");
                Placeholder<DownloadTexture>(Child(row, "Monster"), "Texture");
            }
            StarterPackage starter = Prefab<StarterPackage>("Prefabs/Starter/StarterPackage");
            starter.poco.url = "http://bundles.example:8081/assetbundle/pet11.android";
            starter.poco.assetName = "11";
            Prefab<FreeGoldController>("Prefabs/FreeGold/FreeGold");
            ArenaController arenaList = Prefab<ArenaController>("Prefabs/Arena/Arena");
            arenaList.monstersPrefab = Monsters();
            // competitorElo, which Fill created directly under the prefab root, is moved under a
            // new "competitor" child.
            arenaList.competitorElo.transform.parent = Child(arenaList.gameObject, "competitor").transform;
            Prefab<WaitingGame>("Prefabs/Waiting/WaitingGame").monstersPrefab = Monsters();
            // Fill skips fields whose names contain "prefab", so every such reference, like
            // rowPrefab here, is set by hand.
            Prefab<MailController>("Prefabs/Mail/Mail").rowPrefab = ItemPrefab<InboxDetailRow>("MailRow");
            Shop shop = Prefab<Shop>("Prefabs/Payment/Payment");
            shop.goldItemPrefab = ItemPrefab<GooglePlayItem>("GoldItem");
            GameObject lists = Child(shop.gameObject, "scroll"); // one container of both lists, as the shop assumes
            shop.inappgrid.transform.parent = lists.transform;
            shop.smsgrid.transform.parent = lists.transform;
            Placeholder<UISprite>(shop.inappBtn.gameObject, "background");
            // cardGrid is a GameObject from Fill; four rows, CardRatioRow1 to CardRatioRow4, each
            // get Price and Chip labels.
            for (int i = 1; i <= 4; i++)
            {
                GameObject row = Child(shop.cardGrid, "CardRatioRow" + i);
                Placeholder<UILabel>(row, "Price");
                Placeholder<UILabel>(row, "Chip");
            }

            CheckIn checkIn = Prefab<CheckIn>("Prefabs/Checkin/Checkin");
            checkIn.DayPrefab = ItemPrefab<DayInfo>("Day");
            // Four receive items, receiveItem1 to receiveItem4, start hidden together with their
            // container.
            checkIn.receiveItems = List<ReceiveItem>(checkIn.receiveContainer, "receiveItem", 4);
            checkIn.receiveItems.ForEach(item => item.gameObject.SetActive(false));
            checkIn.receiveContainer.SetActive(false);

            WorldmapController worldmap = Prefab<WorldmapController>("Prefabs/Map/WorldMap");
            worldmap.startMapId = 1;
            worldmap.endMapId = 2;
            // Two arrows and two locks, named arrow1, arrow2, lock1 and lock2; only Map1 is
            // registered, with Node1 to Node3.
            worldmap.arrow = Children(worldmap.gameObject, "arrow", 2);
            worldmap.locks = Children(worldmap.gameObject, "lock", 2);
            MapPrefab(1, 3);

            Controller hunt = Prefab<Controller>("Prefabs/HuntBoss");
            hunt.piecePrefab = ItemPrefab<PieceController>("Piece");
            // DiamondController is in Parts, so Fill created and filled it inside the prefab, but
            // its gameControler field is a game type outside Parts and stays empty; it is pointed
            // at the owning controller here.
            hunt.diamondController.gameControler = hunt;
            hunt.diamondController.flyPiecePrefab = ItemPrefab<FlyPieceIcon>("FlyPiece");
            hunt.resultPanel.gameObject.SetActive(false);
            hunt.winPocoEffect.gameObject.SetActive(false);

            ArenaPlayController arena = Prefab<ArenaPlayController>("Prefabs/Arena/ArenaPlay");
            arena.piecePrefab = ItemPrefab<PieceController>("Piece");
            arena.diamondController.gameControler = arena;
            arena.diamondController.flyPiecePrefab = ItemPrefab<FlyPieceIcon>("FlyPiece");
            arena.resultPanel.gameObject.SetActive(false);
        }

        /// <summary>A map with nodes Node1..NodeN (as many as the config's map has), each with a Monster child.</summary>
        static void MapPrefab(uint mapId, int nodes)
        {
            // Node1 to NodeN each get a BoxCollider and an empty Monster child.
            MapController map = Prefab<MapController>("Prefabs/Map/Map" + mapId);
            for (int i = 1; i <= nodes; i++)
            {
                GameObject node = Child(map.gameObject, "Node" + i);
                node.AddComponent<BoxCollider>();
                Child(node, "Monster");
            }
        }

        static GameObject Monsters()
        {
            // Not stored in UnityHost.Assets; only the returned object reaches the caller.
            GameObject prefab = UnityHost.NewPrefab("Monsters");
            MonstersController monsters = prefab.AddComponent<MonstersController>();
            Fill(monsters, 0);
            monsters.monsterItemPrefab = ItemPrefab<MonsterIcon>("MonsterItem");
            return prefab;
        }

        static T Prefab<T>(string path) where T : Component
        {
            // Takes the text after the last '/': "Prefabs/Map/Map1" becomes "Map1"; a path with no
            // '/' gives LastIndexOf -1 and keeps the whole string.
            GameObject prefab = UnityHost.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
            T root = (T)AddPlaceholder(prefab, typeof(T));
            Fill(root, 0);
            // Registered under the full path, replacing any earlier entry with the same path.
            UnityHost.Assets[path] = prefab;
            return root;
        }

        static GameObject ItemPrefab<T>(string name) where T : Component
        {
            // Item prefabs are not registered; they reach the game only through the field the
            // caller sets.
            GameObject prefab = UnityHost.NewPrefab(name);
            Fill(AddPlaceholder(prefab, typeof(T)), 0);
            return prefab;
        }

        // ---- blank placeholders ----

        public static T Placeholder<T>(GameObject parent, string name) where T : Component
        {
            GameObject obj = Child(parent, name);
            T c = (T)AddPlaceholder(obj, typeof(T));
            Fill(c, 0);
            return c;
        }

        static Component AddPlaceholder(GameObject obj, Type type)
        {
            // UITexture is added first, so it is already on the object when DownloadTexture is
            // added.
            if (type == typeof(DownloadTexture))
            {
                obj.AddComponent<UITexture>();
            }
            return obj.AddComponent(type);
        }

        /// <summary>
        /// Always creates a new object, even when the parent already has a child of that name.
        /// </summary>
        public static GameObject Child(GameObject parent, string name)
        {
            GameObject obj = new GameObject(name);
            obj.transform.parent = parent.transform;
            return obj;
        }

        static GameObject[] Children(GameObject parent, string name, int count)
        {
            GameObject[] list = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                // Names are 1-based: Children(x, "lock", 2) gives lock1 and lock2.
                list[i] = Child(parent, name + (i + 1));
            }
            return list;
        }

        static List<T> List<T>(GameObject parent, string name, int count) where T : Component
        {
            List<T> list = new List<T>();
            for (int i = 0; i < count; i++)
            {
                list.Add(Placeholder<T>(parent, name + (i + 1)));
            }
            return list;
        }

        /// <summary>
        /// Gives every empty scene reference of a script a blank child: a GameObject, or one carrying
        /// the component the field asks for (the game's own scripts are filled in turn). Prefab
        /// references, lists and the scripts the game creates itself are left to the callers.
        /// </summary>
        static void Fill(Component c, int depth)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Skips fields that are already set, fields whose lowercased name contains
                // "prefab" (rowPrefab, DayPrefab), and fields declared outside the game's
                // assembly.
                if (f.GetValue(c) != null || f.Name.ToLower().Contains("prefab") || !f.DeclaringType.Assembly.Equals(typeof(GameController).Assembly))
                {
                    continue;
                }
                // A GameObject field gets an empty child named after the field.
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(c, Child(c.gameObject, f.Name));
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                    && (!f.FieldType.Assembly.Equals(typeof(GameController).Assembly) || Array.IndexOf(Parts, f.FieldType) >= 0))
                {
                    GameObject obj = Child(c.gameObject, f.Name);
                    Component placeholder = AddPlaceholder(obj, f.FieldType);
                    f.SetValue(c, placeholder);
                    // Only game types are filled further, and only while depth is below 3: the
                    // root fills at 0 and nested placeholders at 1, 2 and 3, while a placeholder
                    // created at depth 3 keeps its own fields empty. The cap stops types that
                    // refer to each other from recursing without end.
                    if (f.FieldType.Assembly.Equals(typeof(GameController).Assembly) && depth < 3)
                    {
                        Fill(placeholder, depth + 1);
                    }
                }
            }
        }
    }
}
