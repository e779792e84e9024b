/*
 * Builds card records from dictionaries with card_id and level keys, and Parse maps a list of them
 * in order. star is never set here and stays 0.
 */
using UnityEngine;
using System.Collections;
using System;

public class UserCard  {
	public string cardId;
	public int level;
	public int star;
	public UserCard (System.Collections.IDictionary data)
	{
		cardId = data["card_id"].ToString();
		level = Convert.ToInt32(data["level"]);
	}
	public static System.Collections.Generic.List<UserCard> Parse (System.Collections.IList data)
	{
		System.Collections.Generic.List<UserCard> userList = new System.Collections.Generic.List<UserCard>();
		for (int i = 0; i < data.Count; i++) {
			userList.Add (new UserCard (data [i] as System.Collections.IDictionary));
			
		}
		return userList;
	}	
}
