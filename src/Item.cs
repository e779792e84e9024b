/*
 * Builds an item description from a dictionary with id, name and desc keys.
 */
using System.Collections.Generic;
using UnityEngine;


public class Item
{
		public string id;
		public string name;
		public string desc;

		/// <summary>
		/// Each key must be present and non-null, or construction fails.
		/// </summary>
		public Item (Dictionary<string, object> itemdic)
		{
				id = itemdic ["id"].ToString ();
				name = itemdic ["name"].ToString ();
				desc = itemdic ["desc"].ToString ();
		}
}
