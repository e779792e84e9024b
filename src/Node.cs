/*
 * A map node parsed from a server dictionary: its monster, AI level, level, boss flag and gift
 * configuration.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class Node
{

		public string id;
		public string bossId;
		public int iq;
		public bool isBoss;
		
		//指示
		public int activePoint;
		public int level;

		/// <summary>
		/// Not set by the constructor, so it starts at 0.
		/// </summary>
		public int star;

		public string[] items;

		/// <summary>
		/// activePoint and star are not read here and stay at 0.
		/// </summary>
		public Node (Dictionary<string, object> nodedataDic)
		{
				id = nodedataDic ["id"].ToString ();
				bossId = nodedataDic ["monster_id"].ToString ();
				// The value is converted to a string first, so numbers and numeric strings both
				// parse.
				iq = Convert.ToInt32 (nodedataDic ["monster_iq"].ToString ());

				level = Convert.ToInt32 (nodedataDic ["level"].ToString ());

				// CommonUtils.StringToBool decides which texts count as true.
				isBoss = CommonUtils.StringToBool (nodedataDic ["is_boss"].ToString ());

				// For example, "a,b" gives the items ["a","b"].
				items = nodedataDic ["gift_config"].ToString ().Split(',');
		}
				
}
