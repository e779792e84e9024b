/*
 * Runs an arena match scene: on Awake it creates the ArenaPlayLogic bound to this controller and
 * sends the "LAC" command to the current room. Responses are passed to the logic, which calls back
 * here to build the board, replay swaps, change turns and show results through
 * ArenaDiamondController and the two HeroControllers. The local user is put on the left side and
 * leftPoco.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaPlayController : MonoBehaviour
{
    public ArenaPlayLogic logic;
    public HeroController leftPoco;
    public HeroController rightPoco;
    public ResultController resultPanel;
    public ArenaDiamondController diamondController;
    public GameObject piecePrefab;
    public GameObject emotionPanel;
    public ArenaPlayController()
    { 
    }

    /// <summary>
    /// The logic is created before "LAC" is sent, so OnExtensionResponse has somewhere to pass any
    /// reply.
    /// </summary>
    void Awake()
    {
        this.logic = new ArenaPlayLogic(this);
        GamePackage gp = new GamePackage();
        gp.setCommand("LAC");
        GameController.api.SendRoomRequest(gp, MyInfo.currentRoom);
    }

    public void init(GamePackage gp)
    {
        logic.init(gp);
        StartCoroutine(SetPlayerInfo());
    }

    public void OnExtensionResponse(GamePackage gp)
    {

        // Handle all of the game logic defined by the server
        if (logic != null)
        {
            logic.HandleServerResponse(gp);
        }

    }
    #region DiamondControl

    public void CreateDiamonds(string diamondList)
    {
        diamondController.CreateDiamonds(diamondList,piecePrefab);
    }

    /// <summary>
    /// The argument order differs from ArenaDiamondController.HandleSwapDiamond, which takes the
    /// action list first.
    /// </summary>
    public void HandleSwapDiamond(string newDiamondBoardStr, string[] actionArr)
    {
        diamondController.HandleSwapDiamond(actionArr,newDiamondBoardStr);           
    }

    #endregion DiamondControl

    public void ShowEmotionPanel()
    {
        emotionPanel.SetActive(!emotionPanel.activeSelf);
    }

    public void Close()
    {
        GameController.api.CloseArenaPlay();
        Resources.UnloadUnusedAssets();
        ShowAdmob();
    }

    /// <summary>
    /// The local user's PlayerInfo goes to the left side and its hero to leftPoco; the two hero
    /// Init coroutines run one after the other.
    /// </summary>
    private IEnumerator SetPlayerInfo()
    {
		PlayerInfo lp = logic.leftPlayer.userid.Equals (MyInfo.sfsUserId) ? logic.leftPlayer : logic.rightPlayer;            
        diamondController.SetPlayerInfo(lp);
		PlayerInfo rp = !logic.leftPlayer.userid.Equals (MyInfo.sfsUserId) ? logic.leftPlayer : logic.rightPlayer;
        diamondController.SetPlayerInfo(rp);

        yield return StartCoroutine(leftPoco.Init(lp.monsterId,diamondController));
        yield return StartCoroutine(rightPoco.Init(rp.monsterId,diamondController));
    }

	public void HandleChangeTurn()
    {
        diamondController.HandleChangeTurn();
    }

    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The local user's hero is leftPoco, so winner and loser are chosen by comparing each player
    /// with the local user id. The experience value passed on is the local user's, win or lose.
    /// </summary>
    public void ShowResult(PlayerInfo winPlayer, int winelo, int winplayerElo, int winexp, int winplayerExp, PlayerInfo losePlayer, int loseelo, int loseplayerElo, int loseexp, int loseplayerExp)
    {
        bool iswin = winPlayer.userid == MyInfo.sfsUserId;
        HeroController winner = winPlayer.userid == MyInfo.sfsUserId ? leftPoco : rightPoco;
        HeroController loser = losePlayer.userid == MyInfo.sfsUserId ? leftPoco : rightPoco;
        resultPanel.ShowArena(iswin, 0, 0, iswin ? winexp : loseexp, winPlayer.username, losePlayer.username,
        winplayerElo, winelo, loseplayerElo, loseelo, winner.hero, loser.hero);
    }

    public void ShowAdmob()
    {
        AdsManager.api.ShowInterstitialAd ();
    }

    void onInterstitialEvent(string eventName, string msg)
    {

        Debug.Log("handler onAdmobEvent---" + eventName + "   " + msg);

    }
}
