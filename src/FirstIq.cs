/*
 * Holds static tuning values for a computer opponent, read from a single packed configuration
 * string.
 */
using System.Collections.Generic;

public static class FirstIq {

	public static float WorstAngryPriority = 1f;//愤怒值的权值	
	public static float ShootPriority = 25f;//射箭的权值
	public static float LimitBossBloodPercent = 0.3f;//boss出的钻石不能破坏的百分比0.3
	/// <summary>
	/// One inner list per comma-separated group in the fourth section of the string.
	/// </summary>
	public static List<List<float>> DiamondPriorityList = new List<List<float>>();
	/// <summary>
	/// The format is "angry;shoot;bossPercent;groups", where groups are split by commas and the
	/// numbers inside each group by '#'. For example, "1;25;0.3;1#2,3#4" gives 1, 25, 0.3 and the
	/// lists [1,2] and [3,4].
	/// </summary>
	public static void SetInfo(string info){
		// The list is cleared first, so each call replaces the previous groups instead of adding
		// to them.
		DiamondPriorityList.Clear();
		string[] parts = info.Split(';');
		WorstAngryPriority = float.Parse(parts[0]);
		ShootPriority = float.Parse(parts[1]);
		LimitBossBloodPercent = float.Parse(parts[2]);
		string[] list = parts[3].Split(',') ;
		foreach (string item in list)
		{
			string[] subList = item.Split('#');
			List<float> group = new List<float>();
			foreach(string el in subList){
				group.Add(float.Parse(el));
			}
			DiamondPriorityList.Add(group);
		}
	}
}
