/*
 * Holds one gem exchange rate read from a server record.
 */
using System;

public class Exchange
{
		public int gem;
		public int value;

		/// <summary>
		/// Both fields go through Convert.ToInt32, so numeric strings and numbers are both
		/// accepted.
		/// </summary>
		public Exchange (System.Collections.IDictionary data)
		{
				gem = Convert.ToInt32 (data ["gem"]);
				value = Convert.ToInt32 (data ["value"]);
		}
}
