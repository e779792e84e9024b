/*
 * Holds an item id and quantity, built directly or from a dictionary with item_id and qty keys;
 * Parse turns a list of such dictionaries into a List in the same order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using MiniJSON;
public class UserItem {
	public string itemId;
	public int qty;
	public UserItem (System.Collections.IDictionary data)
	{
		itemId = data["item_id"].ToString();
		qty = Convert.ToInt32(data["qty"]);
		
	}

	
	public UserItem (string id,int q)
	{
		itemId = id;
		qty = q;
	}
	
	public static List<UserItem> Parse (System.Collections.IList data)
	{
		System.Collections.Generic.List<UserItem> userList = new System.Collections.Generic.List<UserItem>();
		for (int i = 0; i < data.Count; i++) {
			userList.Add (new UserItem (data [i] as System.Collections.IDictionary));
			
		}
		return userList;
	}
}
