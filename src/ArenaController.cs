/*
 * Runs the arena matchmaking screen. On Start it fills the player's rating, chosen monster and
 * avatar, and caches every public method of the component by name through reflection.
 * OnExtensionResponse maps each server command code to a name and invokes the method of that name,
 * so a response handler must be public and named exactly after its command. Searching sends the
 * chosen monster id. A match response shows the rival, plays the effect and starts a countdown
 * that loads the fight only if isArenaMatchAvailable is still true. A cancel response clears that
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using System;
using GAF.Core;
using GAFInternal.Core;

public class ArenaController : MonoBehaviour {
	public GAFMovieClip arenaEffect;
	public GameObject monstersPrefab,leftPoco,rightPoco,startBtn,stopBtn, pocoBtn;
	public UILabel countdown;
	public UILabel myElo;
	public UILabel competitorElo;
	public DownloadTexture myAvatar, competitorAvatar;
	private MonstersController monsterList;
	private string monsterId;
	private string competitorMonsterId;
	private bool isSearching;
	public GameObject searchingEffect;
	public bool isArenaMatchAvailable;

	/// <summary>
	/// Name-keyed caches filled once in Start: methlist maps to the MethodInfo and paramDec to its
	/// ParameterInfo array. GetMethods() without flags returns only public methods, inherited ones
	/// included, so private methods here can never be invoked from a response.
	/// </summary>
	protected Hashtable methlist = new Hashtable ();
	protected Hashtable paramDec = new Hashtable ();	
	// Use this for initialization
	void Start () {
		Type type = this.GetType();
		MethodInfo[] methods = type.GetMethods();		
		for(int i = 0;i<methods.Length;i++){
			ParameterInfo[] parameters = methods[i].GetParameters();	
			// Hashtable.Add throws on a duplicate key, so only the first overload returned for
			// each name is kept.
			if(!this.methlist.Contains(methods[i].Name)){
				this.methlist.Add(methods[i].Name, methods[i]);								
				this.paramDec.Add(methods[i].Name, parameters);
			}
		}
		myElo.text = MyInfo.elo.ToString ();
		monsterId = MyInfo.GetArenaMonster ();
		// monsterList is still null here, so this only re-saves and stores the id read on the line
		// above.
		HandleChooseMonster (monsterId);
		myAvatar.url = GameConfig.api.avatarPath + MyInfo.GetActiveAvatar () + ".png";
		myAvatar.Load ();
	}

	public void OnExtensionResponse (GamePackage gp){
		string command = CommandKey.GetCmdByVal (gp.getCommand ());
		// Commands with no public method of that name are silently ignored.
		if (!this.methlist.Contains (command))
			return;

		MethodInfo method = (MethodInfo)this.methlist [command];
		ParameterInfo[] paramDec = (ParameterInfo[])this.paramDec [command];

		// Every parameter whose declared type is exactly the package's runtime type receives the
		// package, and all others stay null. For MatchCompetitor(GamePackage gp) this gives [gp].
		// A parameter declared with a base type would not match.
		object[] param = new object[paramDec.Length];
		for (int i = 0; i < paramDec.Length; i++) {								
			if(paramDec[i].ParameterType == gp.GetType()){					
				param[i] = gp;
			}
		}

		// Exceptions thrown by the handler surface wrapped in TargetInvocationException.
		method.Invoke(this,param);
	}

	/// <summary>
	/// Clearing isArenaMatchAvailable makes a running countdown end without loading the match.
	/// </summary>
	public void CancelArenaMatch(GamePackage gp){		        
		GameController.api.ShowNotice ("Match cancel because someone refuse it!");
        pocoBtn.SetActive(true);
        startBtn.SetActive(true);
        isSearching = false;
		competitorElo.transform.parent.gameObject.SetActive (false);
		countdown.gameObject.SetActive (false);
		isArenaMatchAvailable = false;
	}
	private void ShowMonsterCompetitor(string monsterId,int monsterLevel){		
		searchingEffect.SetActive (false);
        stopBtn.SetActive(false);
        pocoBtn.SetActive(false);
        competitorMonsterId = monsterId;				
		arenaEffect.gameObject.SetActive (true);
		// At frame 11 the callback removes all triggers, so it fires once, and loads the rival
		// avatar whose url MatchCompetitor set before calling here.
		arenaEffect.addTrigger (onShowMonsterCompetitor, 11);
		arenaEffect.gotoAndPlay (1);
	}
	private void onShowMonsterCompetitor (GAFBaseClip obj){
		arenaEffect.removeAllTriggers ();
		competitorAvatar.Load ();
	}
	/// <summary>
	/// Persists the pick and closes the picker opened by ShowPocoList, if there is one.
	/// </summary>
	public void HandleChooseMonster(string monsterId){
		MyInfo.SaveArenaMonster (monsterId);
		this.monsterId = monsterId;
		if(monsterList!=null)
			monsterList.Close();
	}

    public void ShowPocoList(){
        if (MonstersController.chooseMonster != null) {
            // Removing before adding keeps this handler subscribed once, however often the list is
            // opened.
            MonstersController.chooseMonster -= HandleChooseMonster;
        }
        MonstersController.chooseMonster += HandleChooseMonster;
        // The reference is kept so HandleChooseMonster can close this list after a pick.
        monsterList = NGUITools.AddChild(GameController.api.container, monstersPrefab).GetComponent<MonstersController>();
		monsterList.Setdata(null);
    }

	// File GamePacketage create:{monsterId:owner monsterId}
	public void ClickSearching(){
        stopBtn.SetActive(true);
        pocoBtn.SetActive(false);
        startBtn.SetActive(false);
        isSearching = true;
		searchingEffect.SetActive(true);
        GamePackage gp = new GamePackage("ARS");
		// Convert.ToInt32 returns 0 for a null id and throws FormatException for a non-numeric
		// one.
		gp.getParam().PutInt("mi", Convert.ToInt32 (monsterId));        
        GameController.api.SendRequest(gp);
    }

	//File GamePacketage create :{so empty}
	public void ClickStopSearching(){     
		// Only the request is sent here. The buttons reset when the server answers and
		// ArenaStopSearching runs.
		GamePackage gp = new GamePackage("ARSS");
        GameController.api.SendRequest(gp);
    }

    public void ArenaStopSearching(GamePackage gp) { 
        stopBtn.SetActive(false);
        pocoBtn.SetActive(true);        
        startBtn.SetActive(true);
        isSearching = false;
        searchingEffect.SetActive(false);
    }
	
    //File GamePacketage getted:{avatarId,monsterId,monsterLevel}
    public void MatchCompetitor(GamePackage gp) {
		// Set first, so the countdown started below loads the match unless a cancel arrives
		// meanwhile.
		isArenaMatchAvailable = true;
		GameController.api.HideNotice ();
		int avatarId = gp.getParam ().GetInt ("av");
		int competitorMonsterId = gp.getParam ().GetInt ("mi");  
		int competitorLevel = gp.getParam ().GetInt("ml");
		int rivalElo = gp.getParam ().GetInt ("elo");
		competitorElo.transform.parent.gameObject.SetActive (true);
		competitorElo.text = rivalElo.ToString ();
		competitorAvatar.url = GameConfig.api.avatarPath + avatarId + ".png";			
		ShowMonsterCompetitor (competitorMonsterId.ToString (),competitorLevel);
		StartCoroutine (CountDownStartGame (gp));	

    } 

	/// <summary>
	/// count is decremented before display, so the label reads 4, 3, 2, 1, 0, each followed by a
	/// one-second wait, which is about five seconds in all.
	/// </summary>
	IEnumerator CountDownStartGame(GamePackage gp){
		countdown.gameObject.SetActive (true);
		int count = 5;
		countdown.text = "5";
		while(count>0){
			count--;
			countdown.text = count.ToString ();
			// This only adds a frame and does not leave the loop. Cancellation takes effect in
			// LoadArenaMatch.
			if (!isArenaMatchAvailable)
				yield return null;
			// Real-time waiting, so Time.timeScale does not stretch the countdown.
			yield return new WaitForSecondsRealtime (1);
		}
		countdown.gameObject.SetActive (false);
		LoadArenaMatch (gp);
		yield return null; 
	}
	void LoadArenaMatch(GamePackage gp){
		if(isArenaMatchAvailable)
			GameController.api.LoadArenaVs (gp);
	}
    /// <summary>
    /// A forced close destroys the screen immediately, with no search check, no asset unload and no
    /// return to home.
    /// </summary>
    public void Close(bool isforce = false)     {
		if (isforce) {
			Destroy(this.gameObject);
			return;		
		}
		if (isSearching) {
			GameController.api.ShowNotice ("Please stop searching match before exit Arena!");
			return;		
		}
		Destroy(this.gameObject);
		Resources.UnloadUnusedAssets();
		GameController.api.ShowHome();
    }
}
