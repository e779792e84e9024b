/*
 * Reads one upgrade requirement from a dictionary with short keys, and Parse builds a table of
 * them keyed by the source keys converted to int.
 */
using UnityEngine;
using System.Collections;
using System;
public class UpgradeRequire {
	public int level;
	public int stone;
	public int gold;
	public int percent;
	public int lucky;

	
	public UpgradeRequire(System.Collections.IDictionary data)
	{
		// Level is read only when its key is present and stays 0 otherwise.
		if(data.Contains("lv")){
		level= Convert.ToInt32(data["lv"]);		
		}
		stone = Convert.ToInt32(data["s"]);
		gold = Convert.ToInt32(data["g"]);
		percent = Convert.ToInt32 (data ["pc"]);
		lucky = Convert.ToInt32(data["lk"]);
	}
	
	public static System.Collections.Hashtable Parse (System.Collections.IDictionary data)
	{
		System.Collections.Hashtable list = new System.Collections.Hashtable();
		
		foreach (System.Collections.DictionaryEntry entry in data) {
			// Keys pass through Convert.ToInt32, so a string key "3" becomes 3; two entries
			// converting to the same int make Add throw.
			int key = Convert.ToInt32(entry.Key);
			list.Add (key, new UpgradeRequire (entry.Value as System.Collections.IDictionary));	
		}
		return list;
	}
}
