/*
 * Shared match state with teams, player infos, active pieces, turn and status flags, and
 * hashtables that subclasses fill.
 */
using System.Collections;
using System.Collections.Generic;

public class BaseLogicPlay
{
    /// <summary>
    /// Starts at -1 until a winning team is assigned.
    /// </summary>
    public int winteam = -1;
    public Hashtable leftTeam;
    public Hashtable rightTeam;
    public string newDiamondBoardStr=string.Empty;
    protected Hashtable methlist = new Hashtable();
    protected Hashtable paramDec = new Hashtable();
    public string nodeId;
    public bool isMyTurn;
    public Hashtable playerInfos = new Hashtable();
    public List<ActivePieceInfo> activePieceInfos = new List<ActivePieceInfo> ();
    public PlayerInfo activePlayer;
    public PlayerInfo rivalsPlayer;
    public bool isDead;
    public bool isAngry;
    public ActiveSkillInfo skillInfo;
}
