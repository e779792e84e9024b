/*
 * Stores per-level config dictionaries keyed by integer level, rebuilt from scratch on each
 * SetData call.
 */
using UnityEngine;
using System.Collections;

public class EngraveConfig {
	public int rank;
	public Hashtable config;

	public EngraveConfig() {
	}
	
	public void SetData(System.Collections.IDictionary data) {
		config = new Hashtable();
		foreach(System.Collections.DictionaryEntry entry in data) {
			config.Add(System.Convert.ToInt32(entry.Key), entry.Value as System.Collections.IDictionary);
		}
	}

	/// <summary>
	/// An unknown level gives null, since the Hashtable returns null for absent keys.
	/// </summary>
	public System.Collections.IDictionary Get(int level) {
		return config [level] as System.Collections.IDictionary;
	}
}
