/*
 * Holds the local player's session state in static fields, shared by every screen. Init fills it
 * from the login reply, then calls GameController to log into SmartFox. Receive... methods add to
 * a resource and Update... methods overwrite it; both then refresh the on-screen user bar. Exp
 * changes go through CalLevel. PlayerPrefs store the sound setting and the selected boss and arena
 * monsters.
 */
using System.Collections.Generic;
using System;
using Sfs2X.Entities;
using System.Collections;
using UnityEngine;

public class MyInfo
{
		/// <summary>
		/// The SmartFox room the player is currently in.
		/// </summary>
		public static Room currentRoom;
	
		public static int gold;
		public static int gem;
		public static int stone;
		public static int luckyIncantaton;
		public static int currentNode;
		public static int elo;
		public static int level;
		

		public static bool isStarter;
		
		public static double exp;

		public static double nextExp;

		public static double curExp;//当前经验，为显示用

		public static List<UserAvatar> avatars;
		
		public static List<UserMonster> monsters;

		public static bool needRefresh;

		//额外参数
		public static string privateKey = string.Empty;

		/// <summary>
		/// Starts at -1 and is not changed by any code in this class.
		/// </summary>
		public static int conquerId = -1;
		//sfs数据
		public static int sfsUserId = 1;
		public static string userId = "2";
		public static string userName = "Guess";
	
		public static string loginToken = string.Empty;

		public static string selectedMap = "1";
		
		/// <summary>
		/// Adds g, so a negative g lowers the gold.
		/// </summary>
		public static void ReceiveGold (int g)
		{
				gold += g;
				GameController.api.user.UpdateGold ();
		}

		/// <summary>
		/// Overwrites the gold with a server total.
		/// </summary>
		public static void UpdateGold (int g)
		{
				gold = g;
				GameController.api.user.UpdateGold ();
		}

		/// <summary>
		/// Sets the total exp, then recomputes the level before the UI reads it.
		/// </summary>
		public static void UpdateExp (int e)
		{

				exp = e;
				CalLevel ();
				GameController.api.user.UpdateLevel ();
		}

		/// <summary>
		/// Adds exp, so the level may rise.
		/// </summary>
		public static void ReceiveExp (int e)
		{	

				exp += e;
				CalLevel ();
				GameController.api.user.UpdateLevel ();
		}

		public static void ReceiveStone (int s)
		{
				stone += s;	
				GameController.api.user.UpdateStone ();
		}

		public static void UpdateStone (int s)
		{
				stone = s;
				GameController.api.user.UpdateStone ();
		}

		/// <summary>
		/// Only an overwrite exists for gems; gifts have no gem case.
		/// </summary>
		public static void UpdateGem (int ge)
		{
				
				gem = ge;
				GameController.api.user.UpdateGem ();
		}

		public static void ReloadAvatar ()
		{
				GameController.api.user.LoadAvatar ();
		}

		/// <summary>
		/// Does not refresh any UI.
		/// </summary>
		public static void UpdateLuckyIncantaton (int lin)
		{
				luckyIncantaton = lin;
		}

		/// <summary>
		/// Linear search; it needs avatars to be set by Init first.
		/// </summary>
		public static bool HasAvatar (int id)
		{
				foreach (UserAvatar ua in avatars) {
						if (ua.id == id) {
								return true;
						}
				}
				return false;
		}

		/// <summary>
		/// Reads everything from the nested "info" dictionary.
		/// </summary>
		public static void Init (Dictionary<string, object> userData)
		{	
				Dictionary<string, object> info = (Dictionary<string, object>)userData ["info"];
				userName = info ["user_name"].ToString ();
				userId = info ["id"].ToString ();
				exp = Convert.ToDouble (info ["exp"]);
				gem = Convert.ToInt32 (info ["gem"]);
				elo = Convert.ToInt32 (info ["elo"]);
				// True only when is_starter converts to 1.
				isStarter = Convert.ToInt32 (info ["is_starter"]) == 1 ? true : false;
				currentNode = Convert.ToInt32 (info ["current_node"]);
				gold = Convert.ToInt32 (info ["gold"]);
				stone = Convert.ToInt32 (info ["stone"]);
				monsters = UserMonster.Parse (info ["monsters"] as IList);
	
				ParseAvatar (info ["avatars"] as IList);

				// Needs exp from above, and the level data from GameConfig must already be loaded.
				CalLevel ();
		
				// Runs last, after the profile is filled in.
				GameController.api.LogInSfs ();

		}

		static void ParseAvatar (IList data)
		{
				avatars = new List<UserAvatar> ();
		
				foreach (var item in data) {
						IDictionary avtarInfo = item as IDictionary;
						// Each avatar record gives avatar_id and active; the current userId is
						// attached to each avatar.
						avatars.Add (new UserAvatar (Convert.ToInt32 (avtarInfo ["avatar_id"]), userId, Convert.ToInt32 (avtarInfo ["active"])));
				}
		}

		//计算等级

		public static void CalLevel ()
		{
				// GetLevelFromExp returns "level#nextExp#curExp"; for example, "4#300#120" gives
				// level 4, 300 needed and 120 shown.
				string[] levelInfo = GameConfig.api.GetLevelFromExp (exp).Split ('#');
				level = Convert.ToInt32 (levelInfo [0]);
				nextExp = Convert.ToDouble (levelInfo [1]);
				curExp = Convert.ToDouble (levelInfo [2]);
		}

