/*
 * Turns a list of dictionaries with "id" and "map_config" keys into config objects, keeping the
 * list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class DictionaryMapConfig
{
	public int Id;
	public string ConfigData;
	
	public DictionaryMapConfig ()
	{
	}
	
	public static List<DictionaryMapConfig> ParseDictionaryMapConfigFromJson(IList mapConfigList)
	{
		List<DictionaryMapConfig> lstConfig = new List<DictionaryMapConfig> ();
		// Each item must be an IDictionary; an empty list yields an empty result.
		foreach (IDictionary item in mapConfigList) {
			DictionaryMapConfig config = new DictionaryMapConfig ();
			config.Id = Convert.ToInt32 (item ["id"]);
			config.ConfigData = item ["map_config"].ToString ();
			lstConfig.Add (config);
		}
		return lstConfig;
	}
}
