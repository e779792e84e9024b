/*
 * Parses a seven-field comma record of skill results: damage, rival blood, active player anger,
 * anger cost, physical damage, magic damage and a dead flag that is true only for "1".
 */
using System;

public class ActiveSkillInfo
{
	public int damage;
	public int activePlayerAngry;	
	public int rivalPlayerBlood;
	public int angryCost;
	public int physicDamage;
	public int magicDamage;
	public bool isDead;
	public ActiveSkillInfo(string data)
	{
		string[] datas = data.Split (',');
		damage = Convert.ToInt32(datas[0]);
		rivalPlayerBlood = Convert.ToInt32(datas[1]);
		activePlayerAngry = Convert.ToInt32(datas[2]);
		angryCost = Convert.ToInt32(datas[3]);
		physicDamage = Convert.ToInt32(datas[4]);
		magicDamage = Convert.ToInt32(datas[5]);
		isDead = datas [6].Equals ("1");
	}
	/// <summary>
	/// Ties count as physical, not magic.
	/// </summary>
	public bool isMagic() {
		return magicDamage > physicDamage;
	}
}
