/*
 * Collects matched board pieces by type, applies each group to a player and records the outcome as
 * a delimited string. AddDiamond groups pieces in a hashtable keyed by piece type. ParseDiamondLst
 * then calls the player's matching Eat method once per group with the group size, and appends each
 * piece with the returned value to diamondListStr. Afterwards the groups are emptied for the next
 * batch, while diamondListStr keeps growing across calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;


public class DiamondAction
{
	public string actionType;
	public string diamondListStr = string.Empty;
	 string _comma = string.Empty;
	public DiamondAction (string at)
	{
		actionType = at;
	}
	
	readonly Hashtable _diaHash = new Hashtable();
	
	public void AddDiamondStr(Piece diamondPiece)
	{
		// Each entry is row#col#type#value, joined by commas; _comma is empty only before the
		// first entry. For example, pieces (2,3) and (4,1) of type 5 give "2#3#5#1,4#1#5#1".
		diamondListStr += _comma + diamondPiece.row + '#' + diamondPiece.col + '#' + diamondPiece.type + '#' + 1;
		_comma = ",";
	}
	
	public void AddDiamondStr(Piece diamondPiece,int value)
	{
		diamondListStr += _comma + diamondPiece.row + '#' + diamondPiece.col + '#' + diamondPiece.type + '#' + value;
		_comma = ",";
	}
	
	public void AddDiamond(Piece diamondPiece)
	{
		List<Piece> pieceLst;
		if(_diaHash.ContainsKey(diamondPiece.type))
		{
			pieceLst = (List<Piece>)_diaHash[diamondPiece.type];
		}
		else
		{
			pieceLst= new List<Piece>();
			_diaHash.Add(diamondPiece.type, pieceLst);
		}
		pieceLst.Add(diamondPiece);
	}
	
	public void ParseDiamondLst(PlayerInfoOfflineServer player)
	{
		
		// A type with no case here is skipped, and its pieces are only cleared below.
		foreach (int diatype in _diaHash.Keys) {
			List<Piece> pieceLst = (List<Piece>)_diaHash[diatype];
			switch(diatype)
			{
				case PieceType.PhysicAmor:
				ParsePhysicAmorDia(player, pieceLst);
				break;
				
				case PieceType.MagicAmor:
				ParseMagicAmorDia(player, pieceLst);
				break;
				
				case PieceType.Physic:
				ParsePhysicDia(player, pieceLst);
				break;
				
				case PieceType.Angry:
				ParseAngryDia(player, pieceLst);
				break;
				
				case PieceType.Blood:
				ParseBloodDia(player, pieceLst);
				break;
				
				case PieceType.Magic:
				ParseMagicDia(player, pieceLst);
				break;
			}
			
		}
		
		// Empties every group and then the table, so the next batch starts empty; diamondListStr
		// is not reset here.
		foreach (int diatype in _diaHash.Keys) {
			List<Piece> pieceLst = (List<Piece>)_diaHash[diatype];
			pieceLst.Clear();
		}
		_diaHash.Clear();
		
	}


	
	private void ParsePhysicAmorDia(PlayerInfoOfflineServer player, List<Piece> pieceLst)
	{
		// There is one Eat call per type, using the group's count, and that single returned value
		// is written for every piece in the group, so three pieces all get the same value.
		int value = player.EatPhysicAmor(pieceLst.Count);
		foreach (Piece item in pieceLst) {
			AddDiamondStr(item, value);		
		}
	}
	
	private void ParseMagicAmorDia(PlayerInfoOfflineServer player, List<Piece> pieceLst)
	{
		int value = player.EatMagicAmor(pieceLst.Count);
		foreach (Piece item in pieceLst) {
			AddDiamondStr(item, value);		
		}
	}
	
	private void ParsePhysicDia(PlayerInfoOfflineServer player, List<Piece> pieceLst)
	{
		int value = player.EatPhysic(pieceLst.Count);
		foreach (Piece item in pieceLst) {
			AddDiamondStr(item, value);		
		}
	}
	
	
	private void ParseAngryDia(PlayerInfoOfflineServer player, List<Piece> pieceLst)
	{
		int value = player.EatAngry(pieceLst.Count);
		foreach (Piece item in pieceLst) {
			AddDiamondStr(item, value);		
		}
	}
	
	private void ParseBloodDia(PlayerInfoOfflineServer player, List<Piece> pieceLst)
	{
		int value = player.EatBlood(pieceLst.Count);
		foreach (Piece item in pieceLst) {
			AddDiamondStr(item, value);		
		}
	}
	
	private void ParseMagicDia(PlayerInfoOfflineServer player, List<Piece> pieceLst)
	{
		int value = player.EatMangic(pieceLst.Count);
		foreach (Piece item in pieceLst) {
			AddDiamondStr(item, value);		
		}
	}
	
}
