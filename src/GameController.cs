/*
 * Central, persistent game controller that other components reach through the static api field. It
 * loads screens from Resources prefabs as children of container, caching the ones that must exist
 * only once and hiding or destroying the screens they replace. Service replies and offline-server
 * packages arrive through events and are rebroadcast by method name to every listening component.
 * LogInSfs opens a SmartFox connection whose events are pumped in Update and fanned out by tag or
 * broadcast. A lost connection or a login error shows a notice, and confirming it reloads the
 * first scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using SA.Analytics.Google;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Selects the billing public key in Start and the home map prefab that ShowHome loads.
    /// </summary>
    public enum PaymentVersion
    {
        GOOGLE_PLAY,
        VIETNAM,
        ONLY_INAPP
    }

    /// <summary>
    /// Set in Start, so other components can reach it only after this object has started.
    /// </summary>
    public static GameController api;

    public PaymentVersion payment;

    /// <summary>
    /// Cached screens: while one of these is set, its load method will not create another.
    /// </summary>
    private Controller _huntBoss;

    private ArenaPlayController _arenaPlay;

    private ArenaController _arena;

    private VsController _vsController;

    public GameObject container;
    public GameObject fixedContent;
    public LoginController login;
    public HomeMapController homemap;

    public WaitingGame waitingGame;
    public UserInfo user;

    public WorldmapController worldmapController;
    public Notice notice;

    public GameObject help;

    public GameObject loading;

    public int version = 1;

    /// <summary>
    /// Chooses the SmartFox server in LogInSfs: GameConfig's address when true, the local host
    /// otherwise.
    /// </summary>
    public bool isOnline = true;

    public string vnversionkey = string.Empty;

    public string globalversionkey = string.Empty;

    /// <summary>
    /// Suffix appended to asset bundle URLs, as in WinPocoEffect; Start resets it regardless of the
    /// inspector value.
    /// </summary>
    public string assetbundlePrefix = ".android";

    /// <summary>
    /// Null until LogInSfs runs; Update, the Space shortcut and the send methods depend on it being
    /// set.
    /// </summary>
    public SmartFox sfs;

    void Start()
    {
        // Keeps Update running while the app is unfocused, so server events keep being processed.
        Application.runInBackground = true;
        // The controller survives scene loads, which is why HandleReLogin destroys it explicitly.
        DontDestroyOnLoad(this);
        api = this;
        InitSound();
        Manager.StartTracking();
        new CommandKey();
        new OfflineServer();
        // Both event sources feed the broadcasts below; OnDestroy removes these same handlers.
        OfflineServer.ExtensionResponse += HandleExtensionResponse;
        GameService.extensionResponse += HandleServiceResponse;
        // ONLY_INAPP uses the global key, and the other two payment versions share the VN key.
        switch (payment)
        {
            case PaymentVersion.ONLY_INAPP:
                AndroidNativeSettings.Instance.base64EncodedPublicKey = globalversionkey;
                break;
            case PaymentVersion.GOOGLE_PLAY:
            case PaymentVersion.VIETNAM:
                AndroidNativeSettings.Instance.base64EncodedPublicKey = vnversionkey;
                break;
        }
        assetbundlePrefix = ".android";
    }

    void OnDestroy()
    {
        if (sfs != null)
        {
            sfs.Disconnect();
        }
        Manager.Client.EndSession();
        OfflineServer.ExtensionResponse -= HandleExtensionResponse;
        GameService.extensionResponse -= HandleServiceResponse;
    }

    void Update()
    {
        if (sfs != null)
        {
            // With ThreadSafeMode on, SmartFox queues its events, so the listeners registered in
            // LogInSfs run only here, on the main thread.
            sfs.ProcessEvents();
        }
        // Pressing Space sends a "demomsg" request once LogInSfs has set sfs.
        if (sfs != null && Input.GetKeyUp(KeyCode.Space))
        {
            GamePackage param = new GamePackage("demomsg");
            SendRequest(param);
        }
    }

    // Sound manipulation
    void InitSound()
    {
        // Any stored value other than on mutes all audio.
        AudioListener.volume = MyInfo.GetSound().Equals("on") ? 1 : 0;
    }

    void HandleServiceResponse(WWW resData)
    {
        // Every WWW reply is wrapped and broadcast by method name; receivers such as
        // FreeGoldController switch on service.method themselves.
        ServiceUtil service = new ServiceUtil(resData);
        NGUITools.Broadcast("HandleSuccessServiceResponse", service);
    }

    void HandleExtensionResponse(ReceivePackage receivepackage)
    {
        // R_CB is handled here first, and then every package, R_CB included, is broadcast as
        // HandleExtension.
        switch (receivepackage.getCommand())
        {
            case "R_CB":
                LoadVs();
                break;
        }
        NGUITools.Broadcast("HandleExtension", receivepackage);
    }

    void LoadVs()
    {
        // The Vs screen is created and sent game info only once, but the steps after this run on
        // every call, so waitingGame and worldmapController must already be set.
        if (_vsController == null)
        {
            GameObject vsObj = Resources.Load("Prefabs/Game/Vs", typeof(GameObject)) as GameObject;
            _vsController = NGUITools.AddChild(container, vsObj).GetComponent<VsController>();
            _vsController.SendGameInfo();
        }
        waitingGame.CloseForGame();
        fixedContent.SetActive(false);
        worldmapController.Show(false);
    }
    public void LoadHuntBoss(String nodeId, PlayerInfo leftPlayer, PlayerInfo rightPlayer)
    {

        // The analytics hit and init happen only for the first hunt; later calls while it exists
        // do nothing.
        if (_huntBoss == null)
        {
            Manager.Client.SendScreenHit(MyInfo.userName + " hunt boss " + nodeId);
            GameObject boss = Resources.Load("Prefabs/HuntBoss", typeof(GameObject)) as GameObject;
            _huntBoss = NGUITools.AddChild(container, boss).GetComponent<Controller>();
            _huntBoss.init(nodeId, leftPlayer, rightPlayer);
        }
    }

    public void CloseVsController()
    {
        if (_vsController != null)
            Destroy(_vsController.gameObject);
    }

    public void CloseHuntBoss()
    {
        // Requires a hunt loaded by LoadHuntBoss; restores the shared fixed content and the world
        // map, then frees assets that are no longer referenced.
        _huntBoss.Destroy();
        fixedContent.SetActive(true);
        worldmapController.Show(true);
        Resources.UnloadUnusedAssets();
    }

    public IEnumerator WorldMap()
    {
        // Runs as a coroutine: the loading overlay appears, and after one second the world map is
        // created if needed and replaces the home map.
        ShowLoading(true);
        yield return new WaitForSeconds(1.0f);

        if (worldmapController == null)
        {
            GameObject worldmapObj = Resources.Load("Prefabs/Map/WorldMap", typeof(GameObject)) as GameObject;
            worldmapController = NGUITools.AddChild(container, worldmapObj).GetComponent<WorldmapController>();
        }
        if (homemap != null)
        {
            homemap.Show(false);
        }
        worldmapController.Show(true);
    }

    public void LoginCompleted()
    {
        user.SetData();
        ShowHome();
    }

    public void FinishHideLogin()
    {
        if (homemap != null)
        {
            homemap.ActiveHelp();
        }
    }

    public void ShowHome()
    {
        if (homemap == null)
        {
            // ONLY_INAPP loads HomeMap, and the other payment versions load HomeMapVn.
            GameObject homeMapObj = Resources.Load(payment.Equals(PaymentVersion.ONLY_INAPP) ? "Prefabs/Home/HomeMap" : "Prefabs/Home/HomeMapVn", typeof(GameObject)) as GameObject;
            homemap = NGUITools.AddChild(container, homeMapObj).GetComponent<HomeMapController>();
            homemap.gameController = this;
            // Set only on first creation, marking login progress as complete.
            login.UpdateLoginPercent(1f);
            homemap.Show(true);
        }
        else
        {
            homemap.Show(true);
        }
    }

    public void ShowNotice(string message)
    {
        notice.Show(message);

    }

    public void HideNotice()
    {
        notice.Close();

    }
    public void ShowWaitingGame(string node)
    {
        if (worldmapController != null)
        {
            worldmapController.Show(false);
        }
        // A new waiting screen is added on every call and replaces the reference that LoadVs uses.
        GameObject waitingObj = Resources.Load("Prefabs/Waiting/WaitingGame", typeof(GameObject)) as GameObject;
        waitingGame = NGUITools.AddChild(container, waitingObj).GetComponent<WaitingGame>();
        waitingGame.Setdata(node);
    }

    public void ShowShopAvatar()
    {
        // This and the similar Show methods below add a fresh instance on each call and keep no
        // reference to it.
        GameObject shopAvatarObj = Resources.Load("Prefabs/ShopAvatar/ShopAvatar", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, shopAvatarObj).GetComponent<ShopAvatar>();
    }

    public void ShowShop()
    {
        GameObject shopObj = Resources.Load("Prefabs/Payment/Payment", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, shopObj).GetComponent<Shop>();
    }

    public void ShowLucky()
    {
        GameObject luckyObj = Resources.Load("Prefabs/Lucky/Lucky", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, luckyObj).GetComponent<LuckySpinController>();
    }

    public void HomeMapTargetCampaign()
    {
        if (homemap != null)
        {
            homemap.arrowTargetCampaign();
        }
    }

    public void ShowUpgrade()
    {
        if (homemap != null)
        {
            homemap.Show(false);
        }
        GameObject upgradeObj = Resources.Load("Prefabs/Upgrade/Upgrade", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, upgradeObj);
    }

    public void ShowMuster()
    {
        GameObject checkinObj = Resources.Load("Prefabs/Checkin/Checkin", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, checkinObj);
    }

    public void ShowMail()
    {
        GameObject mailObj = Resources.Load("Prefabs/Mail/Mail", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, mailObj);
    }

    public void ShowTop()
    {
        ShowLoading(true);
        if (homemap != null)
        {
            homemap.Show(false);
        }
        GameObject topObj = Resources.Load("Prefabs/Top/Top", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, topObj);
    }

    public void ShowStarter()
    {
        GameObject starterObj = Resources.Load("Prefabs/Starter/StarterPackage", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, starterObj);
    }

    public void ShowFreeGold()
    {
        GameObject freeObj = Resources.Load("Prefabs/FreeGold/FreeGold", typeof(GameObject)) as GameObject;
        NGUITools.AddChild(container, freeObj);
    }

    public void ShowHelp()
    {
        // Unity's null check also treats a destroyed help object as null, so a closed help panel
        // is created again.
        if (help == null)
        {
            GameObject helpObj = Resources.Load("Prefabs/Home/Help", typeof(GameObject)) as GameObject;
            help = NGUITools.AddChild(container, helpObj);
        }
    }

    public void ShowLoading(bool isShow)
    {
        loading.SetActive(isShow);
    }

    public void LoadArenaVs(GamePackage gp)
    {
        // Closes any open arena list and unloads unused assets before loading Vs; the fixed
        // content is hidden even when Vs already exists.
        if (_vsController == null)
        {
            if (_arena != null)
            {
                _arena.Close(true);
            }
            Resources.UnloadUnusedAssets();
            GameObject vsObj = Resources.Load("Prefabs/Game/Vs", typeof(GameObject)) as GameObject;
            _vsController = NGUITools.AddChild(container, vsObj).GetComponent<VsController>();
            _vsController.ShowArenaVs(gp);
        }
        fixedContent.SetActive(false);
    }

    public void LoadArenaMatch(GamePackage gp)
    {
        // The match screen is created only once, and Vs is destroyed whenever it exists, so the
        // arena match replaces the versus screen.
        if (_arenaPlay == null)
        {
            Manager.Client.SendScreenHit(MyInfo.userName + " Arena");
            GameObject arenaObj = Resources.Load("Prefabs/Arena/ArenaPlay", typeof(GameObject)) as GameObject;
            _arenaPlay = NGUITools.AddChild(container, arenaObj).GetComponent<ArenaPlayController>();
            _arenaPlay.init(gp);
        }
        if (_vsController != null)
        {
            Destroy(_vsController.gameObject);
            Resources.UnloadUnusedAssets();
        }
    }

    public void CloseArenaPlay()
    {
        // Returns to the arena list through ShowArena and restores the fixed content.
        if (_arenaPlay != null)
        {
            _arenaPlay.Destroy();
            ShowArena();
            fixedContent.SetActive(true);
            Resources.UnloadUnusedAssets();
        }
    }

    public void LogInSfs()
    {
        sfs = new SmartFox(true);

        /**
        *  Set ThreadSafeMode explicitly, or Windows Store builds will get a wrong default value.
        *  As described in http://docs.unity3d.com/ScriptReference/RuntimePlatform.html, the default 
        *  value for ThreadSafeMode will be false for Windows Store apps, which can lead to issues.
        *  This line can be safely removed for other (i.e. non-Windows Store) builds.
        */
        sfs.ThreadSafeMode = true;

        // Register callback delegates
        sfs.AddEventListener(SFSEvent.CONNECTION, onConnection);
        // Listeners are registered before Connect so the connection result reaches onConnection.
        sfs.AddEventListener(SFSEvent.LOGIN, onLogin);
        sfs.AddEventListener(SFSEvent.LOGOUT, onLogOut);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, onLoginError);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onExtensionResponse);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, onJoinRoom);
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, onPublicMessage);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, onExitRoom);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, onConnectionLost);
        sfs.AddEventListener(SFSEvent.ADMIN_MESSAGE, onAdminMessage);
        
        UnityEngine.Debug.Log("GameConfig.api.sfsPort " + GameConfig.api.sfsPort);
        if (isOnline)
        {
            sfs.Connect(GameConfig.api.sfsIp, GameConfig.api.sfsPort);
        }
        else
        {
            sfs.Connect("127.0.0.1", 9933);
        }
    }

    void onLogOut(BaseEvent evt)
    {
        UnityEngine.Debug.Log("onLogOut ne");
    }

    void onAdminMessage(BaseEvent evt)
    {
        UnityEngine.Debug.Log("on admin message ne " + evt.Params["message"].ToString());
        // Only objects tagged Broadcast receive it; DontRequireReceiver skips tagged objects
        // without an onAdminMessage method instead of raising an error.
        GameObject[] messages = GameObject.FindGameObjectsWithTag("Broadcast");
         for (int gc=0; gc<messages.Length; gc++)
         {
             messages[gc].SendMessage("onAdminMessage", evt, SendMessageOptions.DontRequireReceiver);
         }
    }

    void onPublicMessage(BaseEvent evt)
    {
        // Same fan-out as admin messages, sent to objects tagged Chat.
        GameObject[] messages = GameObject.FindGameObjectsWithTag("Chat");
        for (int gc = 0; gc < messages.Length; gc++)
        {
            messages[gc].SendMessage("onPublicMessage",evt,SendMessageOptions.DontRequireReceiver);
        }
    }
    
    void onExtensionResponse(BaseEvent evt)
    {
        // SmartFox replies are broadcast as OnExtensionResponse, separate from the HandleExtension
        // broadcast used for offline-server packages.
        string cmd = (string) evt.Params["cmd"];
		SFSObject resObj = (SFSObject) evt.Params["params"];
        GamePackage packageRequest = new GamePackage(cmd,resObj);
        UnityEngine.Debug.Log("OnExtensionResponse " + packageRequest.getCommand());
		NGUITools.Broadcast("OnExtensionResponse", packageRequest);
    }

    void onConnectionLost(BaseEvent evt)
    {
        // The handler reloads the game once the player confirms the notice.
        Notice.confirm += HandleReLogin;
        ShowNotice("Lost connection from server, please try to login again!");
    }

    void HandleReLogin()
    {
        // Unsubscribes first so one confirmation triggers one reload; destroying this persistent
        // object also runs OnDestroy, which disconnects and removes the event handlers.
        Notice.confirm -= HandleReLogin;
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Destroy(this.gameObject);
    }

    public void SendRequest(GamePackage gp)
    {
       
           // Zone-level extension request; it needs sfs from LogInSfs, as do the two send methods
           // below.
           sfs.Send(new ExtensionRequest(gp.getCommand(), gp.getParam()));
    }

    public void SendRoomRequest(GamePackage gp,Room room)
    {

        // Same as SendRequest but scoped to the given room.
        sfs.Send(new ExtensionRequest(gp.getCommand(), gp.getParam(), room));
    }

    public void SendPublicMessage(String msg)
    {
        sfs.Send(new PublicMessageRequest(msg));
    }

    void onConnection(BaseEvent evt)
    {
        UnityEngine.Debug.Log("On Connect server game "+evt.Params);
        // On success it logs in with the stored user id, token and zone; a failed connection is
        // only printed.
        bool success = (bool)evt.Params["success"];
        if (success)
        {
            sfs.Send(new LoginRequest(MyInfo.userId,MyInfo.loginToken,GameConfig.api.gamezone));

        }
        else
        {
            print("connect error");
        }
       
    }

    void onLogin(BaseEvent evt)
    {
		// Stores the server-assigned user id once login succeeds.
		MyInfo.sfsUserId = sfs.MySelf.Id;
    }

    void onLoginError(BaseEvent evt)
    {
        // Prints every error parameter, then offers the same relogin path as a lost connection.
        foreach (DictionaryEntry entry in evt.Params)
        {
            print(entry.Key + " - " + entry.Value);
        }
        Notice.confirm += HandleReLogin;
        ShowNotice("Can't not login to server!");
    }

    void onJoinRoom(BaseEvent evt)
    {
    }
    
    void onExitRoom(BaseEvent evt)
    {
        Room room = (Room) evt.Params["room"];
        User user = (User) evt.Params["user"];
        
        // Only reacts when the local user is the one leaving a room.
        if (!user.IsItMe)
        {
            return;
        }
        print("room "+room + " - "+room.GroupId);
        print("user "+user);
        switch(room.GroupId)
        {
            case "Arena":
                
                break;

            
		}
	}

    public void ShowArena()
    {
        // Requires the home map to exist; a new arena list is added on each call, and any Vs or
        // match screen is torn down.
        homemap.Show(false);
        GameObject arenaObj = Resources.Load("Prefabs/Arena/Arena", typeof(GameObject)) as GameObject;
        _arena = NGUITools.AddChild(container, arenaObj).GetComponent<ArenaController>();
        if (_vsController != null)
        {
            Destroy(_vsController.gameObject);
        }
        if (_arenaPlay != null)
        {
            _arenaPlay.Destroy();
            fixedContent.SetActive(true);
        }
        Resources.UnloadUnusedAssets();
    }

    public void CloseArena()
    {
        if (_arena != null)
        {
            // Passes false, where LoadArenaVs passes true.
            _arena.Close(false);
        }
    }

    void OnApplicationQuit()
    {
        // Repeats OnDestroy's disconnect and session end when the app quits.
        if(sfs != null)
        {
            sfs.Disconnect();
        }
        Manager.Client.EndSession();
    }
}
