/*
 * Keeps one fighter's state for a locally run battle, either the signed-in player or an NPC, and
 * packs it into strings. After a constructor, InitPet or InitBoss must run before the Eat,
 * DecreaseBlood and Pack methods, which read monster and activeMonster. The Eat methods turn a
 * count of matched diamonds into gains.
 */
using UnityEngine;
using System;
using System.Text;
using Assets.Scripts.Constant;

public class PlayerInfoOfflineServer
{
	public int sfsUserId;
	public int team;
	public Monster activeMonster;
	public UserMonster monster;
	public bool isNpc;
	public bool isReady;
	public bool isExit;
	public bool isDead;
	public bool isSetInfo;
	public int blood, maxBlood;
	public int magic, physic, physicAmor, magicAmor;
	public int angry;
	public int level;
	public bool isFullAngry;
	/// <summary>
	/// Player side: id and level are copied from MyInfo.
	/// </summary>
	public PlayerInfoOfflineServer (int te)
	{
		sfsUserId = MyInfo.sfsUserId;
		team = te;
		isDead = false;
		isNpc = false;
		level = MyInfo.level;
	}
	
			
	public PlayerInfoOfflineServer (int team, int sfsUserId)
	{
		this.sfsUserId = sfsUserId;
		this.team = team;
		this.isNpc = true;
		this.isDead = false;
	}
	public void InitPet(string petId){
			activeMonster = new Monster(petId);
			monster = MyInfo.GetMonster(petId);	
			// Blood and maxBlood both start at the level-scaled blood plus the base blood again.
			blood = maxBlood = Config.GetRealBlood(monster.level,activeMonster.monster_blood,activeMonster.blood_up) + activeMonster.monster_blood;
	}
	
	public void InitBoss(string petId,string nodeId){
		activeMonster = new Monster(petId);
		monster = new UserMonster(petId);	
		Node node = GameConfig.api.GetNode (nodeId);
		// Boss level comes from the node rather than the player's roster.
		monster.level = node.level;
		blood = maxBlood = Config.GetRealBlood(monster.level,activeMonster.boss_blood,activeMonster.blood_up) + activeMonster.boss_blood;
	}

	public int EatBlood (int diaCount)
	{
		// Blood is capped at maxBlood, yet the returned gain is the uncapped amount.
		int value = Config.GetValueWithLevel (true, diaCount, monster.level, activeMonster.blood, isNpc);
		blood += value;
		if (blood > maxBlood) {
			blood = maxBlood;
		}
		return value;
	}
	
	public int EatMangic (int diaCount)
	{
		magic += diaCount;
		return magic;
	}
	
	public int EatPhysic (int diaCount)
	{
		physic += diaCount;
		return physic;
	}
	
	/// <summary>
	/// Rage grows by Config.Angry per diamond; isFullAngry is true only when rage sits exactly at
	/// the cap.
	/// </summary>
	public int EatAngry (int diaCount)
	{
		int value = diaCount * Config.Angry;
		angry += value;
		if (angry > activeMonster.maxAngry) {
			angry = activeMonster.maxAngry;
		}
		isFullAngry = angry.Equals (activeMonster.maxAngry);
		return value;
	}
	
	public int EatPhysicAmor (int diaCount)
	{
		int value = Config.GetValueWithLevel (true, diaCount, monster.level, activeMonster.physicAmor, isNpc);
		physicAmor += value;
		return value;
	}
	
	public int EatMagicAmor (int diaCount)
	{
		int value = Config.GetValueWithLevel (true, diaCount, monster.level, activeMonster.magicAmor, isNpc);
		magicAmor += value;
		return value;
	}
	
	/// <summary>
	/// Damage is cut to current blood, so blood stays non-negative and the actual loss is returned;
	/// e.g. blood 30 and value 50 returns 30.
	/// </summary>
	public int DecreaseBlood (int value)
	{
		if (value > blood) {
			value = blood;
		}
		blood -= value;
		return value;
	}
	
	/// <summary>
	/// Joined with '#': id, name, team, NPC flag, a fixed 1 and MyInfo's boss monster; only the
	/// player's name comes from MyInfo.
	/// </summary>
	public string WaitingString ()
	{
		StringBuilder builder = new StringBuilder ();
		string username = "Tfczzz";
		if (!isNpc) {
			username = MyInfo.userName;
		}
		builder.Append (sfsUserId);
		builder.Append ("#");
		builder.Append (username);
		builder.Append ("#");
		builder.Append (team);
		builder.Append ("#");
		builder.Append (isNpc.ToString ());
		builder.Append ("#");
		builder.Append ("1");
		builder.Append ("#");
		builder.Append (MyInfo.GetBossMonster ());
		return builder.ToString ();
	}
	
	public double GetMagicDamage ()
	{
		return activeMonster.magic;
	}
	
	/// <summary>
	/// Joined with commas: id, name, team, monster id, blood, maxBlood, rage cap, NPC flag, player
	/// level (-1 for NPCs) and monster level.
	/// </summary>
	internal string PackGamePlay ()
	{
		StringBuilder builder = new StringBuilder ();
		builder.Append (sfsUserId);	
		builder.Append (',');
		builder.Append (isNpc? activeMonster.name: MyInfo.userName);
		builder.Append (',');
		builder.Append (team);		
		builder.Append (',');
		builder.Append (activeMonster.id);		
		builder.Append (',');
		builder.Append (blood);		
		builder.Append (',');
		builder.Append (maxBlood);
		builder.Append (',');
		builder.Append (activeMonster.maxAngry);
		builder.Append (',');
		builder.Append (CommonUtils.BoolToString(isNpc));
		builder.Append (',');
		builder.Append (!isNpc? MyInfo.level:-1);
		builder.Append (',');
		builder.Append (monster.level);
		return builder.ToString ();
	}
	
	public bool CanActiveSkill ()
	{
		return false;
	}
	/// <summary>
	/// Returns 3 at or below 70% blood, else 2 if magic armour beats physic armour, else 1; e.g.
	/// 70/100 gives 3.
	/// </summary>
	public int GetAmorPriority(){
		double hp = (double)blood/maxBlood;
		if(hp <= 0.7){
			return  3;
		}
		else{
			
			if(activeMonster.GetMagicAmor() > activeMonster.GetPhysicAmor()){
				return 2;
			}else{
				return 1;
			}
		}
		
	}
}
