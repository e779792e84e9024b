/*
 * Builds a shop card from a dictionary record and splits its comma-separated "value" field into a
 * Hashtable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Card {
	public const string BLOOD = "1";
	public const string AMOR = "2";

	public string id;
	public string name;
	public string type;
	public System.Collections.Hashtable value;
	public int price;

	public Card(System.Collections.IDictionary data) {
		id = data["id"].ToString();
		name = data["name"].ToString();
		type = data["type"].ToString();
		price = System.Convert.ToInt32(data["price"]);
		value = new Hashtable();
		string[] values = data["value"].ToString().Split(',');
		// Keys start at 1, so a value of "10,20" gives {1:"10", 2:"20"}.
		for (int i = 0; i < values.Length; i++) {
			value.Add(i + 1, values[i]);
		}
	}
}
