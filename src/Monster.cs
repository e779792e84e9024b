/*
 * Monster stat template. One constructor reads a server record; the other copies a template
 * already held in GameConfig.api.monsters by id. The Get...Point methods scale a base stat by
 * level through Config.GetValueWithLevel, and HasCritical makes a random critical roll.
 */
using Assets.Scripts.Constant;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster
{

		public string id;
		public int branch;
		public int type;
		public int fight_down_branch;
		public int activeSoul;
		public int physicAmor;
		public int magicAmor;
		public string physicAction;
		public string magicAction;
		public float critical;
		public string description;

		/// <summary>
		/// These initial values remain when the id constructor finds no template.
		/// </summary>
		public string name = "boss";
		public int fight_down = 20;
		public int physic = 20;
		public int magic = 30;
		public int blood = 50;

		//小怪的
		public int monster_blood = 50;
		//boss 的
		public int boss_blood = 50;

		public double fight_down_up = 20;
		public double physic_up = 20;
		public double magic_up = 20;
		public double blood_piece_up = 20; //boss
		public double blood_up = 20; //小怪
		public double physic_amor_up = 20;
		public double magic_amor_up = 20;
		public int maxAngry = 10;//因为模板的改变，这个数据有可能来自本地

		

		/// <summary>
		/// Every key read here must be present and non-null, or the constructor fails.
		/// </summary>
		public Monster (System.Collections.IDictionary petInfo)
		{
			
				id = petInfo ["id"].ToString ();
				branch = Convert.ToInt32 (petInfo ["branch"]);
				fight_down_branch = Convert.ToInt32 (petInfo ["fight_down_branch"]);
				type = Convert.ToInt32 (petInfo ["type"]);
				name = petInfo ["name"].ToString ();
				fight_down = Convert.ToInt32 (petInfo ["fight_down"]);
				physic = Convert.ToInt32 (petInfo ["physic"]);
				magic = Convert.ToInt32 (petInfo ["magic"]);
				blood = Convert.ToInt32 (petInfo ["blood"]);
				activeSoul = Convert.ToInt32 (petInfo ["active_soul"]);
				maxAngry = Convert.ToInt32 (petInfo ["max_angry"]);
				physicAmor = Convert.ToInt32 (petInfo ["physic_amor"]);
				magicAmor = Convert.ToInt32 (petInfo ["magic_amor"]);
				monster_blood = Convert.ToInt32 (petInfo ["monster_blood"]);
				boss_blood = Convert.ToInt32 (petInfo ["boss_blood"]);

				fight_down_up = Convert.ToDouble (petInfo ["fight_down_up"]);
				physic_up = Convert.ToDouble (petInfo ["physic_up"]);
				magic_up = Convert.ToDouble (petInfo ["magic_up"]);
				blood_piece_up = Convert.ToDouble (petInfo ["blood_piece_up"]);
				blood_up = Convert.ToDouble (petInfo ["blood_up"]);
				physic_amor_up = Convert.ToDouble (petInfo ["physic_amor_up"]);
				magic_amor_up = Convert.ToDouble (petInfo ["magic_amor_up"]);
				physicAction = petInfo ["physic_action"].ToString ();
				magicAction = petInfo ["magic_action"].ToString ();
		}

		/// <summary>
		/// Copies stats from the stored template. activeSoul, critical, physicAction, magicAction
		/// and description are not copied and keep their defaults.
		/// </summary>
		public Monster (string petid)
		{
				Monster megaPet = GameConfig.api.monsters [petid] as Monster;
				
				// When the lookup gives no Monster, every field keeps its initial value, such as
				// name "boss" and blood 50.
				if (megaPet != null) {
						id = megaPet.id;
						type = megaPet.type;
						branch = megaPet.branch;
						fight_down_branch = megaPet.fight_down_branch;
						name = megaPet.name;
						physic = megaPet.physic;
						magic = megaPet.magic;
						blood = megaPet.blood;
						fight_down = megaPet.fight_down;	
						physicAmor = megaPet.physicAmor;	
						magicAmor = megaPet.magicAmor;	
						fight_down_up = megaPet.fight_down_up;
						physic_up = megaPet.physic_up;
						magic_up = megaPet.magic_up;
						blood_piece_up = megaPet.blood_piece_up;
						blood_up = megaPet.blood_up;
						physic_amor_up = megaPet.physic_amor_up;
						magic_amor_up = megaPet.magic_amor_up;
						monster_blood = megaPet.monster_blood;
						boss_blood = megaPet.boss_blood;

				maxAngry = megaPet.maxAngry;
				}
		}

		/// <summary>
		/// Returns the shared template itself, not a copy, so changes to it affect later lookups.
		/// </summary>
		public static Monster GetMonsterInfo (string monsterId)
		{

				return GameConfig.api.monsters [monsterId] as Monster;
		}

		public bool HasCritical ()
		{
				// The int overload of Random.Range returns 0 to 10000 inclusive, so critical
				// counts in ten-thousandths. A value of 500 succeeds on 501 of 10001 rolls, and 0
				// still succeeds when the roll is 0.
				if (UnityEngine.Random.Range (0, 10001) <= critical) {
						return true;
				}
				return false;
		}

		public int GetMagicAmor ()
		{
				
				return magicAmor;
		}

		public int GetPhysicAmor ()
		{
				
				return physicAmor;
		}

		public int GetBlood ()
		{
				
				return blood;
		}

		public int GetMagic ()
		{
				
				return magic;
		}

		public int GetPhysic ()
		{
				
				return physic;
		}

		/// <summary>
		/// Passes the base blood and level to Config.GetValueWithLevel with the fixed arguments
		/// false and 1; the level defaults to 1.
		/// </summary>
		public float GetBloodPoint (bool isBoss,int level=1)
		{
				return Config.GetValueWithLevel (false, 1, level, blood, isBoss);
		}

		public double GetPhysicPoint (bool isBoss,int level=1)
		{

			return Config.GetValueWithLevel (false, 1, level, physic, isBoss);
		}

		public double GetMagicPoint (bool isBoss,int level=1)
		{
				return Config.GetValueWithLevel (false, 1, level, magic, isBoss);
		}

		public float GetPhysicAmorPoint (bool isBoss,int level=1)
		{
				return Config.GetValueWithLevel (false, 1, level, physicAmor, isBoss);
		}

		public float GetMagicAmorPoint (bool isBoss,int level=1)
		{
				return Config.GetValueWithLevel (false, 1, level, magicAmor, isBoss);
		}

}
