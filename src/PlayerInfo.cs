/*
 * Holds one battle participant's state, filled from a split server message. SetInfo reads the
 * normal battle layout and builds the Monster from its id. SetArenaInfo reads a shorter arena
 * layout. Both reset magic, physic and angry to 0, so each battle starts with empty meters.
 */
using System;
using UnityEngine;
using Assets.Scripts.Constant;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities.Data;

/**
 * 玩家信息
 * 
 * */
public class PlayerInfo
{

		/// <summary>
		/// These values come from the server arrays below.
		/// </summary>
		public int userid;//用户ID
		public int team;//用户所在队伍

		public string username;//用户的名称

		public string monsterId;//怪兽ID

		public int monsterLevel;//怪兽等级

		public Monster monster;//怪兽具体的属性
		public bool isNpc;
		public int level;//用户等级

		public float blood;//血量
		public float maxBlood;//最大血量

		public float magic; //魔法值
		public float maxMagic; //魔法值
		public float angry;//愤怒值
		public float maxAngry; //愤怒值
		public float physic;//物理攻击值
		public float maxPhysic;//物理攻击值
		public float amor;//物理防御

		public bool isready;

		public bool isDead;

		public bool isExit;

		public bool isHoster;
		
		/// <summary>
		/// Fields stay at their defaults until SetInfo or SetArenaInfo runs.
		/// </summary>
		public PlayerInfo ()
		{
		}
			
		/**
		 * 对战普通场景
		 * */
		public void SetInfo (string[] playerInfo)
		{
				// The layout is id, name, team, monsterId, blood, maxBlood, maxAngry, isNpc,
				// level, monsterLevel at indices 0 to 9.
				userid = Convert.ToInt32 (playerInfo [0]);
				username = playerInfo [1];
				team = int.Parse (playerInfo [2]);
				monsterId = playerInfo [3];
				blood = float.Parse (playerInfo [4]);
				maxBlood = float.Parse (playerInfo [5]);
				maxAngry = float.Parse (playerInfo [6]);
				isNpc = CommonUtils.StringToBool (playerInfo [7]);
				level = int.Parse (playerInfo [8]);
				monsterLevel = int.Parse (playerInfo [9]);
				// Builds the stats from the template in GameConfig.
				monster = new Monster (monsterId);
				magic = 0;
				physic = 0;
				angry = 0;
		}

		/**
		 * 对战擂台场景
		 * 
		 * */
		public void SetArenaInfo (string[] playerInfo)
		{
				// The arena layout has 8 entries with no team or isNpc: id, name, monsterId,
				// blood, maxBlood, maxAngry, level, monsterLevel.
				userid = Convert.ToInt32 (playerInfo [0]);
				username = playerInfo [1];
		
				// monster is not rebuilt here, so it keeps any earlier value.
				monsterId = playerInfo [2];
				blood = float.Parse (playerInfo [3]);
				maxBlood = float.Parse (playerInfo [4]);
				maxAngry = float.Parse (playerInfo [5]);
				level = int.Parse (playerInfo [6]);
				monsterLevel = int.Parse (playerInfo [7]);
				magic = 0;
				physic = 0;
				angry = 0;
		}



}
