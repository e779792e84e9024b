using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Assets.Scripts.Constant;

public class UserMonster
{
	public string monsterId;
	public int level;
	public int star;
	public Dictionary<string,object> items;
	/// <summary>
	/// "items" is a JSON string. A missing, empty or non-object value leaves an empty dictionary
	/// rather than null.
	/// </summary>
	public UserMonster (System.Collections.IDictionary data)
	{
		monsterId = data ["monster_id"].ToString ();
		level = Convert.ToInt32 (data ["level"]);
		if(data ["items"] != null && data ["items"].ToString().Length>0){
			items = Json.Deserialize(data ["items"].ToString()) as Dictionary<string, object>;
		}
		if(items==null){
			items = new Dictionary<string, object>();
		}
	}
	
	/// <summary>
	/// Default level 1 and no items.
	/// </summary>
	public UserMonster (string mid)
	{
		monsterId = mid;
		level = 1;
		items = new Dictionary<string, object>();
	}
	
	public static List<UserMonster> Parse (System.Collections.IList data)
	{
		List<UserMonster> userList = new List<UserMonster> ();
		for (int i = 0; i < data.Count; i++) {
			userList.Add (new UserMonster (data [i] as System.Collections.IDictionary));
		}
		return userList;
	}
	
	/// <summary>
	/// Compounds value += value^upPoint once per level, then adds base plus bonus, multiplies by gem
	/// count and adds random 90..109. Example: base 10, level 1, upPoint 0.5, plus 0, 2 gems gives
	/// (13.16+10)*2 = 46.3, plus the random part.
	/// </summary>
	public static int GetValueWithLevel (int diaCount, UserMonster userMonster, int basevalue, int plusvalue, double upPoint)
	{
		
		double value = basevalue;
		for (int i = 0; i < userMonster.level; i++) {
			value += Math.Pow (value, upPoint);
		}
		value += (basevalue + plusvalue);
		value *= diaCount;
		value += UnityEngine.Random.Range (90, 110);
		return (int)value;
	}
	
	/// <summary>
	/// Anything other than a dictionary clears the items.
	/// </summary>
	public void UpdateItems(System.Object newItems){
		if(newItems is Dictionary<string,object>){
			items = newItems as Dictionary<string,object>;
		}else{
			items.Clear();
		}
	}
}
