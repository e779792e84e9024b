/*
 * Stores an AI profile as a base level and a percentage raise, set in the constructor and read
 * through getters.
 */
using UnityEngine;

public class IqInfo {

	
	private int _percentUp;//在基础影响下智能提升

	private int _basicAi = 1;//1为弱智，2为匹诺曹，3为娜可露露

	
	/**
	 * 构造函数
	 * 
	 * 
	 * */
	public IqInfo(int basicAi,int percentUp){
		
		// The values are stored as given, without range checks.
		SetBasicAi(basicAi);
		SetPercentUp(percentUp);
	}

	public void SetBasicAi(int basicAi)
	{
		_basicAi = basicAi;
	}

	public int GetBasicAi()
	{
		return _basicAi;
	}

	public void SetPercentUp(int percentUp)
	{
		_percentUp = percentUp;
	}
	
	public int GetPercentUp()
	{
		return _percentUp;
	}


}
