/*
 * Runs the client side of a boss hunt against the offline server. Requests go out as GamePackage
 * commands to OfflineServer.api. Replies come back through HandleServerResponse, which looks up a
 * public method by the name CommandKey.GetCmdByVal gives for the reply's command and invokes it by
 * reflection. The constructor builds that name-to-method table, so handler names must match those
 * command names. init must run before turn replies, because GetPlayerInfoByUserId reads the team
 * tables it fills; results are passed on to the Controller.
 */
using System;

using Sfs2X.Entities.Data;
using System.Reflection;
using System.Collections;
using Sfs2X.Entities;
public class HuntBossLogic : BaseLogicPlay
{
	readonly Controller _controller;
	public HuntBossLogic (Controller controller)
	{
		
		// Overloaded methods share a name, so only the first one that GetMethods returns is kept.
		System.Type thisType = this.GetType();
		MethodInfo[] methods = thisType.GetMethods();
		foreach (MethodInfo minfo in methods) {
			ParameterInfo[] pinfo = minfo.GetParameters();
			if (!methlist.Contains(minfo.Name)) 
			{
				methlist.Add(minfo.Name, minfo);
				paramDec.Add(minfo.Name, pinfo);
			}
			
		}
		_controller = controller;
		playerInfos = new Hashtable ();
	}

	public void HandleServerResponse(ReceivePackage rp) {
		string name = CommandKey.GetCmdByVal( rp.getCommand());
		if (!methlist.ContainsKey(name)) return;
		MethodInfo method = (MethodInfo) methlist[name];
		ParameterInfo[] parameter = (ParameterInfo[]) paramDec[name];
		object[] para = new object[parameter.Length];
		
		// Only parameters whose type equals the package's runtime type receive it; all others are
		// passed as null.
		for (int i = 0; i < parameter.Length; i++) {
			if (parameter[i].ParameterType == rp.GetType()) 
				para[i] = rp;
		}
		
		method.Invoke(this, para);
	}

	public void init(string nid, PlayerInfo leftPlayer, PlayerInfo rightPlayer) {
		
		nodeId = nid;
		leftTeam = new Hashtable ();
		rightTeam = new Hashtable ();
		
		// playerInfos is created once in the constructor, so calling init again with the same ids,
		// or with equal left and right ids, throws on the duplicate key.
		leftTeam.Add (leftPlayer.userid, leftPlayer);
		rightTeam.Add (rightPlayer.userid, rightPlayer);

		playerInfos.Add (leftPlayer.userid, leftPlayer);
		playerInfos.Add (rightPlayer.userid, rightPlayer);
	}

	public void ResCreateDiamond(ReceivePackage rp){
		_controller.CreateDiamonds(rp.getParamByKey("dl"));
		
		GamePackage gp = new GamePackage ();
		gp.setCommand ("RDG");
		OfflineServer.api.HandleRequest(gp);

	}
	public void ChangeTurn(){
	
		GamePackage gp = new GamePackage ();
		gp.setCommand ("CT");
		OfflineServer.api.HandleRequest (gp);

	}

	public void ResChangeTurn(ReceivePackage rp){
		string auis = rp.getParamByKey("aui");
		string ruis = rp.getParamByKey("rui");
		
		activePlayer = GetPlayerInfoByUserId(System.Convert.ToInt32(auis));
		rivalsPlayer = GetPlayerInfoByUserId(System.Convert.ToInt32(ruis));
		
		isMyTurn = activePlayer.userid == MyInfo.sfsUserId;
		
		_controller.HandleChangeTurn ();

	}
	public PlayerInfo GetPlayerInfoByUserId(int userId){
		if (leftTeam.ContainsKey(userId)) {
			return (PlayerInfo) leftTeam[userId];
		} else if (rightTeam.ContainsKey(userId)) {
			return (PlayerInfo) rightTeam[userId];
		}
		return null;
	}

	
	//swap diamond
	public void SwapDiamond(PieceController piece1, PieceController piece2){
		SendServerSwapDiamond (piece1, piece2, "SD");

	}

	protected void SendServerSwapDiamond(PieceController piece1, PieceController piece2, string command){
		// Both pieces are sent as "row,col,type;row,col,type", for example "1,2,3;1,3,4".
		string diamondsStr = piece1.row + "," + piece1.col  + ","+  piece1.type + ";" + piece2.row + ","+ piece2.col + "," + piece2.type;
		GamePackage package = new GamePackage ();
		package.setCommand (command);
		package.addParam("dl", diamondsStr);
		OfflineServer.api.HandleRequest (package);
	}
	
	public void ResSwapDiamond(ReceivePackage rp) {
		string team = rp.getParamByKey("tin");
		newDiamondBoardStr = rp.getParamByKey("dl");
		ParseSwapedPieceInfo(rp.getParamByKey("pp"));

		_controller.HandleSwapDiamond(team,newDiamondBoardStr, rp.getParamByKey("al").Split (';'));
	}
	
	/// <summary>
	/// The last field is the dead flag and the one before it is the angry flag, each true only for
	/// "1"; every earlier field is one piece record. For example, "a;b;1;0" parses a and b, sets
	/// isAngry true and sets isDead false.
	/// </summary>
	private void ParseSwapedPieceInfo(string activePieceInfoString){
		activePieceInfos.Clear ();
		isAngry = false;
		string[] pieceInfors = activePieceInfoString.Split (';');
		for(int i = 0 ; i < pieceInfors.Length; i++) {
			string pieceInfor = pieceInfors[i];
			if(i == pieceInfors.Length - 1) {
				isDead = pieceInfors[i].Equals("1");
			} else if(i == pieceInfors.Length - 2) {
				isAngry = pieceInfors[i].Equals("1");
			} else {
				ActivePieceInfo pieceInfo = new ActivePieceInfo();
				pieceInfo.SetValueWithString(pieceInfor);
				activePieceInfos.Add(pieceInfo);
			}
		}
	}
	
	
	public void ResGameResult(ReceivePackage rp) {
		winteam = System.Convert.ToInt32( rp.getParamByKey("wt"));
	}
	

	public PlayerInfo GetMyPlayerInfo() {
		return playerInfos [MyInfo.sfsUserId] as PlayerInfo;
	}
}
