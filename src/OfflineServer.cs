/*
 * Runs a single-player match-three battle against a boss locally: it answers request packages and
 * pushes every reply as a ReceivePackage through the static ExtensionResponse delegate.
 * HandleRequest maps each command to a public method of the same name by reflection. The code
 * expects CreatePlayboard (node, boss and encoded board), then SendGameInfo (adds the boss), then
 * LoadResourceComplete (builds the board and gives the first turn). After that, turns alternate
 * between the player's SwapDiamond or ActiveSkill requests and the boss AI, which runs
 * synchronously inside handleChangeTurn. Each real swap drives a remove/drop/refill cascade over
 * the shared gridPiece board, recorded in DiamondActionList and flushed with the resulting damage
 * in one R_SD reply. The boss AI reuses the same cascade with isBossTurn set, so trial swaps only
 * tally counts and the board types are restored from saveGrid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Threading;

using Assets.Scripts.Constant;

/// <summary>
/// State lives in instance fields; only api and ExtensionResponse are static and shared across
/// instances.
/// </summary>
public class OfflineServer
{
    /// <summary>
    /// Signature of the sink for every reply built here; handlers never return results, they only
    /// call this.
    /// </summary>
    public delegate void HandleExtensionResponse(ReceivePackage receivePackage);
    /// <summary>
    /// Static, so it must be assigned before the first request; every Send method invokes it
    /// directly, and a null delegate throws there.
    /// </summary>
    public static HandleExtensionResponse ExtensionResponse;
    private Timer _timer;

    /// <summary>
    /// Set in the constructor, so it refers to the most recently created instance.
    /// </summary>
    public static OfflineServer api;
    /// <summary>
    /// Public method name to MethodInfo, filled once in the constructor; HandleRequest resolves
    /// command names against it, so any public method of this class, including parameterless ones,
    /// can be reached by a command.
    /// </summary>
    Hashtable methlist = new Hashtable();
    /// <summary>
    /// Parameter lists cached under the same keys as methlist, used to build the argument array on
    /// each call.
    /// </summary>
    Hashtable paramDec = new Hashtable();

    /// <summary>
    /// Live board indexed [row][col]. Cells are null between removal and refill, and swapPiece,
    /// affectAbove and AddPiece keep each Piece's own row and col equal to its cell.
    /// </summary>
    private Piece[][] gridPiece;
    /// <summary>
    /// Scratch board whose Pieces only carry a type; the boss AI copies gridPiece types in before
    /// trying candidate swaps and back after each trial.
    /// </summary>
    private Piece[][] saveGrid;

    /// <summary>
    /// Removed pieces are parked here and reused by AddPiece, so refills recycle the same Piece
    /// objects.
    /// </summary>
    ArrayList poolPiece;

    /// <summary>
    /// Tally of removed piece types for a real move; reset at the start of each applied swap.
    /// </summary>
    private PlayingIndex playingIndex = new PlayingIndex();
    /// <summary>
    /// Tally for one simulated boss swap, reset before each candidate.
    /// </summary>
    private PlayingIndex tempBossIndex = new PlayingIndex();
    /// <summary>
    /// Best tally found so far during a boss search; compared against tempBossIndex by
    /// HasBigerAmount.
    /// </summary>
    private PlayingIndex _choosedBossIndex = new PlayingIndex();

    
    /// <summary>
    /// Board size; SetupDiamondBoard sets both back to 7.
    /// </summary>
    private int ROWS = 7;   
    private int COLS = 7;

    /// <summary>
    /// activePlayer and rivalsPlayer hold sfsUserId keys into playerInfos, not team numbers;
    /// handleChangeTurn derives them from activeTeam.
    /// </summary>
    private int activePlayer = 1;
    private int rivalsPlayer = 1;
    /// <summary>
    /// 1 is the local player's team, 2 the boss team held in team2.
    /// </summary>
    private int activeTeam = 1;
    private int winTeam;
    
    private string bossId;
    private String nodeId;

    private Hashtable playerInfos;
    private PlayerInfoOfflineServer MyPlayerInfo;
    private ArrayList team2;

    /// <summary>
    /// isStartGame gates SwapDiamond, isBossTurn switches the cascade into silent simulation, and
    /// isEndGame stops ChangeTurn from passing turns.
    /// </summary>
    private bool isStartGame;
    private bool isBossTurn;
    private bool isEndGame;

    /// <summary>
    /// Holds the start time from processStartGame until processEndGame replaces it with elapsed
    /// seconds.
    /// </summary>
    private float _timeOfGame;

    /// <summary>
    /// Set only by SendRespone_ChangeTurn (true on team 1's turn) and by a swap that makes no
    /// match; SwapDiamond clears it so one move is processed at a time.
    /// </summary>
    protected bool _canPlay;
    /// <summary>
    /// Encoded board from CreatePlayboard's dm parameter, replaced in place by its decrypted text
    /// in SetupDiamondBoard.
    /// </summary>
    public string diamonds;
    /// <summary>
    /// Ordered record of the swap, remove and Add steps of the current move, serialized into R_SD
    /// and cleared right after.
    /// </summary>
    public List<DiamondAction> DiamondActionList = new List<DiamondAction>();

    /// <summary>
    /// Lists public methods once, including those inherited from object such as ToString.
    /// Hashtable.Add throws on a repeated key, so two public methods sharing a name, as with an
    /// overload, would make construction fail.
    /// </summary>
    public OfflineServer()
    {
        Type type = this.GetType();
        System.Reflection.MethodInfo[] methods = type.GetMethods();
        foreach (System.Reflection.MethodInfo refInfo in methods)
        {
            System.Reflection.ParameterInfo[] pars = refInfo.GetParameters();
            methlist.Add(refInfo.Name, refInfo);
            paramDec.Add(refInfo.Name, pars);
        }

        api = this;
        poolPiece = new ArrayList();
        team2 = new ArrayList();

        playingIndex = new PlayingIndex();
        tempBossIndex = new PlayingIndex();
        _choosedBossIndex = new PlayingIndex();
    }

    /// <summary>
    /// Unknown commands are ignored with no reply. Each parameter whose declared type is exactly
    /// gp's runtime type receives gp; any other parameter gets null, so an instance of a
    /// GamePackage subclass would not be passed. A parameterless method such as ChangeTurn gets an
    /// empty argument array and runs normally.
    /// </summary>
    public void HandleRequest(GamePackage gp)
    {
        string key = CommandKey.GetCmdByVal(gp.getCommand());

        if (!methlist.ContainsKey(key))
        {
            return;
        }

        System.Reflection.MethodInfo refInfo = (System.Reflection.MethodInfo)methlist[key];
        System.Reflection.ParameterInfo[] pars = (System.Reflection.ParameterInfo[])paramDec[key];
        object[] invokeParam = new object[pars.Length];
        for (int i = 0; i < pars.Length; i++)
        {
            if ((pars[i].ParameterType) == gp.GetType())
            {
                invokeParam[i] = gp;
            }
        }
        refInfo.Invoke(this, invokeParam);
    }

    /// <summary>
    /// The team passed to processEndGame is the losing team. This is called after the R_SD and
    /// R_ASK replies are sent, so R_GRS follows the reply that carried the killing blow.
    /// </summary>
    private void checkDeadForRival()
    {
            PlayerInfoOfflineServer pRivals = (PlayerInfoOfflineServer)playerInfos[rivalsPlayer];
            if (pRivals.blood <= 0)
            {
                pRivals.isDead = true;

                processEndGame(pRivals.team);
            }        
    }

    /// <summary>
    /// Removes any entry with the same user id first, since Hashtable.Add throws on a repeated key.
    /// playerInfos is created lazily; ExitPlayBoard only clears it.
    /// </summary>
    private void initPlayerInfo()
    {
        if (playerInfos == null) playerInfos = new Hashtable();
        
        MyPlayerInfo = new PlayerInfoOfflineServer(1);
        if (playerInfos.ContainsKey(MyPlayerInfo.sfsUserId))
        {
            playerInfos.Remove(MyPlayerInfo.sfsUserId);
        }
        playerInfos.Add(MyPlayerInfo.sfsUserId, MyPlayerInfo);
    }

    
    public void CreatePlayboard(GamePackage gp)
    {
        
        // The boss id comes from GameConfig's node map, so nid must name a known node. dm is only
        // stored here and is decrypted and parsed when LoadResourceComplete arrives.
        nodeId = gp.getParam("nid");
        bossId = ((Node)GameConfig.api.mapNode[nodeId]).bossId;
        diamonds = gp.getParam("dm");

        // add Player1 (host)
        // player infomation
        initPlayerInfo();
        SendResponse_CreatePlayboard();
    }
    private void SendResponse_CreatePlayboard()
    {
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_CB");
        receivePackage.addParam("ta", MyPlayerInfo.WaitingString());
        receivePackage.addParam("tb", bossId);
        receivePackage.addParam("nid", nodeId);
        
        ExtensionResponse(receivePackage);
    }

    public void ReadyGame(GamePackage gp)
    {
        // Sends R_RDG and then R_SG back to back; there is no wait for any other party.
        SendResponse_ReadyGame();
        processStartGame();
    }

    public void SendResponse_ReadyGame()
    {
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_RDG");
        receivePackage.addParam("uid", MyInfo.sfsUserId);
        receivePackage.addParam("ir", "1");
        ExtensionResponse(receivePackage);
    }

    public void processStartGame()
    {
        // Clearing isEndGame lets ChangeTurn work again after a previous match; the time stamp is
        // what processEndGame turns into a duration.
        isEndGame = false;

        _timeOfGame = Time.time;
        SendResponse_StartGame();


    }
    private void SendResponse_StartGame()
    {
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_SG");
        ExtensionResponse(receivePackage);
    }
    //#startGame_R = has no param;

    public void SendGameInfo(GamePackage gp)
    {
        // Must run before LoadResourceComplete: handleChangeTurn, called from SetupDiamondBoard,
        // reads team2[0] and the boss entry created here.
        string petId = gp.getParam("pid");
        Debug.Log("petId " + petId);
        MyPlayerInfo.InitPet(petId);

        MyPlayerInfo.isSetInfo = true;
        
        // Any boss entry with the same user id is replaced and team2 is cleared first, so
        // afterwards team2 holds only this boss.
        PlayerInfoOfflineServer playerInfoBoss = new PlayerInfoOfflineServer(2, -1);
        playerInfoBoss.InitBoss(bossId, nodeId);

        //add to pool
        if (playerInfos.ContainsKey(playerInfoBoss.sfsUserId))
        {
            playerInfos.Remove(playerInfoBoss.sfsUserId);
        }
        playerInfos.Add(playerInfoBoss.sfsUserId, playerInfoBoss);


        team2.Clear();
        team2.Add(playerInfoBoss);
        SendResponse_SendGameInfo();
    }
    private void SendResponse_SendGameInfo()
    {
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_SGI");

        receivePackage.addParam("nid", nodeId);
        // bif carries the boss and pis the local player, both as PackGamePlay strings.
        receivePackage.addParam("bif", ((PlayerInfoOfflineServer)team2[0]).PackGamePlay());
        receivePackage.addParam("pis", MyPlayerInfo.PackGamePlay());
        ExtensionResponse(receivePackage);
    }

    public  void LoadResourceComplete(GamePackage gp)
    {
        // Builds the board from the stored dm text and hands the first turn to the player.
        SetupDiamondBoard();
    }

    private void SendResponse_CreateDiamondBoard()
    {
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_CD");
        // dl is the full board from ParseDiamondBoardString and sodb the board size.
        receivePackage.addParam("dl", ParseDiamondBoardString()); 

        receivePackage.addParam("sodb", ROWS.ToString());

        ExtensionResponse(receivePackage);
    }

    /// <summary>
    /// A swap that creates no match is undone silently: no response is sent and _canPlay is set
    /// back so the player can try again. A matching swap starts a fresh playingIndex and records the
    /// "swape" action before the cascade.
    /// </summary>
    public void handleSwapDiamondEvent(Piece diamond1, Piece diamond2)
    {
        // swapPiece updates both grid slots and the pieces' row and col, so lookForMatch sees the
        // board as it would be after the move.
        swapPiece(diamond1, diamond2);
        if (lookForMatch().Count == 0)
        {
            //this player doesn't have enough requirement to process so swap back diamond
            swapPiece(diamond1, diamond2);
            _canPlay = true;
        }
        else
        {
            playingIndex.ResetIndex();
            DiamondAction diamondAction = new DiamondAction("swape");
            diamondAction.AddDiamondStr(diamond1);
            diamondAction.AddDiamondStr(diamond2);
            DiamondActionList.Add(diamondAction);
            // Starts the cascade; the R_SD reply is sent from inside it once no more runs remain.
            checkAndRemoveMatch();
        }
        
    }

#region UpdatePlaingInfo

    /// <summary>
    /// Damage steps in order: base from Config, ×1.35 truncated on a critical hit, plus maxAngry
    /// percent (integer division) when full angry, minus the rival's physic armor, clamped at zero.
    /// Example: base 100, critical gives 135, maxAngry 20 adds 135*20/100 = 27 for 162, armor 30
    /// leaves 132. The armor is spent even when it absorbs everything. Returns one segment:
    /// type,physic,-damage,blood,angry,fullAngryFlag;
    /// </summary>
    private string PhysicAttack(PlayerInfoOfflineServer activePlayerInfo, PlayerInfoOfflineServer rivalsPlayerInfo)
    {
        StringBuilder playerInfoStr = new StringBuilder();
        int damage = Config.getPhysicDamage(activePlayerInfo, rivalsPlayerInfo);

        bool isCritical = activePlayerInfo.activeMonster.HasCritical();
        if (isCritical)
        {
            damage = (int)(damage * 1.35f);
        }
        if (activePlayerInfo.isFullAngry)
        {
            damage += damage * activePlayerInfo.activeMonster.maxAngry / 100;
        }

        damage -= rivalsPlayerInfo.physicAmor;
        rivalsPlayerInfo.physicAmor = 0;

        if (damage <= 0) damage = 0;
        rivalsPlayerInfo.DecreaseBlood(damage);

        //attach string
        playerInfoStr.Append(PieceType.Physic);
        playerInfoStr.Append(',');

        playerInfoStr.Append(activePlayerInfo.physic);
        playerInfoStr.Append(',');

        // Written negated, as a change to the rival's blood.
        playerInfoStr.Append(-damage);
        playerInfoStr.Append(',');

        playerInfoStr.Append(rivalsPlayerInfo.blood);
        playerInfoStr.Append(',');
        
        playerInfoStr.Append(rivalsPlayerInfo.angry);
        playerInfoStr.Append(',');

        // The full-angry flag is reported but not cleared here; UpdateUserInfo clears it after
        // both attacks, so both receive the bonus.
        playerInfoStr.Append(CommonUtils.BoolToString(activePlayerInfo.isFullAngry));
        playerInfoStr.Append(';');

        return playerInfoStr.ToString();
    }

    /// <summary>
    /// Same formula and six-field segment as PhysicAttack, using magic damage and magic armor; the
    /// magic armor is likewise set to 0 whatever the outcome.
    /// </summary>
    private string MagicAttack(PlayerInfoOfflineServer activePlayerInfo, PlayerInfoOfflineServer rivalsPlayerInfo)
    {
        StringBuilder playerInfoStr = new StringBuilder();
        int damage = Config.getMagicDamage(activePlayerInfo, rivalsPlayerInfo);

        bool isCritical = activePlayerInfo.activeMonster.HasCritical();
        if (isCritical)
        {
            damage = (int)(damage * 1.35f);
        }

        if (activePlayerInfo.isFullAngry)
        {
            damage += damage * activePlayerInfo.activeMonster.maxAngry / 100;
        }

        damage -= rivalsPlayerInfo.magicAmor;

        if (damage <= 0) damage = 0;
        rivalsPlayerInfo.magicAmor = 0;
        rivalsPlayerInfo.DecreaseBlood(damage);
        //attach string

        playerInfoStr.Append(PieceType.Magic);        //mtk
        playerInfoStr.Append(',');

        playerInfoStr.Append(activePlayerInfo.magic);
        playerInfoStr.Append(',');

        playerInfoStr.Append(-damage);
        playerInfoStr.Append(',');

        playerInfoStr.Append(rivalsPlayerInfo.blood);
        playerInfoStr.Append(',');

        playerInfoStr.Append(rivalsPlayerInfo.angry);
        playerInfoStr.Append(',');

        playerInfoStr.Append(CommonUtils.BoolToString(activePlayerInfo.isFullAngry));
        playerInfoStr.Append(';');
        return playerInfoStr.ToString();
    }

    /// <summary>
    /// Builds the pp value of R_SD and applies the damage of the move just finished. Format:
    /// optional physic segment, optional magic segment, then a full-angry marker and ';' if either
    /// attack ran, then a dead marker. Example: physic only, not full angry, rival survives gives
    /// "&lt;physic segment&gt;0;0"; no attack and rival alive gives just "0".
    /// </summary>
    private string UpdateUserInfo()
    {
        StringBuilder playerInfoStr = new StringBuilder();
        
        if (playingIndex != null)
        {
            PlayerInfoOfflineServer activePlayerInfo = (PlayerInfoOfflineServer)playerInfos[activePlayer];
            PlayerInfoOfflineServer rivalsPlayerInfo = (PlayerInfoOfflineServer)playerInfos[rivalsPlayer];
            bool hasPlayingInfo = false;
            if (activePlayerInfo.physic > 0)
            {
                playerInfoStr.Append(PhysicAttack(activePlayerInfo, rivalsPlayerInfo));
                hasPlayingInfo = true;
            }
            // Magic is skipped once the physic hit has already brought the rival to zero blood.
            if (rivalsPlayerInfo.blood > 0 && activePlayerInfo.magic > 0)
            {
                playerInfoStr.Append(MagicAttack(activePlayerInfo, rivalsPlayerInfo));
                hasPlayingInfo = true;
            }

            // The accumulated physic and magic are consumed here, so they count for one move only.
            activePlayerInfo.physic = 0;
            activePlayerInfo.magic = 0;

            
            if (hasPlayingInfo)
            {
                // Full angry is spent only if an attack actually happened; angry then restarts
                // from 0.
                if (activePlayerInfo.isFullAngry)
                {
                    activePlayerInfo.isFullAngry = false;
                    activePlayerInfo.angry = 0;
                    playerInfoStr.Append("1");
                }
                else  playerInfoStr.Append("0"); 
                
                playerInfoStr.Append(';');
            }

            //check player dead status
            if (rivalsPlayerInfo.blood <= 0)
            {
                rivalsPlayerInfo.isDead = true;
                playerInfoStr.Append("1");
            }
            else playerInfoStr.Append("0");
        }

        return playerInfoStr.ToString();
    }
#endregion

    /// <summary>
    /// Joins actions as "type,list" separated by ';', e.g. "swape,...;remove,...;Add,..." in the
    /// order the cascade recorded them.
    /// </summary>
    string ParseDiamondActionList()
    {
        string resultStr = string.Empty;
        string connectString = string.Empty;
        foreach (DiamondAction diamondAction in DiamondActionList)
        {
            resultStr += connectString + diamondAction.actionType + ',' + diamondAction.diamondListStr;
            connectString = ";";
        }
        return resultStr;
    }

    /// <summary>
    /// Expects "dl" as "row,col;row,col". _canPlay is cleared before anything else so a second
    /// request arriving mid-move is dropped. It is set back by a swap that makes no match, and by
    /// SendRespone_ChangeTurn when the turn is the player's.
    /// </summary>
    public void SwapDiamond(GamePackage gp)
    {
        if (!_canPlay) return;
        _canPlay = false;
        // If the game has not started, the request is dropped and _canPlay stays false until the
        // next turn announcement.
        if (isStartGame)
        {
            //eg: 1,2;2,3
            string diamonds = gp.getParam("dl");
            // Coordinates are row first; a dl without two pairs, or with non-numeric parts, throws
            // from indexing or int.Parse.
            string[] gemPair = diamonds.Split(';');
            
            string[] diamond1Info = gemPair[0].Split(',');
            string[] diamond2Info = gemPair[1].Split(',');

            Piece d1 = gridPiece[int.Parse(diamond1Info[0])][int.Parse(diamond1Info[1])];
            Piece d2 = gridPiece[int.Parse(diamond2Info[0])][int.Parse(diamond2Info[1])];
            handleSwapDiamondEvent(d1, d2);
        }
    }
 
    /// <summary>
    /// Order matters: al is built before DiamondActionList is cleared, UpdateUserInfo both builds
    /// pp and applies damage before the package goes out, and checkDeadForRival runs last so any
    /// R_GRS follows R_SD. dl is either the reshuffled board or "-1".
    /// </summary>
    private void SendResponse_SwapDiamond(string newDiamondBoardStr)
    {
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_SD");
        receivePackage.addParam("al", ParseDiamondActionList());
        DiamondActionList.Clear();
        receivePackage.addParam("pp", UpdateUserInfo());

        receivePackage.addParam("dl", newDiamondBoardStr);
        
        ExtensionResponse(receivePackage);

        checkDeadForRival();
    }
    


    /// <summary>
    /// Team 1 makes the local player active, any other value the boss. R_CT goes out first; if the
    /// new active player is an NPC, its whole move, including the R_SD reply, runs synchronously
    /// before this returns.
    /// </summary>
    public void handleChangeTurn()
    {
        if (activeTeam == 1)
        {
            activePlayer= MyPlayerInfo.sfsUserId;
            rivalsPlayer = ((PlayerInfoOfflineServer)team2[0]).sfsUserId;
        }
        else
        {
            activePlayer= ((PlayerInfoOfflineServer)team2[0]).sfsUserId;
            rivalsPlayer = MyPlayerInfo.sfsUserId;
        }

        SendRespone_ChangeTurn();
        if (((PlayerInfoOfflineServer)playerInfos[activePlayer]).isNpc)
        {
            HandleBossAi(4);
        }
    }
    public void ChangeTurn()
    { 
        
        // Flips 1 and 2; once processEndGame has run it does nothing, so no further turn is given.
        if (!isEndGame)
        {
            activeTeam = activeTeam == 1 ? 2 : 1;
            handleChangeTurn();

        }
    }

    private void SendRespone_ChangeTurn()
    {
        // Setting _canPlay here keeps it in step with the turn just announced: true for team 1,
        // false while the boss plays.
        _canPlay = activeTeam == 1;
        PlayerInfoOfflineServer activePlayerInfo = (PlayerInfoOfflineServer)playerInfos[activePlayer];
        PlayerInfoOfflineServer rivalsPlayerInfo = (PlayerInfoOfflineServer)playerInfos[rivalsPlayer];

        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_CT");
        receivePackage.addParam("at", activeTeam.ToString());
        receivePackage.addParam("aui", activePlayer.ToString());
        receivePackage.addParam("rui", rivalsPlayer.ToString());
        receivePackage.addParam("auin", activePlayerInfo.PackGamePlay());
        receivePackage.addParam("ruin", rivalsPlayerInfo.PackGamePlay());
        
        ExtensionResponse(receivePackage);
    }

    //////////////////////////////////////////////////////////////////////////
    
    public void ExitPlayBoard(GamePackage gp)
    {
        // Resets the match flags and drops both players; MyPlayerInfo is recreated by
        // initPlayerInfo on the next CreatePlayboard.
        isBossTurn = false;
        isEndGame = false;
        isStartGame = false;

        team2.Clear();
        playerInfos.Clear();

        SendResponse_ExitPlayBoard();
        
    }
    private void SendResponse_ExitPlayBoard()
    {
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_EPB");
        receivePackage.addParam("uid", MyInfo.sfsUserId);
        ExtensionResponse(receivePackage);
    }
    //#exitPlayBoard_R = "uid"

    private void processEndGame(int loseTeam)
    {
        // Only the local player's flags are reset; isEndGame blocks ChangeTurn from here on.
        MyPlayerInfo.isDead = false;
        MyPlayerInfo.isReady = false;

        isEndGame = true;

        // Converts the stored start time into the match length in seconds.
        _timeOfGame = Time.time - _timeOfGame;

        SendResponse_EndGame(loseTeam);
    }
    private void SendResponse_EndGame(int loseTeam)
    {

        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_GRS");

        // The winner is the other team: losing team 1 gives 2, any other value gives 1.
        winTeam = loseTeam == 1 ? 2 : 1;
        receivePackage.addParam("wt", winTeam.ToString());

        ExtensionResponse(receivePackage);

    }

    public void BackWaitingRoom(GamePackage gp)
    {
        // Only clears the ready flag and resends the waiting info; the board and players are left
        // as they are.
        MyPlayerInfo.isReady = false;
        SendResponse_BackWaitingRoom();
    }
    private void SendResponse_BackWaitingRoom()
    {
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_BWR");
        receivePackage.addParam("ta", MyPlayerInfo.WaitingString());
        receivePackage.addParam("tb", bossId);
       
        
        ExtensionResponse(receivePackage);
    }



    ////ChangePet
    public void ChangePet(GamePackage gp)
    {
        // Echoes the requested pet id without changing MyPlayerInfo; the pet used in play is the
        // one passed to SendGameInfo.
        ReceivePackage receivePackage = new ReceivePackage();
        receivePackage.setCommand("R_CP");
        receivePackage.addParam("uid", MyInfo.sfsUserId);
        receivePackage.addParam("pid", gp.getParam("pid"));

        ExtensionResponse(receivePackage);
    }

    /// <summary>
    /// Finds adjacent swaps that would make a run of three, without changing the board. For each
    /// cell it tries the right and the down neighbour when their types differ, checking the shapes
    /// each piece would complete in its new cell. Entries are int[]{row1,col1,row2,col2} from the
    /// pieces' own fields, and the else-if chains add a pair at most once. Example: row 0 types A B
    /// A A: at col 0, A moving to col 1 lines up with cols 2 and 3, so {0,0,0,1} is added.
    /// </summary>
    public ArrayList lookForSwapDiamonds()
    {
        ArrayList diamondMatchArray = new ArrayList();

        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                Piece currentGem = gridPiece[row][col];
                if (col + 1 < COLS)
                {
                    Piece gem2 = gridPiece[row][col + 1];
                    if (currentGem.type != gem2.type)
                    {
                        // The first four cases place currentGem at col+1: a run further right, or
                        // a vertical run through col+1 centred on, above or below this row.
                        if (col + 2 < COLS && col + 3 < COLS && currentGem.type == gridPiece[row][col + 2].type
                           && currentGem.type == gridPiece[row][col + 3].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, gem2.row, gem2.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (row - 1 >= 0 && row + 1 < ROWS && currentGem.type == gridPiece[row - 1][col + 1].type
                                   && currentGem.type == gridPiece[row + 1][col + 1].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, gem2.row, gem2.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (row - 1 >= 0 && row - 2 >= 0 && currentGem.type == gridPiece[row - 1][col + 1].type
                                   && currentGem.type == gridPiece[row - 2][col + 1].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, gem2.row, gem2.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (row + 1 < ROWS && row + 2 < ROWS && currentGem.type == gridPiece[row + 1][col + 1].type
                                   && currentGem.type == gridPiece[row + 2][col + 1].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, gem2.row, gem2.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (col - 1 >= 0 && col - 2 >= 0 && gem2.type == gridPiece[row][col - 1].type
                                   && gem2.type == gridPiece[row][col - 2].type
                            )
                        {
                            int[] data = { currentGem.row, currentGem.col, gem2.row, gem2.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (row - 1 >= 0 && row + 1 < ROWS && gem2.type == gridPiece[row - 1][col].type
                                   && gem2.type == gridPiece[row + 1][col].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, gem2.row, gem2.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (row - 1 >= 0 && row - 2 >= 0 && gem2.type == gridPiece[row - 1][col].type
                                   && gem2.type == gridPiece[row - 2][col].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, gem2.row, gem2.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (row + 1 < ROWS && row + 2 < ROWS && gem2.type == gridPiece[row + 1][col].type
                                   && gem2.type == gridPiece[row + 2][col].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, gem2.row, gem2.col };
                            diamondMatchArray.Add(data);
                        }
                    }
                }

                if (row + 1 < ROWS)
                {
                    Piece downGem = gridPiece[row + 1][col];
                    if (currentGem.type != downGem.type)
                    {
                        // Down swap: the first four cases place currentGem at row+1 (horizontal in
                        // that row, or a run further down), the last four place downGem at row.
                        if (col - 1 >= 0 && col + 1 < COLS && currentGem.type == gridPiece[row + 1][col - 1].type
                                   && currentGem.type == gridPiece[row + 1][col + 1].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, downGem.row, downGem.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (col - 1 >= 0 && col - 2 >= 0 && currentGem.type == gridPiece[row + 1][col - 1].type
                                   && currentGem.type == gridPiece[row + 1][col - 2].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, downGem.row, downGem.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (col + 1 < COLS && col + 2 < COLS && currentGem.type == gridPiece[row + 1][col + 1].type
                                   && currentGem.type == gridPiece[row + 1][col + 2].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, downGem.row, downGem.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (row + 2 < ROWS && row + 3 < ROWS && currentGem.type == gridPiece[row + 2][col].type
                                   && currentGem.type == gridPiece[row + 3][col].type
                            )
                        {
                            int[] data = { currentGem.row, currentGem.col, downGem.row, downGem.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (col - 1 >= 0 && col + 1 < COLS && downGem.type == gridPiece[row][col - 1].type
                                   && downGem.type == gridPiece[row][col + 1].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, downGem.row, downGem.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (col - 1 >= 0 && col - 2 >= 0 && downGem.type == gridPiece[row][col - 1].type
                                   && downGem.type == gridPiece[row][col - 2].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, downGem.row, downGem.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (col + 1 < COLS && col + 2 < COLS && downGem.type == gridPiece[row][col + 1].type
                                   && downGem.type == gridPiece[row][col + 2].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, downGem.row, downGem.col };
                            diamondMatchArray.Add(data);
                        }
                        else if (row - 1 >= 0 && row - 2 >= 0 && downGem.type == gridPiece[row - 1][col].type
                                   && downGem.type == gridPiece[row - 2][col].type)
                        {
                            int[] data = { currentGem.row, currentGem.col, downGem.row, downGem.col };
                            diamondMatchArray.Add(data);
                        }
                    }
                }
            }
        }
        return diamondMatchArray;
    }

    private void HandleBossAi(int iqOfBoss)
    {
        // iqOfBoss is reassigned to 4 before the switch, so HandleFourthBossAi is the strategy
        // that runs whatever is passed.
        iqOfBoss = 4;
        switch (iqOfBoss)
        {
            case 1:
                HandleFirstBossAi();
                break;
            case 2:
                HandleSecondBossAi();
                break;
            case 3:
                HandleThirdBossAi();
                break;
            case 4:
                HandleFourthBossAi();
                break;
            default:
                HandleFirstBossAi();
                break;
        }
    }

    #region FirstBossAi

    private void HandleFirstBossAi()
    {
        SwapFirstAI();
    }

    private void SwapFirstAI()
    {
        ArrayList swapArr = lookForSwapDiamonds();
        // Random.Range with int bounds excludes the maximum, so any candidate can be picked. An
        // empty list would make swapArr[0] throw; the reshuffle at the end of checkAndRemoveMatch
        // leaves at least one candidate after every cascade.
        int index = UnityEngine.Random.Range(0, swapArr.Count);
        int[] bestSwap = (int[])swapArr[index];
        swapDiamondAI(bestSwap);
    }

    #endregion

    private void HandleSecondBossAi()
    {
        SwapSecondAi();
    }

    private void SwapSecondAi()
    {
        ArrayList swapArr = lookForSwapDiamonds();
        // isBossTurn is raised only around the search so trial cascades stay silent; it is lowered
        // before swapDiamondAI so the chosen swap runs the normal cascade and reply.
        isBossTurn = true;
        int[] bestSwap = lookForBestSwapSecondAI(swapArr);
        isBossTurn = false;
        swapDiamondAI(bestSwap);
    }

    #region SecondBossAi

    private bool BossUseSkill()
    {
        // The as cast yields null for a missing entry, which counts as unable to use the skill.
        PlayerInfoOfflineServer bossPlayerInfo = playerInfos[activePlayer] as PlayerInfoOfflineServer;

        if (bossPlayerInfo == null || !bossPlayerInfo.CanActiveSkill()) return false;

            HandleActiveSkill();
            return true;
    }


    /// <summary>
    /// Each candidate is tried on the live board: swap, one removal pass counted into
    /// tempBossIndex, silent refill, then types restored from saveGrid. Only types are restored;
    /// Piece objects may end up in other cells, but their row and col stay consistent with those
    /// cells. Ties keep the earlier candidate, and index 0 is returned when none beats the empty
    /// starting tally.
    /// </summary>
    public int[] lookForBestSwapSecondAI(ArrayList swapArr)
    {
        // saveGrid gets fresh Piece objects on each search, since only their type field is used.
        creatGridPiece(saveGrid);
        copyGridValue(saveGrid, gridPiece);

        _choosedBossIndex.ResetIndex();
        int returnIndex = 0;
        // Random.Range(1, 2) excludes 2, so this is always 1 and attack is ranked before magic;
        // the armor priority is 1 or 2.
        int _bossDiamondPriority = UnityEngine.Random.Range(1, 2);
        int _bossAmorPriority = UnityEngine.Random.Range(1, 3);

        for (int i = 0; i < swapArr.Count; i++)
        {
            tempBossIndex.ResetIndex();

            int x1 = ((int[])swapArr[i])[0];
            int y1 = ((int[])swapArr[i])[1];

            int x2 = ((int[])swapArr[i])[2];
            int y2 = ((int[])swapArr[i])[3];

            Piece diamond1 = gridPiece[x1][y1];
            Piece diamond2 = gridPiece[x2][y2];
            swapPiece(diamond1, diamond2);
            // With isBossTurn set, checkAndRemoveMatch removes runs once and neither refills nor
            // sends anything.
            checkAndRemoveMatch();
            if (HasBigerAmount(tempBossIndex,_choosedBossIndex, _bossDiamondPriority,_bossAmorPriority))
            {
                returnIndex = i;
                _choosedBossIndex.SetIndex(tempBossIndex);
            }
            // The silent refill takes exactly as many pooled pieces as the pass removed, so the
            // pool returns to its size before the trial.
            addNewPieces();
            copyGridValue(gridPiece, saveGrid);
        }
        return (int[])swapArr[returnIndex];
    }


    /// <summary>
    /// Lexicographic comparison of two tallies. Criteria in order: preferred damage stat (attack
    /// when damagePriority is 1, otherwise magic), the other damage stat, the stat picked by
    /// amorPriority (1 physicAmor, 2 magicAmor, 3 blood, other values skip it), then angry. At each
    /// criterion target wins if strictly greater, loses if current is non-zero, and only when both
    /// are 0 does the next one decide. Example, priority 1: attack 3 against 3 returns false;
    /// attack 0/magic 2 current against attack 0/magic 4 target returns true.
    /// </summary>
    public bool HasBigerAmount(PlayingIndex targetIndex, PlayingIndex currentIndex, int damagePriority, int amorPriority)
    {
                    
                    if (damagePriority.Equals(1))
                    {
                        if (targetIndex.attack > currentIndex.attack) return true;
                        if (currentIndex.attack > 0)
                        {
                            return false;
                        }

                        if (targetIndex.magic > currentIndex.magic) return true;
                        if (currentIndex.magic > 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (targetIndex.magic > currentIndex.magic) return true;
                        if (currentIndex.magic > 0)
                        {
                            return false;
                        }

                        if (targetIndex.attack > currentIndex.attack) return true;
                        if (currentIndex.attack > 0)
                        {
                            return false;
                        }
                    }

                    if (amorPriority.Equals(1))
                    {
                        if (targetIndex.physicAmor > currentIndex.physicAmor) return true;
                        if (currentIndex.physicAmor > 0)
                        {
                            return false;
                        }
                    }
                    else if (amorPriority.Equals(2))
                    {
                        if (targetIndex.magicAmor > currentIndex.magicAmor) return true;
                        if (currentIndex.magicAmor > 0)
                        {
                            return false;
                        }
                    }
                    else if (amorPriority.Equals(3))
                    {
                        if (targetIndex.blood > currentIndex.blood) return true;
                        if (currentIndex.blood > 0)
                        {
                            return false;
                        }
                    }
            
                    if (targetIndex.angry > currentIndex.angry) return true;
                    return false;
    }


    #endregion

    #region ThirdBossAi

    private void HandleThirdBossAi()
    {
        ArrayList swapArr = lookForSwapDiamonds();
        // Same silent search bracket as the second AI.
        isBossTurn = true;
        int[] bestSwap = lookForBestSwapThirdAI(swapArr);
        isBossTurn = false;
        SwapThirdAi(bestSwap);
    }

    public void SwapThirdAi(int[] bestSwap)
    {
        swapDiamondAI(bestSwap);
    }


    /// <summary>
    /// Unlike the second AI, a further removal pass runs when pieces dropping after the first pass
    /// form new runs, so the tally covers up to two cascade levels.
    /// </summary>
    public int[] lookForBestSwapThirdAI(ArrayList swapArr)
    {
        int returnIndex = 0;
        //copy grid value
        creatGridPiece(saveGrid);
        copyGridValue(saveGrid, gridPiece);

        _choosedBossIndex.ResetIndex();

        PlayerInfoOfflineServer bossPlayerInfo = (PlayerInfoOfflineServer)playerInfos[activePlayer];
        // Magic is ranked first when the boss monster's magic exceeds its physic; equal values
        // favour attack.
        int thirdAIDiamondPriority = bossPlayerInfo.activeMonster.GetMagic() > bossPlayerInfo.activeMonster.GetPhysic() ? 2 : 1;
        // Range(1, 3) gives 1 or 2, so blood (3) is never the armor criterion here.
        int thirdAIAmorPriority = UnityEngine.Random.Range(1, 3);

        for (int i = 0; i < swapArr.Count; i++)
        {
            tempBossIndex.ResetIndex();

            int x1 = ((int[])swapArr[i])[0];
            int y1 = ((int[])swapArr[i])[1];

            int x2 = ((int[])swapArr[i])[2];
            int y2 = ((int[])swapArr[i])[3];
            Piece diamond1 = gridPiece[x1][y1];
            Piece diamond2 = gridPiece[x2][y2];
            swapPiece(diamond1, diamond2);
            checkAndRemoveMatch();
            // No refill happens between the passes, so only runs formed by pieces falling into the
            // gaps count.
            if (lookForMatch().Count != 0)
            {
                checkAndRemoveMatch();
            }
            if (HasBigerAmount(tempBossIndex,_choosedBossIndex, thirdAIDiamondPriority, thirdAIAmorPriority))
            {
                returnIndex = i;
                _choosedBossIndex.SetIndex(tempBossIndex);
            }
            addNewPieces();
            copyGridValue(gridPiece, saveGrid);
        }
        return (int[])swapArr[returnIndex];
    }

    /// <summary>
    /// Compares one stat chosen by which of the first four list values equals curPriority: index 0
    /// attack, 1 magic, 2 angry, 3 blood, and magicAmor if none match. float Equals is exact, and
    /// entries are read in order, so the list needs four values whenever curPriority misses the
    /// earlier ones.
    /// </summary>
    public bool HasBiggerAmount(PlayingIndex plIndex, PlayingIndex comPlIndex, float curPriority, List<float> curDiamPriorityLst)
    {
        if (curPriority.Equals(curDiamPriorityLst[0]))
        {
            if (plIndex.attack > comPlIndex.attack) return true;

            return false;
        }

        if (curPriority.Equals(curDiamPriorityLst[1]))
        {
            if (plIndex.magic > comPlIndex.magic) return true;

            return false;
        }

        if (curPriority.Equals(curDiamPriorityLst[2]))
        {
            if (plIndex.angry > comPlIndex.angry) return true;
            return false;
        }

        if (curPriority.Equals(curDiamPriorityLst[3]))
        {
            if (plIndex.blood > comPlIndex.blood) return true;

            return false;
        }

        if (plIndex.magicAmor > comPlIndex.magicAmor) return true;
        return false;
    }
    #endregion

    #region FourthBossAi

    private void HandleFourthBossAi()
    {
        ArrayList swapArr = lookForSwapDiamonds();
        isBossTurn = true;
        int[] bestSwap = lookForBestSwapFourthAI(swapArr);
        isBossTurn = false;
        SwapFourthAi(bestSwap);
    }


    public void SwapFourthAi(int[] bestSwap)
    {
        swapDiamondAI(bestSwap);
    }

    /// <summary>
    /// Same search as lookForBestSwapThirdAI, except the armor criterion comes from the boss's
    /// GetAmorPriority instead of a random pick.
    /// </summary>
    public int[] lookForBestSwapFourthAI(ArrayList swapArr)
    {
        int returnIndex = 0;
        //copy grid value
        creatGridPiece(saveGrid);
        copyGridValue(saveGrid, gridPiece);

        _choosedBossIndex.ResetIndex();

        PlayerInfoOfflineServer bossPlayerInfo = (PlayerInfoOfflineServer)playerInfos[activePlayer];
        int fourthAIDiamondPriority = bossPlayerInfo.activeMonster.GetMagic() > bossPlayerInfo.activeMonster.GetPhysic() ? 2 : 1;
        int fourthAIAmorPriority = bossPlayerInfo.GetAmorPriority();

        for (int i = 0; i < swapArr.Count; i++)
        {
            tempBossIndex.ResetIndex();

            int x1 = ((int[])swapArr[i])[0];
            int y1 = ((int[])swapArr[i])[1];

            int x2 = ((int[])swapArr[i])[2];
            int y2 = ((int[])swapArr[i])[3];
            Piece diamond1 = gridPiece[x1][y1];
            Piece diamond2 = gridPiece[x2][y2];
            swapPiece(diamond1, diamond2);
            checkAndRemoveMatch();
            if (lookForMatch().Count != 0)
            {
                checkAndRemoveMatch();
            }
            if (HasBigerAmount(tempBossIndex,_choosedBossIndex, fourthAIDiamondPriority, fourthAIAmorPriority))
            {
                returnIndex = i;
                _choosedBossIndex.SetIndex(tempBossIndex);
            }
            addNewPieces();
            copyGridValue(gridPiece, saveGrid);
        }
        return (int[])swapArr[returnIndex];
    }
    #endregion


    /// <summary>
    /// Applies a chosen swap with isBossTurn false, so the cascade records actions, counts into
    /// playingIndex and sends R_SD. There is no undo path as in handleSwapDiamondEvent; candidates
    /// from lookForSwapDiamonds are built to form a run.
    /// </summary>
    public void swapDiamondAI(int[] bestSwap)
    {
        Piece diamond1 = gridPiece[bestSwap[0]][bestSwap[1]];
        Piece diamond2 = gridPiece[bestSwap[2]][bestSwap[3]];
        swapPiece(diamond1, diamond2);
        playingIndex.ResetIndex();
        DiamondAction diamondAction = new DiamondAction("swape");
        diamondAction.AddDiamondStr(diamond1);
        diamondAction.AddDiamondStr(diamond2);
        DiamondActionList.Add(diamondAction);
        checkAndRemoveMatch();
    }

    /// <summary>
    /// Copies only type, cell by cell from grid2 into grid1; both grids need a Piece in every cell.
    /// </summary>
    private void copyGridValue(Piece[][] grid1, Piece[][] grid2)
    {
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                grid1[row][col].type = grid2[row][col].type;
            }
        }
    }

    /// <summary>
    /// Piece's constructor takes (type, col, row), the same order SetupDiamondBoard uses.
    /// </summary>
    private void creatGridPiece(Piece[][] grid)
    {
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                grid[row][col] = new Piece(0,col, row);
            }
        }
    }

    /// <summary>
    /// Decrypted input is "col#row#type" entries separated by ','; column comes first here while
    /// ParseDiamondBoardString writes row first. Cells absent from the input stay null. The board
    /// reply goes out before the first R_CT, and isStartGame is set only after handleChangeTurn
    /// returns.
    /// </summary>
    public void SetupDiamondBoard()
    {
        COLS = ROWS = 7;
        Encryptor encryptor = new Encryptor();
        diamonds = encryptor.Decrypt(diamonds, MyInfo.privateKey);
        gridPiece = new Piece[ROWS][];
        saveGrid = new Piece[ROWS][];
        for (int i = 0; i < ROWS; i++)
        {
            gridPiece[i] = new Piece[COLS];
        }

        for (int i = 0; i < ROWS; i++)
        {
            saveGrid[i] = new Piece[COLS];
        }

        string[] diamondInfos = diamonds.Split(',');
            for (int c = 0; c < diamondInfos.GetLength(0); ++c)
            {
                string[] info = diamondInfos[c].Split('#');
                int column = Convert.ToInt32(info[0]);
                int row = Convert.ToInt32(info[1]);
                int type = Convert.ToInt32(info[2]);
                Piece p = new Piece(type, column, row);
                gridPiece[row][column] = p;
            }
            
        SendResponse_CreateDiamondBoard();

        // Team 1 always opens, so _canPlay is already true when the first swap can arrive.
        activeTeam = 1;
        handleChangeTurn();
        
        isStartGame = true; 

    }
    /// <summary>
    /// Rerolls every cell to a type 1–6 (Range excludes 7) until the board has no ready-made run
    /// and at least one possible swap; it loops with no attempt limit. Piece objects keep their
    /// cells, only types change.
    /// </summary>
    public void SetNewTypeForDiamondBoard()
    {
        while (true)
        {
            for (int row = 0; row < ROWS; row++)
            {
                for (int col = 0; col < COLS; col++)
                {
                    int type = UnityEngine.Random.Range(1, 7);
                    gridPiece[row][col].type = type;
                }
            }
            if (lookForMatch().Count == 0 && lookForSwapDiamonds().Count != 0)
            {
                break;
            }
        }
    }
    /// <summary>
    /// Row-major "row#col#type#1#multiple" entries joined by ','. Example: a type 3 piece at row 2,
    /// col 5 with multipleValue 1 becomes "2#5#3#1#1".
    /// </summary>
    public string ParseDiamondBoardString()
    {
        string resultStr = string.Empty;
        string connectString = string.Empty;
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                resultStr += connectString + ParseDiamondInfo(gridPiece[row][col]);
                connectString = ",";
            }
        }
        return resultStr;
    }

    private string ParseDiamondInfo(Piece piece)
    {
        return piece.row.ToString() + '#'
            + piece.col + '#'
            + piece.type + '#'
            + 1          + '#'
            + piece.multipleValue;
    }


    /// <summary>
    /// Returns each run of three or more as an ArrayList of Pieces, horizontal runs first, then
    /// vertical. A piece in both a row run and a column run appears in two lists, which
    /// checkAndRemoveMatch deduplicates. After a run the index jumps past it: a run at cols 1–4
    /// sets col to 4 and the loop's ++ resumes at 5. Starts stop before the last two cells because
    /// a shorter tail cannot hold three.
    /// </summary>
    public ArrayList lookForMatch()
    {
        ArrayList diamondMatchArray = new ArrayList();
        ArrayList tempMatchArray;
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS - 2; col++)
            {
                if (gridPiece[row][col] != null)
                {
                    tempMatchArray = getMatchHoriz(row, col);
                    if (tempMatchArray.Count > 2)
                    {
                        diamondMatchArray.Add(tempMatchArray);
                        col += tempMatchArray.Count - 1;
                    }
                }
            }
        }

        for (int col = 0; col < COLS; col++)
        {
            for (int row = 0; row < ROWS - 2; row++)
            {
                if (gridPiece[row][col] != null)
                {
                    tempMatchArray = getMatchVert(row, col);
                    if (tempMatchArray.Count > 2)
                    {
                        diamondMatchArray.Add(tempMatchArray);
                        row += tempMatchArray.Count - 1;
                    }
                }
            }
        }
        return diamondMatchArray;
    }

    /// <summary>
    /// Collects the start cell's piece and the consecutive same-type pieces to its right, stopping
    /// at a null cell, a different type or the edge.
    /// </summary>
    public ArrayList getMatchHoriz(int row, int col)
    {
        ArrayList tempMatchArray = new ArrayList();
        tempMatchArray.Add(gridPiece[row][col]);

        for (int i = 1; col+i<COLS; i++)
        {
            var startGem = gridPiece[row][col];

            if (startGem != null)
            {
                if (gridPiece[row][col + i] == null)
                {
                    break;
                }
                else if (startGem.type == gridPiece[row][col + i].type)
                {
                    tempMatchArray.Add(gridPiece[row][col + i]);
                }
                else
                {
                    return tempMatchArray;
                }
            }
            else
            {
                break;
            }
        }
        return tempMatchArray;
    }

    /// <summary>
    /// Vertical counterpart of getMatchHoriz, walking down through increasing rows.
    /// </summary>
    public ArrayList getMatchVert(int row, int col)
    {
        ArrayList tempMatchArray = new ArrayList();
        tempMatchArray.Add(gridPiece[row][col]);

        for (int i = 1; row+i<ROWS; i++)
        {
            var startGem = gridPiece[row][col];

            if (startGem != null)
            {
                if (gridPiece[row+i][col] == null)
                {
                    break;
                }
                else if (startGem.type == gridPiece[row+i][col].type)
                {
                    tempMatchArray.Add(gridPiece[row + i][col]);
                }
                else
                {
                    return tempMatchArray;
                }
            }
            else
            {
                break;
            }
        }
        return tempMatchArray;
    }

    /// <summary>
    /// Reuses the first pooled piece for the given cell; with an empty pool it returns null and
    /// leaves the cell unchanged.
    /// </summary>
    private Piece AddPiece(int row, int col, int type)
    {
        if (poolPiece.Count > 0)
        {
            Piece newDiamond = poolPiece[0] as Piece;
            poolPiece.RemoveAt(0);
            newDiamond.row = row;
            newDiamond.col = col;
            newDiamond.type = type;
            gridPiece[row][col] = newDiamond;
            return newDiamond;
        }
        return null;
    }

    /// <summary>
    /// Exchanges both the grid slots and the pieces' row and col, using coordinates read before any
    /// write; calling it twice with the same pieces restores the board.
    /// </summary>
    private void swapPiece(Piece gem1, Piece gem2)
    {
        int gem1Row = gem1.row;
        int gem1Col = gem1.col;

        int gem2Row = gem2.row;
        int gem2Col = gem2.col;

        gem1.row = gem2Row;
        gem1.col = gem2Col;

        gem2.row = gem1Row;
        gem2.col = gem1Col;

        gridPiece[gem1Row][gem1Col] = gem2;
        gridPiece[gem2Row][gem2Col] = gem1;
    }

    /// <summary>
    /// Maps a removed piece's type to its counter; Physic pieces count as attack, and types outside
    /// these six constants are ignored.
    /// </summary>
    public void updateIndex(PlayingIndex pi, int diamondType)
    {
        switch (diamondType)
        {
            case PieceType.MagicAmor:
                pi.magicAmor++;
                break;

            case PieceType.PhysicAmor:
                pi.physicAmor++;
                break;

            case PieceType.Blood:
                pi.blood++;
                break;

            case PieceType.Physic:
                pi.attack++;
                break;

            case PieceType.Angry:
                pi.angry++;
                break;

            case PieceType.Magic:
                pi.magic++;
                break;
        }
    }

    /// <summary>
    /// Moves every piece above the removed cell down one row, walking upward, and updates each
    /// moved piece's row. Because row is updated, later pieces in the same removal list are found
    /// at their shifted cells. Example: removing row 3 moves rows 2, 1, 0 to 3, 2, 1 and leaves row
    /// 0 null.
    /// </summary>
    void affectAbove(Piece pieceData)
    {
        for (int i = (pieceData.row - 1); i >= 0; i--)
        {
            if (gridPiece[i][pieceData.col] != null)
            {
                // The pre-increment adds 1 to row; assigning the result back does not add a second
                // time.
                gridPiece[i][pieceData.col].row = ++gridPiece[i][pieceData.col].row;
                gridPiece[i + 1][pieceData.col] = gridPiece[i][pieceData.col];
                gridPiece[i][pieceData.col] = null;
            }
        }
    }

    /// <summary>
    /// Fills every null cell with a pooled piece of random type 1–6.
    /// </summary>
    private void addNewPieces()
    {
        // Player mode records an "Add" action and calls checkAndRemoveMatch again, so refills that
        // form new runs continue the cascade, each level one call deeper.
        if (!isBossTurn)
        {
            int pieceAmount = 0;
            DiamondAction diamondAction = new DiamondAction("Add");
            for (int col = 0; col < COLS; col++)
            {
                // Columns are scanned bottom-up, which sets the order of pieces in the Add action.
                for (int row = ROWS - 1; row >= 0; row--)
                {
                    if (gridPiece[row][col] == null)
                    {
                        int type = UnityEngine.Random.Range(1, 7);
                        AddPiece(row, col, type);
                        pieceAmount++;
                        diamondAction.AddDiamondStr(gridPiece[row][col]);
                    }
                }
            }
            DiamondActionList.Add(diamondAction);
            checkAndRemoveMatch();
        }

        else
        {
            // Boss mode only fills holes, leaving the trial board ready for copyGridValue.
            for (int col = 0; col < COLS; col++)
            {
                for (int row = ROWS - 1; row >= 0; row--)
                {
                    if (gridPiece[row][col] == null)
                    {
                        int type = UnityEngine.Random.Range(1, 7);
                        AddPiece(row, col, type);
                    }
                }
            }
        }

    }

    /// <summary>
    /// One removal pass, then, outside boss mode, refill and recursion until no run remains. On a
    /// stable board the reply is sent from the innermost call, with the full board if it had to be
    /// reshuffled for lack of moves, otherwise "-1". In boss mode a stable board sends nothing.
    /// </summary>
    private void checkAndRemoveMatch()
    {
        ArrayList RemoveMatch = lookForMatch();

        if (RemoveMatch.Count != 0)
        {

            DiamondAction diamondAction = new DiamondAction("remove");
            ArrayList diamondNeedToRemove = new ArrayList();

            for (int i = 0; i < RemoveMatch.Count; i++)
            {
                ArrayList pieceDatalist = (ArrayList)RemoveMatch[i];

                for (int m = 0; m < pieceDatalist.Count; m++)
                {
                    Piece pieceDataTmp = (Piece)pieceDatalist[m];

                    // Pieces shared by a row run and a column run are counted and removed once.
                    if (!diamondNeedToRemove.Contains(pieceDataTmp))
                    {
                        if (isBossTurn)
                        {
                            updateIndex(tempBossIndex, pieceDataTmp.type);
                        }
                        else
                        {
                            updateIndex(playingIndex, pieceDataTmp.type);
                            diamondAction.AddDiamond(pieceDataTmp);
                        }
                        diamondNeedToRemove.Add(pieceDataTmp);
                    }
                }
                pieceDatalist.Clear();
            }

            if (!isBossTurn)
            {
                //get player info
                PlayerInfoOfflineServer pl = (PlayerInfoOfflineServer)playerInfos[activePlayer];
                // Called with the active player's info while the removed pieces still occupy their
                // cells.
                diamondAction.ParseDiamondLst(pl);
            }
            //remove diamonds
            foreach (Piece pieceData in diamondNeedToRemove)
            {
                // Cells are nulled and collapsed one piece at a time; affectAbove keeps later
                // entries' row fields current.
                gridPiece[pieceData.row][pieceData.col] = null;
                poolPiece.Add(pieceData);
                affectAbove(pieceData);
            }
            diamondNeedToRemove.Clear();
            RemoveMatch.Clear();
            if (!isBossTurn)
            {
                DiamondActionList.Add(diamondAction);
                addNewPieces();
            }
        }


        else if (!isBossTurn)
        {
            string DBString;
            // The reshuffle happens before the reply, so the client receives a board with at least
            // one possible swap.
            if (lookForSwapDiamonds().Count == 0)
            {
                SetNewTypeForDiamondBoard();
                DBString = ParseDiamondBoardString();
            }
            else
            {
                DBString = "-1";
            }

            // Reached once per move, at the end of the cascade.
            SendResponse_SwapDiamond(DBString);
        }
    }


    public void ActiveSkill(GamePackage gp)
    {
        // CanActiveSkill is checked on MyPlayerInfo, while HandleActiveSkill acts for the current
        // activePlayer.
        if (MyPlayerInfo.CanActiveSkill())
        {
            HandleActiveSkill();
        }
    }
    
    /// <summary>
    /// Fixed 1000 physic and 1000 magic, each reduced by the rival's matching armor, which is then
    /// spent. Example: armor 200 and 50 give 800 + 950 = 1750 damage. Neither part is clamped at
    /// zero here, unlike PhysicAttack and MagicAttack. The active player's angry is reset to 0.
    /// </summary>
    private void HandleActiveSkill()
    {
        PlayerInfoOfflineServer activePlayerInfo = (PlayerInfoOfflineServer)playerInfos[activePlayer];
        PlayerInfoOfflineServer rivalsPlayerInfo = (PlayerInfoOfflineServer)playerInfos[rivalsPlayer];
        int physic = 1000;
        int magic = 1000;

        physic -= rivalsPlayerInfo.physicAmor;
        magic -= rivalsPlayerInfo.magicAmor;
        rivalsPlayerInfo.physicAmor = rivalsPlayerInfo.magicAmor = 0;

        int damage = physic + magic;

        activePlayerInfo.angry -= activePlayerInfo.angry;

        rivalsPlayerInfo.DecreaseBlood(damage);
        ReceivePackage receivePackage = new ReceivePackage("R_ASK");
        // assi fields: damage, rival blood, angry twice, physic part, magic part, then 1 if the
        // rival is at or below 0 blood, else 0.
        StringBuilder activeSkillInfoStr = new StringBuilder();
        activeSkillInfoStr.Append(damage);
        activeSkillInfoStr.Append(',');
        activeSkillInfoStr.Append(rivalsPlayerInfo.blood);
        activeSkillInfoStr.Append(',');
        activeSkillInfoStr.Append(activePlayerInfo.angry);
        activeSkillInfoStr.Append(',');
        activeSkillInfoStr.Append(activePlayerInfo.angry);
        activeSkillInfoStr.Append(',');
        activeSkillInfoStr.Append(physic);
        activeSkillInfoStr.Append(',');
        activeSkillInfoStr.Append(magic);
        activeSkillInfoStr.Append(',');
        activeSkillInfoStr.Append(rivalsPlayerInfo.blood <= 0 ? 1 : 0);
        receivePackage.addParam("assi",activeSkillInfoStr.ToString());
        // R_ASK is sent before the end-game check, so a lethal skill's R_GRS follows it.
        ExtensionResponse(receivePackage);
        checkDeadForRival();
    }

    /// <summary>
    /// Sets multipleValue to 1 on every cell; every cell must hold a Piece.
    /// </summary>
    private void ResetDiamondMultipleValue()
    {
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                gridPiece[row][col].multipleValue = 1;
            }
        }
    }
}
