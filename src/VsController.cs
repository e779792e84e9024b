/*
 * Shows the versus screen before a battle. It fills in both names, blood values and pet icons,
 * plays the versus animation and, when that ends, waits one second before loading either a boss
 * hunt or an arena match. SendGameInfo asks the offline server for boss game info, and its reply,
 * routed through HandleExtension, reaches ResSendGameInfo; ShowArenaVs is the arena entry.
 * Players, nodeId and the arena package are kept in fields because the animation callbacks run
 * later and read them.
 */
using UnityEngine;
using System.Collections;

public class VsController : MonoBehaviour {
	public UILabel leftUname;
	public UILabel leftBlood;
	public UILabel rightUname;
	public UILabel rightBlood;
	public DownloadTexture leftIcon;
	public DownloadTexture rightIcon;
	public GAF.Core.GAFMovieClip vsEffect;
	
	private GamePackage arenaMatchData;
	private PlayerInfo leftPlayer;
	private PlayerInfo rightPlayer;
	private string nodeId;
	
	public void HandleExtension(ReceivePackage rp) {
		switch (rp.getCommand ()) {
		case "R_SGI":
			ResSendGameInfo(rp);
			break;
		}
	}

	public void OnExtensionResponse(GamePackage gp) {
		switch (gp.getCommand ()) {
		case "CAM":
			CancelArenaMatch(gp);
			break;
		}
	}

	public void CancelArenaMatch(GamePackage gp) {
		// The handler unsubscribes itself on confirm, so it fires once per cancel.
		Notice.confirm += HandleConformNotice;
		GameController.api.ShowNotice("Match cancel because someone refuse it!");
	}

	private void HandleConformNotice() {
		Notice.confirm -= HandleConformNotice;
		GameController.api.ShowArena ();
	}

	/// <summary>
	/// The player's own info ("pis") goes on the left and the boss info ("bif") on the right, so
	/// the left/right order passed to LoadHuntBoss is player first.
	/// </summary>
	public void ResSendGameInfo(ReceivePackage rp) {
		string bossInfoString = rp.getParamByKey("bif");
		string myInfoString = rp.getParamByKey("pis");
		leftPlayer = new PlayerInfo ();
		leftPlayer.SetInfo (myInfoString.Split (','));

		rightPlayer = new PlayerInfo ();
		rightPlayer.SetInfo (bossInfoString.Split(','));
		
		leftUname.text = leftPlayer.username;
		rightUname.text = rightPlayer.username;

		
		leftBlood.text = leftPlayer.blood + "/" + leftPlayer.maxBlood;
		rightBlood.text = rightPlayer.blood +"/"+ rightPlayer.maxBlood;

		leftIcon.url = GameConfig.api.petIconPath + leftPlayer.monsterId + ".png";
		leftIcon.Load();

		rightIcon.url = GameConfig.api.petIconPath + rightPlayer.monsterId + ".png";
		rightIcon.Load();

		
		vsEffect.gotoAndPlay (1);
		// The end callback is registered on the frame before the current sequence's end frame.
		vsEffect.addTrigger(OnCallbackEndVsEffect, vsEffect.currentSequence.endFrame - 1);
		// nodeId is set after the trigger is registered, but it is read only when the delayed load
		// runs.
		nodeId = rp.getParamByKey ( "nid" );
	}

	public void ShowArenaVs(GamePackage gp) {
		// The whole package is kept and later handed unchanged to LoadArenaMatch.
		arenaMatchData = gp;
		// "ta" and "tb" are comma-separated team records parsed with SetArenaInfo, not with the
		// SetInfo format of the boss path.
		string pi1 = gp.getParam().GetUtfString("ta");
		string pi2 = gp.getParam().GetUtfString("tb");
		leftPlayer = new PlayerInfo();
		leftPlayer.SetArenaInfo(pi1.Split(','));
		rightPlayer = new PlayerInfo();
		rightPlayer.SetArenaInfo(pi2.Split(','));
		
		leftUname.text = leftPlayer.username;
		rightUname.text = rightPlayer.username;
		
		
		leftBlood.text = leftPlayer.blood + "/" + leftPlayer.maxBlood;
		rightBlood.text = rightPlayer.blood +"/"+ rightPlayer.maxBlood;
		
		leftIcon.url = GameConfig.api.petIconPath + leftPlayer.monsterId + ".png";
		leftIcon.Load();
		
		rightIcon.url = GameConfig.api.petIconPath + rightPlayer.monsterId + ".png";
		rightIcon.Load();
		
		
		vsEffect.gotoAndPlay (1);
		vsEffect.addTrigger(OnCallBackEndVsArenaEffect, vsEffect.currentSequence.endFrame - 1);
	}

	void OnCallBackEndVsArenaEffect(GAFInternal.Core.GAFBaseClip _Clip) {
		StartCoroutine (DelayStartArenaMatch (1.0f));
	}

	IEnumerator DelayStartArenaMatch(float time) {
		yield return new WaitForSeconds (time);
		GameController.api.LoadArenaMatch (arenaMatchData);
	}

	void OnCallbackEndVsEffect(GAFInternal.Core.GAFBaseClip _Clip) {
		StartCoroutine (DelayStartGame (1.0f));
	}

	/// <summary>
	/// Both delay coroutines run on this MonoBehaviour, so destroying or deactivating it before the
	/// second elapses stops the load.
	/// </summary>
	IEnumerator DelayStartGame (float time) {
		yield return new WaitForSeconds (time);
		GameController.api.LoadHuntBoss (nodeId, leftPlayer, rightPlayer);
	}
	
	public void SendGameInfo()
	{
		GamePackage gp = new GamePackage ();
		gp.setCommand ("SGI");
		gp.addParam ("pid", MyInfo.GetBossMonster ());
		OfflineServer.api.HandleRequest (gp);
	}
	
	void OnDestroy()
	{
	}
}
