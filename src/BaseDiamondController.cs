/*
 * Base component whose virtual piece, drag and turn hooks do nothing or return null. Subclasses
 * override the ones they support.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseDiamondController : MonoBehaviour
{
    public bool isCanDrag;
    public BaseLogicPlay logic;

    /// <summary>
    /// The base returns null, so callers must handle a missing fly icon.
    /// </summary>
    public virtual FlyPieceIcon GetFlyPiece(PieceController piece)
    {
        return null;
    }

    public virtual void HideCompleted(PieceController pieceController)
    {
    }

    public virtual void ChoosePiece(PieceController pieceController)
    {
    }

    public virtual void DragDiamond(PieceController pieceController,int direction)
    {
    }

    /// <summary>
    /// Also null in the base, not an empty list.
    /// </summary>
    public virtual List<ActivePieceInfo> GetActivePiece()
    {
        return null;
    }

    public virtual void ChangeTurn()
    {
    }

    public virtual void UpdatePieceProperties(PlayerInfoController player, string[] diamondProperty)
    {
        
    }
}
