/*
 * Runs one arena match on the client. Server packages enter HandleServerResponse, which calls the
 * public method whose name matches the decoded command, so ResChangeTurn, ResSwapDiamond,
 * ResGameResult, init and CancelArenaMatch act as handlers. Handlers split separated strings into
 * player and piece state kept in public fields, then pass results to the ArenaPlayController.
 * ChangeTurn and SwapDiamond only send room requests; their effect arrives with the matching
 * response. init must run before the turn and result handlers, because those resolve user ids
 * against leftPlayer and rightPlayer.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;
public class ArenaPlayLogic : BaseLogicPlay
{
    private readonly ArenaPlayController _controller;

    public bool isMyTurn;
    public PlayerInfo leftPlayer;
    public PlayerInfo rightPlayer;
    public PlayerInfo activePlayer;
    public PlayerInfo rivalsPlayer;

    public List<ActivePieceInfo> activePieceInfos = new List<ActivePieceInfo>();

    public bool isDead;
    public bool isAngry;
    public string newDiamondBoardStr = string.Empty;

    public bool endgame;

    private string result = string.Empty;

    /// <summary>
    /// Turn counter that ChangeTurn sends back to the server; it stays 0 until the first
    /// ResChangeTurn stores the server's value.
    /// </summary>
    private int turnOfGame;

    /// <summary>
    /// These two tables are filled once in the constructor and read by HandleServerResponse, both
    /// keyed by the same method name.
    /// </summary>
    protected Hashtable methlist = new Hashtable();
    protected Hashtable paramDec = new Hashtable();

    #region Construceted
    public ArenaPlayLogic(ArenaPlayController controller)
    {
        // GetMethods returns public methods, inherited ones included; for an overloaded name only
        // the first one returned is kept, since later entries with a name already present are
        // skipped.
        Type _type = this.GetType();
        MethodInfo[] methods = _type.GetMethods();

        foreach (var _info in methods)
        {
            ParameterInfo[] param = _info.GetParameters();
            if (!methlist.Contains(_info.Name))
            {
                methlist.Add(_info.Name, _info);
                paramDec.Add(_info.Name, param);
            }
        }
        _controller = controller;
    }
    #endregion

    public void HandleServerResponse(GamePackage gp)
    {
        string cmd = CommandKey.GetCmdByVal(gp.getCommand());
        // Commands with no public method of the same name are dropped silently.
        if (!methlist.ContainsKey(cmd))
            return;
        MethodInfo func = (MethodInfo)methlist[cmd];
        ParameterInfo[] param = (ParameterInfo[])paramDec[cmd];
        // Parameters whose type is exactly the package's runtime type receive the package; a
        // handler with any other parameter gets null for it.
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

    public void init(GamePackage gp)
    {
        string _aInfosStr = gp.getParam().GetUtfString("ta");
        string _bInfosStr = gp.getParam().GetUtfString("tb");
        leftPlayer = new PlayerInfo();
        leftPlayer.SetArenaInfo(_aInfosStr.Split(new[] { ',' }));
        rightPlayer = new PlayerInfo();
        rightPlayer.SetArenaInfo(_bInfosStr.Split(new[] {','}));

        _controller.CreateDiamonds(gp.getParam().GetUtfString("dl"));
        
    }

    public void ChangeTurn()
    {
        var gp = new GamePackage();
        gp.setCommand("CT");
        gp.getParam().PutInt("tog", turnOfGame);
        GameController.api.SendRoomRequest(gp, MyInfo.currentRoom);
    }

    public void ResChangeTurn(GamePackage gp)
    {
        var activeUserId = gp.getParam().GetInt("aui");
        var rivalUserId = gp.getParam().GetInt("rui");
        activePlayer = GetPlayerInfoByUserId(activeUserId);
        rivalsPlayer = GetPlayerInfoByUserId(rivalUserId);

        // Turn ownership comes only from comparing the active id with the local user id; the rival
        // id just selects rivalsPlayer.
        isMyTurn = activeUserId == MyInfo.sfsUserId;

        turnOfGame = gp.getParam().GetInt("tog");
        _controller.HandleChangeTurn();

    }

    public PlayerInfo GetPlayerInfoByUserId(int userId)
    {
        if (leftPlayer.userid.Equals(userId))
        {
            return leftPlayer;
        }
        // Returns null when the id matches neither side.
        return rightPlayer.userid.Equals(userId) ? rightPlayer : null;
    }

    public void SwapDiamond(PieceController piece1, PieceController piece2)
    {
        var pieceString = piece1.row + "," + piece1.col + "," + piece1.type + ";" + piece2.row + "," + piece2.col + "," + piece2.type;
        var gp = new GamePackage();
        gp.setCommand("SD");
        gp.addParam("dl", pieceString);
        GameController.api.SendRoomRequest(gp, MyInfo.currentRoom);
        
    }

    public void ResSwapDiamond(GamePackage gp)
    {
        newDiamondBoardStr = gp.getParam().GetUtfString("dl");

        ParseSwapedPieceInfo(gp.getParam().GetUtfString("pp"));
        _controller.HandleSwapDiamond(newDiamondBoardStr, gp.getParam().GetUtfString("al").Split(new[] { ';' }));
    }

    private void ParseSwapedPieceInfo(string activePieceInfoString)
    {
        activePieceInfos.Clear();
        isAngry = false;
        var pieceInfors = activePieceInfoString.Split(new[] { ';' });
        for (int i = 0; i < pieceInfors.Length; i++)
        {
            string pieceInfor = pieceInfors[i];
            // The last two entries are flags, not pieces: for "p1;p2;1;0" p1 and p2 become
            // ActivePieceInfo entries, isAngry is true and isDead is false. Split always yields at
            // least one entry, so isDead is always reassigned, while a one-entry string leaves
            // isAngry at the false set above.
            if (i == pieceInfors.Length - 1)
            {
                isDead = pieceInfors[i].Equals("1");
            }
            else if (i == pieceInfors.Length - 2)
            {
                isAngry = pieceInfors[i].Equals("1");
            }
            else
            {
                var pieceInfo = new ActivePieceInfo();
                pieceInfo.SetValueWithString(pieceInfor);
                activePieceInfos.Add(pieceInfo);
            }
        }
    }

    public void ResGameResult(GamePackage gp)
    {
        var isEnd = gp.getParam().GetBool("if");
        result = gp.getParam().GetUtfString("rs");
        if (isEnd)
        {
            ProcessEndGame();
        }
    }

    public void ProcessEndGame()
    {
        if (result != string.Empty)
        {
            // Expects two hash-separated players of five comma-separated integers each, user id
            // first and score last; for "5,1,2,3,100#7,0,1,2,40" user 5 scores 100 and user 7
            // scores 40. Missing fields throw IndexOutOfRangeException and non-numeric ones
            // FormatException.
            var r = result.Split(new[] { "#" }, StringSplitOptions.None);
            var p1 = r[0].Split(new[] { ","}, StringSplitOptions.None);
            var p2 = r[1].Split(new[] { ","}, StringSplitOptions.None);
            int userid1 = Convert.ToInt32(p1[0]);
            var c1 = Convert.ToInt32(p1[1]);
            var d1 = Convert.ToInt32(p1[2]);
            var e1 = Convert.ToInt32(p1[3]);
            var p1Score = Convert.ToInt32(p1[4]);
            int userid2 = Convert.ToInt32(p2[0]);
            var c2 = Convert.ToInt32(p2[1]);
            var d2 = Convert.ToInt32(p2[2]);
            var e2 = Convert.ToInt32(p2[3]);
            var p2Score = Convert.ToInt32(p2[4]);

            var p1Info = GetPlayerInfoByUserId(userid1);
            var p2info = GetPlayerInfoByUserId(userid2);
            _controller.ShowResult(p1Info, c1, d1, e1, p1Score, p2info, c2, d2, e2, p2Score);
        }
    }

    public void CancelArenaMatch(GamePackage gp)
    {
        // HandleReLogin unsubscribes itself, so the confirm handler fires once per cancellation.
        Notice.confirm += HandleReLogin;
        GameController.api.ShowNotice("Match cancel because someone refuse it!");
    }

    private void HandleReLogin()
    {
        Notice.confirm -= HandleReLogin;
        _controller.Close();
    }
}
