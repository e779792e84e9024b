/*
 * A starter quest record parsed from a dictionary with id, name, type and order.
 */
using UnityEngine;
using System.Collections;
using System;

public class NewbieQuest
{

		public string id;
		public string name;
		public string type;
		public int order;

		/// <summary>
		/// order goes through Convert.ToInt32; the other three fields are kept as strings.
		/// </summary>
		public NewbieQuest (System.Collections.IDictionary data)
		{
				id = data ["id"].ToString ();
				name = data ["name"].ToString ();
				type = data ["type"].ToString ();
				order = Convert.ToInt32 (data ["order"]);
		}
}
