/*
 * Holds one piece group's combat figures, filled by parsing a comma-separated record whose first
 * field picks magic or physic handling; both parsers read the same five fields that follow.
 */
using UnityEngine;

public class ActivePieceInfo {
	public int type;
	public int amount;
	public float activeBlood;
	public float currentBlood;
	public float currentAngry;
	public bool isFullAngry;
    public bool isDead;
	public ActivePieceInfo() {
		amount = 0;
		activeBlood = 0f;
		currentBlood = 0f;
		currentAngry = 0f;
	}

	/// <summary>
	/// A first value matching neither handled type leaves every field at its constructor default; a
	/// non-numeric field throws from int.Parse, and a short record throws an index error.
	/// </summary>
	public void SetValueWithString(string infoString){
		string[] infoArr = infoString.Split (',');
		switch(int.Parse(infoArr[0])){
		case PieceType.Magic:
			ParseMagic(infoArr);
			break;	
		case PieceType.Physic:
			ParsePhysic(infoArr);
			break;
		}
	}

	private void ParseMagic(string[] infoArr){
		type = PieceType.Magic;
		amount = int.Parse(infoArr[1]);
		activeBlood = int.Parse(infoArr[2]);
		currentBlood = int.Parse(infoArr[3]);
		currentAngry = int.Parse(infoArr[4]);
		isFullAngry = CommonUtils.StringToBool(infoArr[5]);
	}
	
	private void ParsePhysic(string[] infoArr){
		type = PieceType.Physic;
		amount = int.Parse(infoArr[1]);
		activeBlood = int.Parse(infoArr[2]);
		currentBlood = int.Parse(infoArr[3]);
		currentAngry = int.Parse(infoArr[4]);
		isFullAngry = CommonUtils.StringToBool(infoArr[5]);
	}
}
