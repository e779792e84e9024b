using System;

namespace Assets.Scripts.Constant{
	/// <summary>
	/// Battle numbers for the boss hunt. Stats scale by level the way UserMonster.GetValueWithLevel
	/// does: the base is compounded once per level (value += value^upPoint), the base is added once
	/// more, and the sum is multiplied by the number of gems.
	/// </summary>
	public class Config
	{
		/// <summary>
		/// Rage gained per rage gem.
		/// </summary>
		public const int Angry = 5;

		/// <summary>
		/// Stat worth diaCount gems at this level, with GameConstants.DiamondPowIndex as the growth
		/// per level. Example: base 20, level 1, 1 gem gives 20 + 20^0.8 + 20 = 50. Only a value
		/// rolled in play (isRandom) gets the random 90..109 on top, so the same monster always
		/// shows the same stats. NPCs and bosses use the same formula; their strength comes from
		/// their node's level and their boss_blood.
		/// </summary>
		public static int GetValueWithLevel (bool isRandom, int diaCount, int level, int baseValue, bool isNpcOrBoss)
		{
			double value = baseValue;
			for (int i = 0; i < level; i++) {
				value += Math.Pow (value, GameConstants.DiamondPowIndex);
			}
			value += baseValue;
			value *= diaCount;
			if (isRandom) {
				value += UnityEngine.Random.Range (90, 110);
			}
			return (int)value;
		}

		/// <summary>
		/// Blood compounded once per level with the monster's blood_up; the caller adds the base
		/// once more. Example: base 400, level 1, blood_up 0.5 gives 420, so max blood 820.
		/// </summary>
		public static int GetRealBlood (int level, int baseBlood, double bloodUp)
		{
			double blood = baseBlood;
			for (int i = 0; i < level; i++) {
				blood += Math.Pow (blood, bloodUp);
			}
			return (int)blood;
		}

		/// <summary>
		/// The attacker's physic gems of this turn at its monster's level; the caller applies the
		/// critical, rage and the rival's armour.
		/// </summary>
		public static int getPhysicDamage (PlayerInfoOfflineServer active, PlayerInfoOfflineServer rival)
		{
			return GetValueWithLevel (true, active.physic, active.monster.level, active.activeMonster.physic, active.isNpc);
		}

		public static int getMagicDamage (PlayerInfoOfflineServer active, PlayerInfoOfflineServer rival)
		{
			return GetValueWithLevel (true, active.magic, active.monster.level, active.activeMonster.magic, active.isNpc);
		}
	}
}