		//获取怪兽
		public static UserMonster GetMonster (string monsterId)
		{
				// Returns the first owned monster with the id, or null.
				for (int i=0; i<monsters.Count; i++) {
		
						if (monsters [i].monsterId.Equals (monsterId)) {
								return monsters [i];
						}
				}
		
				return null;
		}
		
		//展示经验
		public static string getExpView ()
		{
				// For example, "120/300".
				return curExp + "/" + nextExp;
		}

		//更新
		public static void UpdateMonsterLevel (string id, int level)
		{
				// The id must be owned, since a null result is not checked.
				UserMonster monster = GetMonster (id);
				monster.level = level;
		}

		public static void AddAvatar (int avatarId)
		{
				avatars.Add (new UserAvatar (avatarId, userId, 0));
		}

		/// <summary>
		/// If the monster is already owned, its level is reset to 1 instead of adding a duplicate.
		/// </summary>
		public static UserMonster addMonster (string monsterId)
		{

				UserMonster monster = GetMonster (monsterId);
				if (monster != null) {
						monster.level = 1;
				} else {
						monster = new UserMonster (monsterId);	
						monsters.Add (monster);
				}

				return monster;
		}

	
		/// <summary>
		/// 1 gives gold, 2 gives stone and 3 gives exp; other types are ignored, and the item id is
		/// not used.
		/// </summary>
		public static void UpdateReceive (int giftType, string giftItem, int qty)
		{
				switch (giftType) {
				case 1:
						ReceiveGold (qty);
						break;
				case 2:
						ReceiveStone (qty);
						break;
				case 3:
						ReceiveExp (qty);
						break;
				}
		}

		/// <summary>
		/// Gift entries that are not dictionaries are skipped; missing gi or cq fall back to empty
		/// or 0.
		/// </summary>
		public static void UpdateReceive (IList gifts)
		{
				for (int i=0; i<gifts.Count; i++) {
						IDictionary giftItem = gifts [i] as IDictionary;
						if (giftItem != null) {
								int type = Convert.ToInt32 (giftItem ["gt"]);
								string itemId = giftItem.Contains ("gi") ? giftItem ["gi"].ToString () : string.Empty;
								int qty = giftItem.Contains ("cq") ? Convert.ToInt32 (giftItem ["cq"]) : 0;
								UpdateReceive (type, itemId, qty);
						}
				}
		}

		//声音
		public static string GetSound ()
		{

				//默认情况下开启声音
				if (!PlayerPrefs.HasKey ("so")) {
						// Writes the default, so the key exists afterward.
						PlayerPrefs.SetString ("so", "on");
				}

				return PlayerPrefs.GetString ("so");
		}

		/// <summary>
		/// Switches between "on" and "off" and sets the listener volume to 1 or 0 to match; any
		/// value other than "on" becomes "on".
		/// </summary>
		public static string ChangeSound ()
		{
	
				if (PlayerPrefs.GetString ("so").Equals ("on")) {
						PlayerPrefs.SetString ("so", "off");
						AudioListener.volume = 0f;
				} else {
						PlayerPrefs.SetString ("so", "on");
						AudioListener.volume = 1f;
				}
		
				return PlayerPrefs.GetString ("so");
		}

		
		//boss 狩猎弹窗
		public static void ReceiveHuntBossGift (IDictionary gift)
		{

				// Only the gold key is used; other keys in the gift are ignored.
				if (gift.Contains ("gold")) {
						//收取宝箱金币
						int goldDice = Convert.ToInt32 (gift ["gold"]);
						ReceiveGold (goldDice);
				}
		}
	

		public static void SaveArenaMonster (string id)
		{
				PlayerPrefs.SetString ("selectedArenaMonster", id);
		}

		/// <summary>
		/// "0" means no monster has been saved.
		/// </summary>
		public static string GetArenaMonster ()
		{
				if (PlayerPrefs.HasKey ("selectedArenaMonster")) {
						return PlayerPrefs.GetString ("selectedArenaMonster");
				} else {
						return "0";
				}
		}
		
		//选择BOSS
		public static void SaveBossMonster (string id)
		{
				PlayerPrefs.SetString ("selectedMonster", id);
		}

		public static string GetBossMonster ()
		{
				// Returns the saved boss only if the player still owns it, otherwise "0".
				if (PlayerPrefs.HasKey ("selectedMonster") && MyInfo.GetMonster(PlayerPrefs.GetString ("selectedMonster"))!=null) {
						return PlayerPrefs.GetString ("selectedMonster");
				} else {
						return "0";
				}
		}


		//修改状态
		public static void AvtiveAvatar (int avatarId)
		{
				// Sets active to 1 on the matching avatar and 0 on all others.
				foreach (UserAvatar ua in avatars) {
						ua.active = ua.id == avatarId ? 1 : 0;
				}
		}

		//当前激活的头像
		public  static int GetActiveAvatar(){
			// Returns the first active avatar, or -1 if none is active.
			foreach (UserAvatar ua in avatars) {
				if (ua.active ==1) {
					return ua.id;
				}
			}
			return -1;
		}
}
