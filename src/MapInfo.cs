/*
 * Map metadata parsed from a string array in the order id, name, total nodes, start node.
 */
using System;
using UnityEngine;

public class MapInfo
{

		public uint id;
		public string name;
		public uint totalNode;
		public uint startNode;

		/// <summary>
		/// For example, {"2","Forest","12","1"} gives id 2, name Forest, 12 nodes, starting at node
		/// 1.
		/// </summary>
		public MapInfo (string[] map)
		{	

				id = Convert.ToUInt32 (map [0]);
				name = map [1];
				totalNode = Convert.ToUInt32 (map [2]);
				startNode = Convert.ToUInt32 (map [3]);
		}

}
