/*
 * Drives the pre-battle screen where the player picks a pet to face a node's boss. Setdata loads
 * the node, shows both monsters and starts loading their animations; ChooseMonster swaps the
 * player's pet and saves the choice. Play sends "CB" through GameController. Replies arrive in
 * OnExtensionResponse, which dispatches by command name to a public method of that name using the
 * table Start builds by reflection, so a reply arriving before Start finds no handler.
 * ResCreatePlayboard forwards the board to the offline server and destroys the screen.
 */
using UnityEngine;
using System.Collections;
using System.Timers;
using System.Collections.Generic;
using System.Reflection;

public class WaitingGame : MonoBehaviour {
	public GameObject monstersPrefab;
	public UILabel bossName;
	public UILabel monsterName;
	public UISprite bossBranch;
	public UISprite monsterBranch;
	public GameObject leftPet;
	public GameObject rightPet;
	
	public LoadGafFromBundle petmovieleft;
	public LoadGafFromBundle petmovieright;
	public MonsterInfo myPet;
	public MonsterInfo boss;
	
	private Node node;
	private MonstersController monsterList;
	
	protected Hashtable methlist = new Hashtable();
	protected Hashtable paramDec = new Hashtable();
	
	public string monsterId = string.Empty;
	public string bossId = string.Empty;
	
	private void Start ()
	{
		// Only the first method with a given name is stored, so an overloaded handler name
		// resolves to whichever one GetMethods lists first.
		System.Type thisType = this.GetType();
		MethodInfo[] methods = thisType.GetMethods();
		
		foreach (MethodInfo minfo in methods)
		{
			ParameterInfo[] pinfo = minfo.GetParameters();
			
			if (!methlist.Contains(minfo.Name)) 
			{
				methlist.Add(minfo.Name, minfo);
				paramDec.Add(minfo.Name, pinfo);
			}
		}
	}
	public void Setdata(string nodeId) {
		node = GameConfig.api.GetNode (nodeId);
		monsterId = MyInfo.GetBossMonster ();
		UpdateMonster ();
		bossId = node.bossId;
		Monster bossMonster = Monster.GetMonsterInfo (bossId);
		bossBranch.spriteName = bossMonster.branch.ToString ();
		bossName.text = bossMonster.name;
		StartCoroutine (ShowMonster (MyInfo.GetBossMonster(), bossId));
	}
	
	void UpdateMonster() {
		Monster monster = Monster.GetMonsterInfo (monsterId);
		monsterName.text = monster.name;
		monsterBranch.spriteName = monster.branch.ToString ();
	}
	
	/// <summary>
	/// The left animation is awaited before the right one starts, so the two bundles load one after
	/// the other; the right load itself is not awaited.
	/// </summary>
	IEnumerator ShowMonster(string left, string right) {
		boss.Show (Monster.GetMonsterInfo (right), true, node.level);
		myPet.Show (Monster.GetMonsterInfo (left), false, MyInfo.GetMonster (left).level);
		

		petmovieleft.url = GameConfig.api.assetBundlePath + left + GameController.api.assetbundlePrefix;
		Debug.Log(petmovieleft.url);
		petmovieleft.assetName = left;
		yield return StartCoroutine (petmovieleft.Load (10, "normal"));
		
		petmovieright.url = GameConfig.api.assetBundlePath + right + GameController.api.assetbundlePrefix;
		petmovieright.assetName = right;
		Debug.Log(petmovieright.url);
		StartCoroutine (petmovieright.Load (10, "normal"));
	}

	public void Play() {
		GamePackage gp = new GamePackage ();
		gp.setCommand ("CB");
		gp.addParam("nid", node.id);
		gp.addParam("pid", monsterId);
		GameController.api.SendRequest (gp);
	}
	public void OnExtensionResponse(GamePackage gp) {
		string name = CommandKey.GetCmdByVal(gp.getCommand());
		if (!methlist.ContainsKey(name)) return;
		MethodInfo method = (MethodInfo) methlist[name];
		ParameterInfo[] parameter = (ParameterInfo[]) paramDec[name];
		object[] para = new object[parameter.Length];
		
		for (int i = 0; i < parameter.Length; i++) {
			// Parameters whose type differs from the package's are passed as null when the handler
			// is invoked.
			if (parameter[i].ParameterType == gp.GetType()) 
				para[i] = gp;
		}
		method.Invoke(this, para);
	}
	
	public void ResCreatePlayboard(GamePackage gp) {
		
		// gp is reassigned below, so every read from the incoming package, including the conquer
		// id and processed secret key stored in MyInfo, must happen first.
		MyInfo.conquerId = gp.getParam().GetInt("cid");		
		string diamonds = gp.getParam().GetUtfString("dm");		
		MyInfo.privateKey = GameUtililies.ProcessSecretKey (gp.getParam().GetUtfString("sk"));
		gp = new GamePackage();
		gp.setCommand ("CB");
		gp.addParam ("nid", node.id);
		gp.addParam ("pid", monsterId);
		gp.addParam ("dm", diamonds);
		OfflineServer.api.HandleRequest (gp);
		// Unity defers Destroy until the end of the frame, so the monster list close below still
		// runs.
		Destroy (gameObject);
		if (monsterList != null) {
			monsterList.Close ();
		}
		
	}
	
	
	public void ShowMonsterList() {
		monsterList =  (NGUITools.AddChild(GameController.api.container, monstersPrefab)).GetComponent<MonstersController> ();
		monsterList.Setdata (this);
	}
	
	public void ChooseMonster(string id){
		MyInfo.SaveBossMonster(id);
		monsterId = id;
		UpdateMonster ();

		// The old pet visuals are removed before the new bundle loads into the left slot.
		GameUtililies.ClearChildOfGameObject (leftPet);

		petmovieleft.url =     GameConfig.api.assetBundlePath + id + GameController.api.assetbundlePrefix;
		petmovieleft.assetName = id;
		StartCoroutine (petmovieleft.Load (10, "normal"));
		myPet.Show (Monster.GetMonsterInfo (id), false, MyInfo.GetMonster(id).level);
	}
	
	public void Close() {
		GameController.api.ShowLoading (true);
		Destroy (gameObject);
		GameController.api.worldmapController.Show (true);
		if(monsterList != null){
			monsterList.Close();
		}
	}
	
	public void ShowCompare() {
		// Both panels flip together, so they stay in step only if they start in the same active
		// state.
		myPet.gameObject.SetActive (!myPet.gameObject.activeSelf);
		boss.gameObject.SetActive (!boss.gameObject.activeSelf);
		if (myPet.gameObject.activeSelf) {
			UpdateMonster ();
		} 
	}

	public void CloseForGame()
	{
		Destroy (gameObject);
	}

	void OnDestroy()
	{
		// Runs on every destruction path (Close, CloseForGame and ResCreatePlayboard) to free
		// assets that are no longer referenced.
		Resources.UnloadUnusedAssets ();
	}

}
