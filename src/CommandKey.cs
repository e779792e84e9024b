/*
 * Holds the short string codes that name each request sent to the game server and each response
 * received from it, and builds a reverse lookup from a code back to its constant's name.
 * Reflection fills the lookup when the first CommandKey is constructed, so GetCmdByVal only finds
 * codes after at least one instance exists. The table and its flag are static and shared by every
 * instance, while the codes themselves are compile-time constants that can be used without any
 * instance.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
public class CommandKey
{
	//Request
	public const string GetNewDataOfGame = "GND";
	public const string GetUsersInLobby = "GUIL";
	public const string GetUserInfo = "G_UI";
	public const string ExitPlayBoard = "EPB";
	public const string BackToMapBoss = "BMB";
	public const string ReadyGame = "RDG";
	public const string SendInvitePlayer = "SIP";
	public const string SwapDiamond = "SD";
	public const string ChangeTurn = "CT";
	public const string LoadResourceComplete = "LRC";
	public const string BackWaitingRoom = "BWR";
	public const string JoinPlayboard = "JPB";
	public const string JoinPlayboardFromClub = "JPBFC";
	public const string SendGameInfo = "SGI";
	public const string UpgradePet = "UGP";
	public const string ChangePet = "CP";
	public const string KickPlayer = "KP";
	public const string CombinePet = "COP";
	public const string UseSkill = "US";
	public const string ChangeGamePlayPet = "CGP";
	public const string CompleteCombinedPetAnimation = "CCPA";
	public const string ActiveSkill = "ASK";
	public const string UpgradePetLevel = "UGPL";
	public const string GetStatusPlayboardsOfOnlineNode = "GSON";
	public const string GetPlayBoardsOfNode = "GPBN";
	public const string ChatGame = "CHG";
	public const string GetRandomUser = "GRU";
	public const string ArenaSearching = "ARS";
	public const string ArenaStopSearching = "ARSS";
	public const string MatchCompetitor = "MC";
	public const string LoadArenaCompleted = "LAC";
	public const string CancelArenaMatch = "CAM";

	//Response
	public const string ResJoinLobby = "R_JLB";
	public const string ResCreateDiamond = "R_CD";
	public const string ResSwapDiamond = "R_SD";
	public const string ResChangeTurn = "R_CT";
	public const string ResUseCard = "R_UC";
	public const string ResUsedBossCard = "R_UBC";
	public const string ResGameResult = "R_GRS";
	public const string ResUpgradePet = "R_UGP";
	public const string ResConnectFail = "R_CF";
	public const string ResConnectLost = "R_CL";
	
	/// <summary>
	/// Login results use whole words rather than short codes.
	/// </summary>
	public const string ResLoginSuccess = "LOGIN_SUCCESS";
	public const string ResLogOutSmartFox = "R_LOSF";
	
	public const string ResGetNewDataOfGame = "R_GND";
	public const string ResUsersInLobby = "R_UIL";
	public const string ResponseLoginFailure = "LOGIN_FAIL";
	public const string ResCreatePlayboardFromClub = "R_CPBFC";
	public const string ResUserInfo = "R_UI";
	public const string ResExitPlayBoard = "R_EPB";
	public const string ResUserJoinPlayBoard = "R_UJP";
	public const string ResReadyGame = "R_RDG";
	public const string ResReceiveInvitation = "R_SIP";
	public const string ResStartGame = "R_SG";
	public const string ResSendGameInfo = "R_SGI";
	public const string ResBackWaitingRoom = "R_BWR";
	public const string ReActiveChangeTurn = "RACT";
	public const string ResBackMapBoss = "R_BMB";
	public const string ResChangePet = "R_CP";
	public const string ResKickPlayer = "R_KP";
	public const string ResCombinePet = "R_COP";
	public const string ResUseSkill = "R_US";
	public const string ResChangeGamePlayPet = "R_CGP";
	public const string ResCompleteCombinedPetAnimation = "R_CCPA";
	public const string ResActiveSkill = "R_ASK";
	public const string ResUpgradePetLevel = "R_UGPL";
	public const string ResGetStatusPlayboardsOfOnlineNode = "R_GSON";
	public const string ResGetPlayBoardsOfNode = "R_GPBN";
	public const string ResCantJoin = "R_CJP";
	public const string ResCantJoinFromClub = "R_CJPFC";
	public const string ResInvalidTime = "R_IVT";
	public const string ResInvalidPet = "R_IVP";
	public const string ResChatGame = "R_CHG";
	public const string ResGetRandomUser = "R_GRU";
	public const string ConquerSuccess ="CS";
	public const string ResConquerSuccess ="R_CS";

	/// <summary>
	/// These use an S_ prefix instead of R_.
	/// </summary>
	public const string SerUserInfo = "S_UI";
	public const string SerBossInfo = "S_BI";
	public const string SerBossMap = "S_BM";
	
	public const string InitData = "IID";
	public const string ResInitData = "R_IID";
	public const string ResNotEnoughPower = "R_NEP";
	public const string RequestJoinMultibossEvent = "RJME";
	public const string ResAcceptJoinMultibossEvent = "R_AJME";
	public const string GetServerInfo = "GSI";
	public const string NoticeStopSearchingMatch = "NSSM";
	public const string LogIpVersion = "LIP";


	//Club, avatar
	public const string GetUsersInClub = "GACM";
	public const string ResGetUsersInClub = "R_GACM";
	public const string UpdateLogo = "UL";
	public const string NoticeUserLeaveClub = "NUL";
	public const string ResNoticeUserLeaveClub = "R_NUL";
	public const string ResUpdateLogo = "R_UL";
	public const string NoticeKickOutMember = "NKO";
	public const string ResNoticeKickOutMember = "R_NKO";
	public const string ResGetServerInfo = "R_GSI";
	
	public const string AttackHome = "ATH";
	public const string ResAttackHome = "R_ATH";
	public const string ResAttackHomeFail = "R_ATHF";
	public const string SearchHome = "SH";
	public const string ResSearchHome = "R_SH";
	public const string CreatePlayboard = "CB";
	public const string ResCreatePlayboard = "R_CB";
	public const string ResMaintainConquer = "R_MC";

	public const string ExitGameSoon = "EGS";
	
	/// <summary>
	/// GetFields without binding flags returns only public fields, so it collects every const here
	/// but skips the private KeyList and _isInit. Each code is stored as the key with the field
	/// name as the value, e.g. "R_SD" maps to "ResSwapDiamond".
	/// </summary>
	public CommandKey ()
	{
		if (!_isInit) {
			Type t = this.GetType ();
			FieldInfo[] fields = t.GetFields ();
			foreach (FieldInfo f in fields) {
				// Hashtable.Add throws ArgumentException on a key already present, so each
				// constant must hold a distinct code.
				KeyList.Add (f.GetValue (this), f.Name);
			}
			// Later constructions skip the scan; without the flag a second instance would re-add
			// existing keys and throw.
			_isInit = true;
		}
	}
	
	/// <summary>
	/// Static, so one table serves every instance and outlives them.
	/// </summary>
	private static readonly Hashtable KeyList = new Hashtable ();
	private static bool _isInit = false;
	/// <summary>
	/// An absent key indexes to null, so an unknown code, or any call before the first instance is
	/// built, throws NullReferenceException at ToString.
	/// </summary>
	public static string GetCmdByVal (string value)
	{
		return KeyList [value].ToString ();
	}
}
