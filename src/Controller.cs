/*
 * Runs a boss hunt scene. Awake creates the HuntBossLogic and loads the map background, init
 * starts the match and sets up both heroes, and server replies reach public methods by name
 * through OnExtensionResponse. The conquer reply updates MyInfo and opens the result panel, while
 * Endgame reports the outcome with an encrypted payload.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

public class Controller : MonoBehaviour
{
    public HuntBossLogic logic;
    public HeroController leftHero;
    public HeroController rightHero;
    public ResultController resultPanel;
    public DiamondController diamondController;
    public GameObject piecePrefab;

    public DownloadTexture background;

    protected Hashtable methlist = new Hashtable();
    protected Hashtable paramDec = new Hashtable();

    public WinPocoEffect winPocoEffect;

    void Awake()
    {
        logic = new HuntBossLogic(this);
        background.url = GameConfig.api.mapPath + MyInfo.selectedMap + ".png";
        background.Load();
        // The handler subscribes to a static event and removes itself on the first completion,
        // which closes the versus screen.
        DownloadTexture.onComplete += onCompleteLoadBg;
    }

    // Use this for initialization
    void Start()
    {
        // The dispatch table is built in Start, so a response that reaches OnExtensionResponse
        // before Start finds no entry and is ignored; an overloaded name keeps only the first
        // method returned.
        Type _type = this.GetType();
        MethodInfo[] methods = _type.GetMethods();

        foreach (MethodInfo _info in methods)
        {
            ParameterInfo[] param = _info.GetParameters();
            if (!methlist.Contains(_info.Name))
            {
                methlist.Add(_info.Name, _info);
                paramDec.Add(_info.Name, param);
            }
        }
    }

    void onCompleteLoadBg()
    {
        DownloadTexture.onComplete -= onCompleteLoadBg;
        GameController.api.CloseVsController();
    }

    public void init(string nodeid, PlayerInfo leftPlayer, PlayerInfo rightPlayer)
    {
        logic.init(nodeid, leftPlayer, rightPlayer);
        StartCoroutine(SetPlayerInfo());
        //call request level completed
        GamePackage gp = new GamePackage();
        gp.setCommand("LRC");
        // The level request goes to OfflineServer locally rather than through GameController.api.
        OfflineServer.api.HandleRequest(gp);
    }

    #region ServerResponseHandle

    public void HandleExtension(ReceivePackage rp)
    {
        if (logic != null)
        {
            logic.HandleServerResponse(rp);
        }
    }

	public void OnExtensionResponse(GamePackage gp)
    {
        string cmd = CommandKey.GetCmdByVal(gp.getCommand());
        if (!methlist.ContainsKey(cmd))
            return;
        MethodInfo func = (MethodInfo)methlist[cmd];
        ParameterInfo[] param = (ParameterInfo[])paramDec[cmd];
        // Only parameters typed exactly as the package's runtime type receive it; any others are
        // passed null.
        object[] pValue = new object[param.Length];
        for (int i = 0; i < param.Length; i++)
        {
            if (param[i].ParameterType == gp.GetType())
            {
                pValue[i] = gp;
            }
        }
        func.Invoke(this, pValue);
    }

    public void ResConquerSuccess(GamePackage gp)
    {
        int gold = 0;
        int stone = 0;
        int exp = 0;
        // Each reward key is optional: absent ones stay 0, and monsterId stays -1, which
        // ShowResult treats as no monster to display.
        int monsterId = -1;

        if (gp.getParam().ContainsKey("mi"))
        {
            monsterId = gp.getParam().GetInt("mi");
            MyInfo.addMonster(monsterId + "");
        }
        if (gp.getParam().ContainsKey("go"))
        {
            gold = gp.getParam().GetInt("go");
            MyInfo.ReceiveGold(gold);
        }
        if (gp.getParam().ContainsKey("st"))
        {
            stone = gp.getParam().GetInt("st");
            MyInfo.ReceiveStone(stone);
        }

        if (gp.getParam().ContainsKey("exp"))
        {
            exp = gp.getParam().GetInt("exp");
            MyInfo.ReceiveExp(exp);
        }

        if (gp.getParam().ContainsKey("nid"))
        {
            MyInfo.currentNode = gp.getParam().GetInt("nid");
        }

        ShowResult(gold, stone, exp, monsterId);
    }

    #endregion

    #region Diamond Controller

    public void CreateDiamonds(string diamondList)
    {
        diamondController.CreateDiamonds(diamondList, piecePrefab);
    }

    public void HandleSwapDiamond(string team, string newDiamondBoardStr, string[] actionList)
    {
        diamondController.HandleSwapDiamond(actionList, newDiamondBoardStr);
    }

    #endregion

    #region Result

    public void ShowResult(int gold, int stone, int exp, int monsterId = -1)
    {
        var isWin = logic.winteam.Equals(logic.GetMyPlayerInfo().team);
        // The monster effect plays only on a win with a monster id; the result panel opens either
        // way.
        if (isWin && monsterId != -1)
        {
            winPocoEffect.Show(monsterId + "");
        }
        resultPanel.ShowBoss(isWin, gold, stone, exp);
    }

    #endregion

    public void Close()
    {
        GameController.api.CloseHuntBoss();
    }

    private IEnumerator SetPlayerInfo()
    {
        // The player whose user id equals the local id drives leftHero, all others rightHero; each
        // yield waits for one hero's Init to finish before the next player is handled, and entries
        // that are not PlayerInfo are skipped.
        foreach (DictionaryEntry player in logic.playerInfos)
        {
            var playerInfo = player.Value as PlayerInfo;
            if (playerInfo != null)
            {
                diamondController.SetPlayerInfo(playerInfo);
                bool isLeft = playerInfo.userid.Equals(MyInfo.sfsUserId);
                if (isLeft)
                {
                    yield return StartCoroutine(leftHero.Init(playerInfo.monsterId, diamondController));
                }
                else
                {
                    yield return StartCoroutine(rightHero.Init(playerInfo.monsterId, diamondController));
                }
            }
        }
    }

    public void HandleChangeTurn()
    {
        diamondController.HandleChangeTurn();
    }

    public void Destroy()
    {
        GameObject.Destroy(this.gameObject);
    }

    public void Endgame()
    {
        // Appending "" turns the id into a string before the ':' char is added, so conquerId 12
        // and 340 diamonds give "12:340".
        string resultStr = MyInfo.conquerId + "" + ':' + OfflineServer.api.diamonds;
        var enc = new Encryptor();
        Debug.Log(resultStr);
        var gp = new GamePackage("CS");
        gp.addParam("dm", enc.Encrypt(resultStr, MyInfo.privateKey));
        // The win flag is 1 only when team 1 won.
        gp.getParam().PutInt("iw", logic.winteam == 1 ? 1 : 0);
        GameController.api.SendRequest(gp);
        AdsManager.api.ShowInterstitialAd();
    }
}
