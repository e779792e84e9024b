/*
 * Upgrades one owned creature a level at a time. It shows the creature with its current stats and
 * next-level gains, the success chance and material cost, and sends the upgrade request. The
 * chosen id lives in _monsterId and is set by OnClickMonster, which the creature picker calls
 * through the static chooseMonster event. A reply is not applied at once:
 * HandleSuccessServiceResponse stores it and plays an effect clip. When that clip stops, the
 * stored reply is processed, balances are updated and a success or failure clip plays. The
 * lucky-incantation toggle adds a bonus to the shown chance and is sent with the request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using GAFInternal.Core;
public class UpgradeController : MonoBehaviour {

	public UISprite luckyIncantatonIcon;
	public GameObject material;
	public UISprite goldIcon;
	public UISprite stoneIcon;
	public UILabel goldValue;
	public UILabel stoneValue;
	public UILabel percentValue;
	public UILabel luckyIncantaton;
	public UILabel luckyIncantatonCost;
	public UILabel useLuckyIncantatonStatus;
	public UILabel errorDetail;
	public GameObject petContainer;
	public GameObject monsterPrefab;
	public GameObject monsterInfo;
	public UISprite bloodBar;
	public UISprite physicBar;
	public UISprite magicBar;
	public UISprite physicAmorBar;
	public UISprite magicAmorBar;
	public UILabel bloodValue;
	public UILabel physicValue;
	public UILabel magicValue;
	public UILabel physicAmorValue;
	public UILabel magicAmorValue;
	public UILabel bloodIncreaseValue;
	public UILabel physicIncreaseValue;
	public UILabel magicIncreaseValue;
	public UILabel physicIncreaseAmorValue;
	public UILabel magicIncreaseAmorValue;
	public GAFMovieClip upgradeEff;
	public GAFMovieClip upgradeSuccess;
	public GAFMovieClip upgradeFail;
	/// <summary>
	/// Holds the latest upgrade reply from the moment the effect clip starts until it stops.
	/// </summary>
	private ServiceUtil service;
	public UILabel pocolevel;
	private bool isUseLuckyIncantaton;
	public GAFMovieClip defaultpoco;
	public LoadGafFromBundle poco;

	/// <summary>
	/// Stays -1 until OnClickMonster stores a chosen id.
	/// </summary>
	private string _monsterId = "-1";
	void Start () {
		// Shows the preview for id 10 on open; no stats or cost are drawn until a creature is
		// chosen.
		LoadMonster ("10");
	}

	IEnumerator LoadDefaultMonster(){
		yield return new WaitForSeconds(1f);
		OnClickMonster(MyInfo.GetBossMonster());
		yield return null;
	}
	public void Upgrade(){
		UserMonster monster = MyInfo.GetMonster (_monsterId);
		if (monster == null) {
			errorDetail.text = "You must choose Monster first";
			return;
		}
		// Requirements are keyed by the level being reached, so a level 4 creature looks up entry
		// 5.
		int nextLevel = monster.level + 1;
		UpgradeRequire require = GameConfig.api.upgradeMonsterRequire [nextLevel] as UpgradeRequire;
		// If there is no requirement entry for the next level, the request is sent without any
		// local checks.
		if (require!=null) {
			stoneValue.text = require.stone.ToString();
			goldValue.text = require.gold.ToString();
			// Checks run in the order stone, gold, player level; the first shortfall is shown and
			// nothing is sent.
			if (require.stone > MyInfo.stone){
				errorDetail.text = "You need " + require.stone + " stone";
				return;
			}
			if (require.gold > MyInfo.gold){
				errorDetail.text = "You need " + require.gold +" gold";
				return;
			}
			if (require.level > MyInfo.level) {
				errorDetail.text = "You must reach level " + require.level;
				return;
			}
		}
			
		var data = new Dictionary<string,object> {
			{"monster", this._monsterId},
			{"is_incantation", (isUseLuckyIncantaton ? "1": "0")}
		};
		GameService.api.SendRequest("upgrade/monster", data );
	}

	public void HandleSuccessServiceResponse(ServiceUtil service){
		switch (service.method) {
		case "upgrade/monster":
			// The reply is kept and the effect clip plays first; ProcessUpgradeMonster runs from
			// onUpgradeEffStop when the clip ends.
			this.upgradeEff.gameObject.SetActive(true);
			this.upgradeEff.reload();
			this.upgradeEff.gotoAndPlay(1);
			// The handler removes itself when called, so each reply holds one subscription at a
			// time.
			this.upgradeEff.on_stop_play += onUpgradeEffStop;
			this.service = service;
			break;
		}
	}

	public void ActionLuckyIncantation(){
		isUseLuckyIncantaton = !isUseLuckyIncantaton;
		useLuckyIncantatonStatus.text = isUseLuckyIncantaton ? "Unuse" : "Use";
		luckyIncantatonIcon.alpha = isUseLuckyIncantaton ? 1.0f : 0.4f;
		UserMonster monster = MyInfo.GetMonster (_monsterId);
		if (monster != null) {
			int nextLevel = monster.level + 1;
			UpgradeRequire require = GameConfig.api.upgradeMonsterRequire [nextLevel] as UpgradeRequire;
			if (require!=null) {
				int percent = require.percent;
				if(isUseLuckyIncantaton){
					percent += require.lucky;
				}
				// The chance is capped at 100, so a base of 85 plus a bonus of 20 shows 100%.
				percent = percent > 100 ? 100 : percent;
				percentValue.text = percent + "%";
			}
		}
	}

	void ProcessUpgradeMonster(ServiceUtil service){
		var data = service.data;
		// Result 1 means the request was accepted, and is_success then tells whether the upgrade
		// roll succeeded.
		if (service.result.Equals (1)) {
			bool isSuccess = data ["is_success"].ToString ().Equals ("1");
			Debug.Log("current gem:" + data["cur_gem"]);
			int cur_gold = System.Convert.ToInt32 (data ["cur_gold"]);
			int cur_gem = System.Convert.ToInt32 (data ["cur_gem"]);
			int cur_stone = System.Convert.ToInt32 (data ["cur_stone"]);
			int cur_lucky = System.Convert.ToInt32 (data ["cur_lucky_incantation"]);
			// Balances are updated whether the roll succeeded or failed.
			MyInfo.UpdateGem(cur_gem);
			MyInfo.UpdateGold(cur_gold);
			MyInfo.UpdateStone(cur_stone);
			MyInfo.UpdateLuckyIncantaton(cur_lucky);
			if (isSuccess) {
				this.upgradeSuccess.gameObject.SetActive(true);
				this.upgradeSuccess.reload();
				this.upgradeSuccess.gotoAndPlay(1);
				this.upgradeSuccess.on_stop_play += onUpgradeSuccessStop;

				string monsterId = data ["monster_id"].ToString ();
				int level = System.Convert.ToInt32 (data ["monster_level"]);
				// The new level is stored before CalculateMonster so the panel shows it together
				// with the next level's requirement.
				MyInfo.UpdateMonsterLevel (monsterId, level);
				CalculateMonster (monsterId);
				SA.Analytics.Google.Manager.Client.SendScreenHit (MyInfo.userName +" upgrade success " + monsterId + " to level " + level);
			} else {
				this.upgradeFail.gameObject.SetActive(true);
				this.upgradeFail.gotoAndPlay(1);
				this.upgradeFail.on_stop_play += onUpgradeFailStop;
				SA.Analytics.Google.Manager.Client.SendScreenHit (MyInfo.userName +" upgrade fail " + _monsterId);
			}
		} else {
			// Negative codes map to messages, with -4 and -5 sharing one; any other code leaves
			// errorDetail unchanged.
			switch (service.result) {
			case -1:
				this.errorDetail.text = Localization.Get("NotEnoughStone");
				break;
			case -2:
				this.errorDetail.text = Localization.Get("NotEnoughGold");
				break;
			case -3:
				this.errorDetail.text = "Not Enough Level";
				break;
			case -5:
			case -4:
				this.errorDetail.text = Localization.Get("NotYourMonster");
				break;
			}
		}
	}

	void onUpgradeEffStop(IGAFMovieClip obj){
		upgradeEff.on_stop_play -= onUpgradeEffStop;
		// The effect clip is hidden before the stored reply is processed and the result clip
		// plays.
		this.upgradeEff.gameObject.SetActive(false);
		ProcessUpgradeMonster(service);
	}

	void onUpgradeSuccessStop(IGAFMovieClip obj){
		upgradeSuccess.on_stop_play -= onUpgradeSuccessStop;
		this.upgradeSuccess.gameObject.SetActive(false);
	}

	void onUpgradeFailStop(IGAFMovieClip obj){
		upgradeFail.on_stop_play -= onUpgradeFailStop;
		this.upgradeFail.gameObject.SetActive(false);
	}

	void ClearCurrentPet(){
		if(this.petContainer.transform.childCount > 1)
			Destroy(this.petContainer.transform.GetChild (1).gameObject);
	}

	public void LoadMonster(string monsterId){
		// The bundle URL is the base path, then the id, then the configured suffix; the asset
		// inside has the id as its name.
		poco.url = GameConfig.api.assetBundlePath + monsterId + GameController.api.assetbundlePrefix;
		poco.assetName = monsterId;
		Debug.Log ("poco url " + poco.url);
		StartCoroutine (poco.Load (5, "normal"));
	}

	public void Close(){
		// chooseMonster is static, so the subscription is removed before this panel is destroyed.
		MonstersController.chooseMonster -= OnClickMonster;
		GameController.api.ShowHome ();
		Destroy (this.gameObject);
	}

	public void ShowMonsters(){
		// Removing before adding keeps a single subscription when the picker is opened more than
		// once.
		if (MonstersController.chooseMonster != null) {
			MonstersController.chooseMonster -= OnClickMonster;
		}
		MonstersController.chooseMonster += OnClickMonster;
		MonstersController monsters = NGUITools.AddChild(GameController.api.container, monsterPrefab).GetComponent<MonstersController> ();
		// The picker is created under the shared UI container, given null data and told the
		// current id to mark.
		monsters.Setdata (null);
		monsters.ActiveMonster (_monsterId);
	}

	public void OnClickMonster(string id){
		// An empty id is ignored unless the stored id is also empty.
		if (id.Equals (string.Empty) && id != _monsterId) {
			return;
		}
		// Clears any message left over from the previous creature.
		errorDetail.text = string.Empty;
		_monsterId = id;
		LoadMonster (id);
		CalculateMonster (id);
	}

	void CalculateMonster(string id){
		UserMonster monster = MyInfo.GetMonster (id);
		CalMonster (monster);
		pocolevel.text = monster.level.ToString ();
		int nextLevel = monster.level + 1;
		UpgradeRequire require = GameConfig.api.upgradeMonsterRequire [nextLevel] as UpgradeRequire;
		if (require != null) {
			material.gameObject.SetActive(true);
			int percent = require.percent;
			// Here the 100 cap applies only when the bonus is added; the base chance is shown as
			// configured.
			if(isUseLuckyIncantaton){
				percent += require.lucky;
				percent = percent > 100 ? 100 : percent;
			}
			percentValue.text = percent + "%";
			stoneValue.text = require.stone.ToString();
			goldValue.text = require.gold.ToString();
			// A level shortfall shows as soon as a creature is selected, while stone and gold are
			// only checked in Upgrade.
			if (require.level > MyInfo.level) {
				errorDetail.text = "You must reach level " + require.level;
			}
		}else{
			// With no requirement for the next level, such as past the last configured entry, the
			// material panel is hidden.
			material.gameObject.SetActive(false);
		}
	}

	void CalMonster(UserMonster umonster){
		monsterInfo.SetActive(true);
		Monster monster = new Monster(umonster.monsterId);
		// Each stat is computed for the current and the next level with the same first argument,
		// false.
		float currentBloodPointWithBonus = monster.GetBloodPoint(false, umonster.level);
		double currentPhysicPointWithBonus = monster.GetPhysicPoint(false, umonster.level);
		double currentMagicPointWithBonus = monster.GetMagicPoint(false, umonster.level);
		float currentPhysicAmorPointWithBonus = monster.GetPhysicAmorPoint(false, umonster.level);
		float currentMagicAmorPointWithBonus = monster.GetMagicAmorPoint(false, umonster.level);

		float nextBloodPointWithBonus = monster.GetBloodPoint(false, umonster.level + 1);
		double nextPhysicPointWithBonus = monster.GetPhysicPoint(false, umonster.level + 1);
		double nextMagicPointWithBonus = monster.GetMagicPoint(false, umonster.level + 1);
		float nextPhysicAmorPointWithBonus = monster.GetPhysicAmorPoint(false, umonster.level + 1);
		float nextMagicAmorPointWithBonus = monster.GetMagicAmorPoint(false, umonster.level + 1);

		// Each bar's fill is the current value divided by the configured maximum: 300 blood with a
		// maximum of 1200 gives 0.25.
		this.bloodBar.fillAmount = currentBloodPointWithBonus / GameConfig.api.maxBloodPoint;
		this.physicBar.fillAmount = (float)currentPhysicPointWithBonus / GameConfig.api.maxPhysicPoint;
		this.magicBar.fillAmount = (float)currentMagicPointWithBonus / GameConfig.api.maxMagicPoint;
		this.physicAmorBar.fillAmount = currentPhysicAmorPointWithBonus / GameConfig.api.maxPhysicAmorPoint;
		this.magicAmorBar.fillAmount = currentMagicAmorPointWithBonus / GameConfig.api.maxMagicAmorPoint;

		this.bloodValue.text = currentBloodPointWithBonus.ToString();
		this.physicValue.text = currentPhysicPointWithBonus.ToString();
		this.magicValue.text = currentMagicPointWithBonus.ToString();
		this.physicAmorValue.text = currentPhysicAmorPointWithBonus.ToString();
		this.magicAmorValue.text = currentMagicAmorPointWithBonus.ToString();

		// Each gain label shows next minus current with a plus sign, so an unchanged stat shows
		// +0.
		this.bloodIncreaseValue.text = "+" + (nextBloodPointWithBonus - currentBloodPointWithBonus);
		this.physicIncreaseValue.text = "+" + (nextPhysicPointWithBonus - currentPhysicPointWithBonus);
		this.magicIncreaseValue.text = "+" + (nextMagicPointWithBonus - currentMagicPointWithBonus);
		this.physicIncreaseAmorValue.text = "+" + (nextPhysicAmorPointWithBonus - currentPhysicAmorPointWithBonus);
		this.magicIncreaseAmorValue.text = "+" + (nextMagicAmorPointWithBonus - currentMagicAmorPointWithBonus);
	}
}
