/*
 * Drives the arena match-3 board: it builds a rows×cols grid of pooled PieceController objects
 * from comma lists of "row#col#type#property" entries, lets the player on turn swap two adjacent
 * pieces by drag or by two taps, and passes a swap to ArenaPlayLogic only when a local scan finds
 * a run of three. The reply is an action list (index 0 the swap, then pairs of removal and refill
 * entries), which is replayed step by step: swap animation, removal, shifting pieces down in
 * gridPiece, refills placed above the board, then the drop animation before the next pair. When
 * the list is used up, the queued action pieces are played one by one as hero attacks, driven by
 * static HeroController events, and then the turn passes. gridPiece, turn, _actionList and the
 * tween counters are shared state that these callbacks advance in order, so the order of the
 * callbacks matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sfs2X.Entities.Data;

public class ArenaDiamondController : BaseDiamondController
{
    private const int MinDropSpeed = 5;
    private const int IncreaseSpeed = 5;
    /// <summary>
    /// Set when another removal step should run once the current drop tweens finish;
    /// OnFinishDropPiece clears it and calls OneTurn.
    /// </summary>
    protected bool turnFlag = false;
    /// <summary>
    /// Board cells indexed [row, col]; row 0 is the top row, since y positions are -yOffset * row -
    /// 25. A null cell is empty. A piece with property -1 is never swapped and never starts a
    /// match, and falling pieces pass over it.
    /// </summary>
    protected PieceController[,] gridPiece;
    protected PieceController activeGem1;
    protected PieceController activeGem2;
    public GameObject Mask;

    /// <summary>
    /// Pool of hidden board pieces: HideCompleted puts removed pieces here, and CreateDiamonds and
    /// AddPiece take them from the front.
    /// </summary>
    protected List<PieceController> _pieceControllerCaches;
    /// <summary>
    /// Together with _pieceCompletedHideNo, this counts the pieces in the current removal step and
    /// how many have finished hiding; HideCompleted compares the two to know when to add refills.
    /// </summary>
    protected int _totalRemovedPiece;
    protected int _pieceCompletedHideNo;
    /// <summary>
    /// Action entries for the current swap: [0] is the swap itself, followed by removal and refill
    /// entries in pairs. Each entry is a comma list whose first element is skipped.
    /// </summary>
    protected string[] _actionList;
    public ArenaPlayController gameControler;
    public ArenaPlayLogic logic;
    protected bool _isProcessUserAction;
    public GameObject diamondContainer;
    public GameObject diamobdBg;
    public PlayerInfoController leftPlayer;
    public PlayerInfoController rightPlayer;
    /// <summary>
    /// actionPieces is the pool of hidden action icons; activeActionPieces holds the icons shown
    /// for the current action queue, front first.
    /// </summary>
    private List<PieceController> actionPieces = new List<PieceController>();
    private List<PieceController> activeActionPieces = new List<PieceController>();
    public GameObject iconPanel;
    public UILabel Combo;
    /// <summary>
    /// Number of drop tweens that have started and not yet finished; OnFinishDropPiece acts only
    /// when it returns to zero.
    /// </summary>
    private int _totalPieceDrop;

    public UIGrid actionPiece;
    /// <summary>
    /// True when the local user is the active player; the local user sits on the left panel and
    /// leftPoco.
    /// </summary>
    protected bool _isleft;
    /// <summary>
    /// Seconds left in the turn; -1 marks a stopped countdown and makes DelayRemainTime end without
    /// ticking.
    /// </summary>
    protected float _remainTime;
    public UILabel remainTimeLabel;
    public GAF.Core.GAFMovieClip turnClip;
    protected ActivePieceInfo _curActivePiece;
    protected int rows = 7;
    protected int cols = 7;
    protected float xOffset = 86;
    protected float yOffset = 84;
    protected int pieceWidth = 80;
    /// <summary>
    /// Index in _actionList of the next removal entry. HandleSwapDiamond sets it to 1, and
    /// HideCompleted advances it by 2 for each removal/refill pair.
    /// </summary>
    public int turn = -1;
    /// <summary>
    /// Board string to apply after the last action; "-1" means there is none.
    /// </summary>
    protected string _newDiamondList = "-1";
    protected float _totalTime = 10f;

    public ArenaDiamondController()
    {
    }

    public void ShowDiamondBoard(bool isShow)
    {
        diamondContainer.SetActive(isShow);
        diamobdBg.SetActive(isShow);
    }

    public void CreateDiamonds(string diamondList, GameObject piecePrefab)
    {
        logic = gameControler.logic;
        _totalTime = GameConfig.api.timeplay;
        isCanDrag = true;
        // An 8-row board uses tighter 46 by 44 spacing; this must run before positions are
        // computed below.
        if (rows == 8) 
        {
            xOffset = 46;
            yOffset = 44;
        }
        if (gridPiece == null)
        {
            gridPiece = new PieceController[rows, cols];
        }
        // Each comma entry is "row#col#type#property"; a non-numeric part makes Convert.ToInt32
        // throw.
        string[] dimondArr = diamondList.Split(',');
        if (_pieceControllerCaches == null)
        {
            _pieceControllerCaches = new List<PieceController>();
        }
        for (int i = 0; i < dimondArr.GetLength(0); i++)
        {
            string[] props = dimondArr[i].Split('#');
            int row = Convert.ToInt32(props[0]);
            int col = Convert.ToInt32(props[1]);
            int type = Convert.ToInt32(props[2]);
            int property = Convert.ToInt32(props[3]);
            // With the 7-row spacing, row 2, col 3 gives x = 86*3+25 = 283 and y = -84*2-25 =
            // -193.
            float xpos = xOffset * col + 25;
            float ypos = -yOffset * row - 25;
            PieceController pieceController = null;
            // A piece already in the cell is reused. Otherwise one comes from the pool, or
            // piecePrefab is instantiated under diamondContainer. So a second call on a filled
            // board repositions and re-inits pieces rather than duplicating them.
            if (gridPiece[row, col] == null)
            {
                if (_pieceControllerCaches.Count == 0)
                {
					pieceController = diamondContainer.AddChild(piecePrefab).GetComponent<PieceController>();
                }
                else
                {
                    pieceController = _pieceControllerCaches[0];
                    _pieceControllerCaches.RemoveAt(0);
                }
                gridPiece[row, col] = pieceController;
            }
            else
            {
                pieceController = gridPiece[row, col];
            }
             
            pieceController.name = "PieDiamond" + i;
            pieceController.gameObject.transform.localPosition = new Vector3(xpos,ypos,0);
            pieceController.SetSprite(type, pieceWidth);
            pieceController.InitData(this, row, col, type, property);            
        }
    }

    public void HandleChangeTurn()
    {
        // Dragging is enabled only on the local player's turn; the countdown below runs for both
        // players.
        isCanDrag = logic.isMyTurn;
		_isleft = logic.activePlayer.userid.Equals (MyInfo.sfsUserId);
        ShowTurn();

		leftPlayer.ShowTurn(_isleft);
		rightPlayer.ShowTurn(!_isleft);

        // Restarting from _totalTime, which CreateDiamonds reads from GameConfig.api.timeplay,
        // also clears the -1 stopped marker set by ChangeTurn or HandleSwapDiamond.
        _remainTime = _totalTime;        
        ShowTimeLine();
    }

    private void ShowTurn()
    {
        turnClip.gameObject.SetActive(true);
        turnClip.setSequence(logic.isMyTurn ? "player" : "enemy", true);
        turnClip.removeAllTriggers();
        // The trigger fires on the second-to-last frame of the chosen sequence and hides the clip;
        // removing the old triggers first leaves a single callback per turn.
        turnClip.addTrigger((onStopTurnEff), turnClip.currentSequence.endFrame - 1);
    }

    public void onStopTurnEff(GAFInternal.Core.GAFBaseClip obj)
    {
        turnClip.gameObject.SetActive(false);
    }

    public void ShowTimeLine()
    {
        // Started by name so that StopCoroutine("DelayRemainTime") in ChangeTurn and
        // HandleSwapDiamond can cancel it.
        StartCoroutine("DelayRemainTime");
    }

    /// <summary>
    /// Ticks once per second by starting a new copy of itself. With _totalTime 10, the label shows
    /// 9 down to 0. At 0 dragging is disabled, and one more tick takes the value to -1, which ends
    /// the chain without touching the label.
    /// </summary>
    private IEnumerator DelayRemainTime()
    {
        yield return new WaitForSeconds(1);
        if (!_remainTime.Equals(-1))
        {
            _remainTime = _remainTime - 1;

            if (_remainTime >= 0)
            {
                remainTimeLabel.text = _remainTime.ToString();
                ShowTimeLine();
            }
            if(_remainTime<=0)
            {
                isCanDrag = false;
            }
        }
    }


    /// <summary>
    /// Changes only the type and sprite of pieces already in the grid, without moving them; every
    /// listed cell must hold a piece, or reading pieceController.type throws.
    /// </summary>
    public void ResetDiamondBoard(string diamondList)
    {
        string[] dimondArr = diamondList.Split(',');
        
        for (int i = 0; i < dimondArr.GetLength(0); i++)
        {
            string[] props = dimondArr[i].Split('#');
            int row = Convert.ToInt32(props[0]);
            int col = Convert.ToInt32(props[1]);
            int type = Convert.ToInt32(props[2]);

            PieceController pieceController = gridPiece[row,col];
            pieceController.type = type;
            pieceController.SetSprite(type, pieceWidth);
        }
    }

    #region DragDiamond

    /// <summary>
    /// Direction 0 to 3 picks the right, left, upper or lower neighbour; since row 0 is the top,
    /// "up" means row - 1. A piece with property -1 on either side cancels the drag. Edge cells
    /// have no neighbour beyond the edge, so the swap is not attempted.
    /// </summary>
    public override void DragDiamond(PieceController pieceController,int direction)
    {
        if (isCanDrag)
        {
            bool validSwap = false;
            activeGem1 = pieceController;

            if (activeGem1.property == -1) return;

            switch (direction)
            {
                case 0: // right
                    if (activeGem1.col < cols - 1)
                    {
                        validSwap = true;
                        activeGem2 = gridPiece[activeGem1.row, activeGem1.col + 1];
                    }
                    break;
                case 1: // left
                    if (activeGem1.col > 0)
                    {
                        validSwap = true;
                        activeGem2 = gridPiece[activeGem1.row, activeGem1.col - 1];
                    }
                    break;
                case 2: // up
                    if (activeGem1.row > 0)
                    {
                        validSwap = true;
                        activeGem2 = gridPiece[activeGem1.row - 1, activeGem1.col];
                    }
                    break;
                case 3: // down
                    if (activeGem1.row < rows - 1)
                    {
                        validSwap = true;
                        activeGem2 = gridPiece[activeGem1.row + 1, activeGem1.col];
                    }
                    break;
            }

            if (activeGem2!=null&&activeGem2.property == -1) 
                return;

            if (validSwap)
            {
                ProcessSwapPiece();
            }
        }
        else
        {
            activeGem1 = null;
            activeGem2 = null;
        }
    }
    #region ProcessSwapPiece on Client
    /// <summary>
    /// Both branches swap back after LookForMatch, so gridPiece is unchanged here; the grid swap
    /// itself happens in SwapDiamonds once the action list arrives. After a valid swap, dragging
    /// stays off until HandleChangeTurn or CreateDiamonds sets it again; after an invalid one,
    /// OnFinishSwapInvalidDiamond turns it back on.
    /// </summary>
    private void ProcessSwapPiece()
    {
        // Only orthogonal neighbours pass: (2,3) and (2,4) qualify, (2,3) and (3,4) do not. A
        // failed check still clears both selections below.
        if ((activeGem1.row == activeGem2.row && MathCustom.Abs(activeGem1.col - activeGem2.col) == 1) ||
        (activeGem1.col == activeGem2.col && MathCustom.Abs(activeGem1.row - activeGem2.row) == 1))
        {
            isCanDrag = false;
            SwapPiece(activeGem1, activeGem2);
            if (!LookForMatch())
            {
                SwapPiece(activeGem1, activeGem2);
                SwapInvalidDiamond(activeGem1, activeGem2);
            }
            else
            {
                SwapPiece(activeGem1, activeGem2);
                logic.SwapDiamond(activeGem1,activeGem2);
            }
        }
        activeGem1 = null;
        activeGem2 = null;
    }

    /// <summary>
    /// Exchanges the two pieces' row/col fields and their grid slots without moving them on screen;
    /// ProcessDiamondDrop or SwapInvalidDiamond animates the positions afterwards.
    /// </summary>
    public void SwapPiece(PieceController gem1, PieceController gem2)
    {
        int row1 = gem1.row;
        int col1 = gem1.col;
        int row2 = gem2.row;
        int col2 = gem2.col;

        gem1.row = row2;
        gem1.col = col2;

        gem2.row = row1;
        gem2.col = col1;

        gridPiece[row1, col1] = gem2;
        gridPiece[row2, col2] = gem1;

        gem1.StopAnimation();
        gem2.StopAnimation();
    }

    /// <summary>
    /// Checks every cell that can start a run of three: cols - 2 starts per row and rows - 2 per
    /// column. It returns on the first run found. Starting cells only need to be the leftmost or
    /// topmost piece of a run, because the counts look right and down.
    /// </summary>
    protected bool LookForMatch()
    {
        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < cols - 2; col++)
            {
                if (gridPiece[row, col] != null && gridPiece[row, col].property != -1 && GetMatchHoriz(row, col) > 2)
                {
                    return true;
                }
            }
        }

        for (int col = 0; col < cols; col++)
        {
            for (int row = 0; row < rows - 2; row++)
            {
                if (gridPiece[row, col] != null && gridPiece[row, col].property != -1 && GetMatchVert(row, col) > 2)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the run of equal types from (row, col) going right, stopping at an empty cell or a
    /// property -1 piece. For example, types A A A B from col 0 give 3. If the start cell is empty,
    /// nothing is counted and 1 is returned.
    /// </summary>
    public int GetMatchHoriz(int row, int col)
    {
        int count = 1;
        for (int i = 1; (col + i) < cols; i++)
        {
            PieceController piece = this.gridPiece[row, col];
            if (piece != null)
            {
                if (this.gridPiece[row, col + i] == null) break;
                if (this.gridPiece[row, col + i].property == -1) break;
                if (piece.type == this.gridPiece[row, col + i].type)
                {
                    count++;
                }
                else
                {
                    return count;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Same count as GetMatchHoriz, going down the column instead of to the right.
    /// </summary>
    public int GetMatchVert(int row, int col)
    {
        int count = 1;
        for (int i = 1; (row + i) < rows; i++)
        {
            PieceController piece = this.gridPiece[row, col];
            if (piece != null)
            {
                if (this.gridPiece[row + i, col] == null) break;
                if (this.gridPiece[row + i, col].property == -1) break;
                if (piece.type == this.gridPiece[row + i, col].type)
                {
                    count++;
                }
                else
                {
                    return count;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Counts finished tweens across the out-and-back animation of a rejected swap; _invalidGem1
    /// and _invalidGem2 keep the pair for the return leg.
    /// </summary>
    private int _swapInvalidCount;
    private PieceController _invalidGem1;
    private PieceController _invalidGem2;
    /// <summary>
    /// Tweens each piece to the other's current position over 0.2s. When called a second time, the
    /// pieces sit at each other's spots, so they are sent back and the screen matches the unchanged
    /// grid again.
    /// </summary>
    private void SwapInvalidDiamond(PieceController activeGem1,PieceController activeGem2)
    {
        _invalidGem1 = activeGem1;
        _invalidGem2 = activeGem2;

        Vector3 pos1 = activeGem1.gameObject.transform.localPosition;
        Vector3 pos2 = activeGem2.gameObject.transform.localPosition;

        TweenPosition tweenPosition = TweenPosition.Begin(activeGem1.gameObject, 0.2f, pos2);
        tweenPosition.eventReceiver = this.gameObject;
        tweenPosition.method = UITweener.Method.EaseOut;
        tweenPosition.callWhenFinished = "OnFinishSwapInvalidDiamond";

        TweenPosition tweenPosition2 = TweenPosition.Begin(activeGem2.gameObject, 0.2f, pos1);
        tweenPosition2.eventReceiver = this.gameObject;
        tweenPosition2.method = UITweener.Method.EaseOut;
        tweenPosition2.callWhenFinished = "OnFinishSwapInvalidDiamond";
    }

    /// <summary>
    /// Each of the two tweens reports here. After 2 reports the forward leg is done and the return
    /// leg starts; after 4, both pieces are back, the state is reset and dragging resumes.
    /// </summary>
    public void OnFinishSwapInvalidDiamond(UITweener tweener)
    {
        _swapInvalidCount++;
        if (_swapInvalidCount == 2)
        {
            SwapInvalidDiamond(_invalidGem1, _invalidGem2);
        }
        else if (_swapInvalidCount == 4)
        {
            _swapInvalidCount = 0;
            _invalidGem1 = null;
            _invalidGem2 = null;
            isCanDrag = true;

            Debug.Log("OnFinishSwapInvalidDiamond "+isCanDrag);
        }
    }

    /// <summary>
    /// Tweens every piece whose localPosition differs from the position of its grid cell, walking
    /// rows from bottom to top. The y axis is handled first, and x moves only when y already
    /// matches, so a piece that is off on both axes needs another call. isFirst, used for the swap
    /// step, gives a fixed 0.2s EaseOut; otherwise the duration comes from the distance.
    /// </summary>
    public void ProcessDiamondDrop(bool isFirst)
    {
        Vector3 endPosition = Vector3.zero;
        float moveRange = 0;
        bool flagMove = false;
        for (int row = rows-1; row >= 0; row--)
        {
             for (int col = 0; col < cols; col++)
	        {
                 PieceController pieceController = gridPiece[row, col];
                 float pieTime = 0.13f;
                 if (pieceController != null)
                 {
                     Vector3 curPos = pieceController.gameObject.transform.localPosition;
                     if (curPos.y < pieceController.row * -yOffset - 25)
                     {
                         endPosition = new Vector3(curPos.x, pieceController.row * -yOffset - 25, curPos.z);
                         moveRange = MathCustom.Abs(curPos.y - endPosition.y);
                         flagMove = true;
                     }
                     else if (curPos.y > pieceController.row * -yOffset - 25)
                     {
                         endPosition = new Vector3(curPos.x, pieceController.row * -yOffset - 25, curPos.z);
                         moveRange = MathCustom.Abs(curPos.y - endPosition.y);
                         flagMove = true;
                     }
                     else if (curPos.x < xOffset*pieceController.col + 25)
                     {
                         endPosition = new Vector3(xOffset * pieceController.col + 25, curPos.y, curPos.z);
                         moveRange = MathCustom.Abs(curPos.x - endPosition.x);

                         flagMove = true;
                     }
                     else if (curPos.x > xOffset * pieceController.col + 25)
                     {
                         endPosition = new Vector3(xOffset * pieceController.col + 25, curPos.y, curPos.z);
                         moveRange = MathCustom.Abs(curPos.x - endPosition.x);

                         flagMove = true;
                     }

                     if (flagMove)
                     {
                         // Distance measured in piece widths. Falling two rows of 84 gives 168 /
                         // 80 = 2.1, which is over 2, so pieTime becomes 0.13 * 0.4 = 0.052 and
                         // the duration about 0.11s; one row gives 1.05 * 0.13, about 0.14s. The
                         // 10s passed to Begin is replaced by this value.
                         var moveNo = moveRange / pieceWidth;

                         TweenPosition tweenPosition = TweenPosition.Begin(pieceController.gameObject, isFirst ? 0.2f : 10, endPosition);
                         tweenPosition.eventReceiver = this.gameObject;
                         tweenPosition.callWhenFinished = "OnFinishDropPiece";
                         if (isFirst)
                         {
                             tweenPosition.method = UITweener.Method.EaseOut;
                         }
                         else
                         {
                             tweenPosition.method = UITweener.Method.EaseIn;
                             pieTime = moveNo > 2 ? pieTime * 0.4f : pieTime;
                             var dragtime = moveNo * pieTime;
                             tweenPosition.duration = dragtime;
                         }
                         // One count per tween started; each tween reports to OnFinishDropPiece,
                         // which waits for this to reach 0.
                         _totalPieceDrop += 1;
                     }
                     flagMove = false;
                 }
	        }
        }
    }

    /// <summary>
    /// Runs as each drop tween ends. Once every started tween has finished, and the action list is
    /// used up (turn equals its length), the final board is applied and the action pieces are
    /// played or the turn passes. If turnFlag is set, the next removal step starts.
    /// </summary>
    public void OnFinishDropPiece(UITweener tweener)
    {
        if (_actionList == null)
            return;

        _totalPieceDrop -= 1;
        PieceController pieceController = tweener.gameObject.GetComponent<PieceController>();
        pieceController.EndDropEffect();
        if (_totalPieceDrop == 0)
        {
            // With five entries (swap, removal, refill, removal, refill), turn goes 1, 3, 5, and
            // this branch runs after the drop that the second refill started.
            if (_actionList.Length == turn)
            {
                if (!_newDiamondList.Equals("-1"))
                {
                    ResetDiamondBoard(_newDiamondList);
                }
                if (logic.activePieceInfos.Count > 0)
                {
                    StartCoroutine(DelayShowActionPiece(1));
                }
                else
                {
                    ChangeTurn();
                }
            }
            if (turnFlag)
            {
                turnFlag = false;
                OneTurn();
            }
        }
    }

    /// <summary>
    /// Hides the board and shows one icon per queued action piece, at size 92 with its amount. A
    /// second later it dims the screen and starts the attack chain. When logic.isAngry is set, the
    /// active hero's angry effect gets 2 extra seconds first.
    /// </summary>
    private IEnumerator DelayShowActionPiece(float time)
    {
        yield return new WaitForSeconds(time);
        ShowDiamondBoard(false);
        List<ActivePieceInfo> activePieceInfos = logic.activePieceInfos;
        foreach (ActivePieceInfo activeP in activePieceInfos)
        {
            PieceController actionPieceController = GetActionPiece();
            actionPieceController.SetActionPiece(activeP.type, 92, activeP.amount);
            activeActionPieces.Add(actionPieceController);
        }
		actionPiece.repositionNow = true;

        ShakeActionPiece();
        yield return new WaitForSeconds(1);
        ShowMask(true);
        if (logic.isAngry)
        {
            HeroController activeHero = _isleft? gameControler.leftPoco:gameControler.rightPoco;
            activeHero.ShowAngryEffect();
            yield return new WaitForSeconds(2);
            ProcessMonsterAction();
        }
        else
        {
            ProcessMonsterAction();
        }
    }

    /// <summary>
    /// Shakes only the front icon, which belongs to the action ProcessMonsterAction takes next.
    /// </summary>
    public void ShakeActionPiece()
    {
        if (activeActionPieces.Count > 0)
        {
            PieceController activeActionPiece = activeActionPieces[0];
            activeActionPiece.Shake();
        }
    }

    /// <summary>
    /// Takes a hidden icon from the pool and reactivates it, or instantiates piecePrefab under the
    /// actionPiece grid when the pool is empty.
    /// </summary>
    public PieceController GetActionPiece()
    {
        PieceController actionPieceController = null;
        if (actionPieces.Count.Equals(0))
        {
            actionPieceController = actionPiece.gameObject.AddChild(gameControler.piecePrefab).GetComponent<PieceController>();
        }
        else
        {
            actionPieceController = actionPieces[0];
            actionPieces.RemoveAt(0);
            actionPieceController.gameObject.SetActive(true);
        }
        return actionPieceController;
    }

    /// <summary>
    /// Hides the first action icon of this type back into the pool and removes the first entry
    /// from the active list.
    /// </summary>
    public void HideActionPiece(int type)
    {
        foreach (PieceController actionP in activeActionPieces)
        {
            if (actionP.type.Equals(type))
            {
                actionP.gameObject.SetActive(false);
                actionPieces.Add(actionP);
                break;
            }
        }

        if (activeActionPieces.Count > 0)
        {
            activeActionPieces.RemoveAt(0);
        }
    }

    /// <summary>
    /// When shown, the mask fades from full alpha to 0.7 over 0.5s; hiding is immediate.
    /// </summary>
    private void ShowMask(bool isShow)
    {
        if (isShow)
        {
            Mask.SetActive(true);
            TweenAlpha t = TweenAlpha.Begin(Mask, 0.5f, 0.7f);
            t.from = 1;
            t.to = 0.7f;
        }
        else
        {
            Mask.SetActive(false);
        }
    }

    #endregion ProcessSwapPiece on Client

    #region DropProcess
    /// <summary>
    /// One step of the attack chain: takes the front ActivePieceInfo off the queue and plays it,
    /// and OnAnimationCompleted calls back here for the next one. With the queue empty, the turn
    /// passes unless the game has ended.
    /// </summary>
    public void ProcessMonsterAction()
    {
        if (logic.activePieceInfos.Count > 0)
        {
            _curActivePiece = logic.activePieceInfos[0];
            logic.activePieceInfos.RemoveAt(0);
            ProcessAction(_curActivePiece);
        }
        else
        {
            if(!gameControler.logic.endgame)
            {
                ChangeTurn();
            }
        }
    }

    /// <summary>
    /// Stops the countdown, returns the current icon to the pool, drops the remaining icon list,
    /// hides the mask and resets the combo count. It then ends the game when logic.isDead is set,
    /// or otherwise hands the turn to the logic and shows the board again.
    /// </summary>
    public override void ChangeTurn()
    {
        StopCoroutine("DelayRemainTime");
        _remainTime = -1;
        if (_curActivePiece != null)
        {
            HideActionPiece(_curActivePiece.type);
        }
        _curActivePiece = null;
        activeActionPieces.Clear();
        ShowMask(false);
        _comboCount = 0;

        if (logic.isDead)
        {
            logic.ProcessEndGame();
        }
        else
        {
            logic.ChangeTurn();

            ShowDiamondBoard(true);
        }
    }
    #endregion

    #region UpdateActivePiece

    /// <summary>
    /// The attacker is the active side's hero and the target is the other one; the attacker is
    /// drawn above the target, at depth 3 over 2.
    /// </summary>
    private void ProcessAction(ActivePieceInfo pieceInfo)
    {
        HeroController activeHero = _isleft ? gameControler.leftPoco : gameControler.rightPoco;
        HeroController enemyHero = !_isleft ? gameControler.leftPoco : gameControler.rightPoco;
        PlayerInfoController enemyInfoPanel = !_isleft ? leftPlayer : rightPlayer;
        // A handler is added only when the static event has no subscriber at all, so it is never
        // added twice. OnActiveKeyFrame removes itself after the last hit, so it is added again on
        // the next action.
        if (HeroController.onActiveKeyframe == null)
        {
            HeroController.onActiveKeyframe += OnActiveKeyFrame;
        }
        if (HeroController.onAnimationCompleted == null)
        {
            HeroController.onAnimationCompleted += OnAnimationCompleted;
        }
        enemyHero.SetDepth(2);
        activeHero.SetDepth(3);
        switch (pieceInfo.type)
        {
            case PieceType.Physic: // sword
                // A physical shield on the target plays its armour effect first and delays the
                // attack by 1 second; without a shield the attack starts at once. Magic works the
                // same way with the magic shield. Other piece types start no animation here.
                if (enemyInfoPanel.physicShield > 0)
                {
                    enemyInfoPanel.ShowAmorEffect(false);
                    enemyHero.ShowAmorEffect(false,logic.isAngry);
                    StartCoroutine(DelayShowBeat(activeHero, 1, false));
                }
                else
                {
                    activeHero.ShowBeat(false);
                }
                break;
            case PieceType.Magic: // wand
                if (enemyInfoPanel.magicShield > 0)
                {
                    enemyInfoPanel.ShowAmorEffect(true);
                    enemyHero.ShowAmorEffect(true, logic.isAngry);
                    StartCoroutine(DelayShowBeat(activeHero, 1, true));
                }
                else
                {
                    activeHero.ShowBeat(true);
                }
                break;
            
        }
    }

    private IEnumerator DelayShowBeat(HeroController activeHero,int time,bool isMagic)
    {
        yield return new WaitForSeconds(time);
        activeHero.ShowBeat(isMagic);
    }

    /// <summary>
    /// Fired when a hero animation ends: retires the icon of the action just played, shakes the
    /// next icon and plays its action.
    /// </summary>
    private void OnAnimationCompleted(int id, List<ActivePieceInfo> list)
    {
        if(_curActivePiece!=null)
        {
            HideActionPiece(_curActivePiece.type);
        }
        ShakeActionPiece();
        ProcessMonsterAction();
    }

    /// <summary>
    /// Applies one hit to the hero on the non-active side. The int cast applies to activeBlood
    /// before the multiply, so activeBlood 45 and percent 33 give 45 * 33 / 100 = 14. On the last
    /// hit, the shield named by status is reset, the target's blood is set to the action's
    /// currentBlood, a full anger gauge on the attacker is reset, and a dead target becomes a
    /// ghost.
    /// </summary>
    private void OnActiveKeyFrame(int status, int percent, bool isLastHit)
    {
        HeroController activeHero = !_isleft ? gameControler.leftPoco : gameControler.rightPoco;
        activeHero.ShowHurt((int)_curActivePiece.activeBlood * percent / 100);
        if (isLastHit)
        {
            PlayerInfoController enemyInfoPanel = !_isleft ? leftPlayer : rightPlayer;
            switch (status)
            {
                case HeroController.Physic:
                    enemyInfoPanel.ResetPhysicShield();
                    break;
                case HeroController.Magic:
                    enemyInfoPanel.ResetMagicShield();
                    break;

            }
            HeroController.onActiveKeyframe -= OnActiveKeyFrame;
			enemyInfoPanel.UpdateLastBlood (_curActivePiece.currentBlood);
            if (_curActivePiece.isFullAngry)
            {
				PlayerInfoController activeInfoPanel = _isleft? leftPlayer:rightPlayer;
				activeInfoPanel.ResetAngry();
            }
			if (logic.isDead) {
				activeHero.ShowGhost();
			}
        }
    }
    #endregion UpdateActivePiece

    #region OneTurn
    /// <summary>
    /// Plays the removal entry at _actionList[turn] and counts it as one more combo; HideCompleted
    /// later reads the refill entry at turn + 1. Does nothing before the list is set or once turn
    /// has passed its end.
    /// </summary>
    public void OneTurn()
    {
        if (turn > 0 && _actionList != null && _actionList.Length > turn)
        {
            string actions = _actionList[turn];
            string[] removals = actions.Split(',');

            _comboCount += 1;
            ShowCombo(_comboCount);
 
            RemoveDiamonds(removals);
        } 
    }

    public void RemoveDiamonds(string[] diamondArr)
    {
        // Element 0 of the entry is not a piece, so an entry with four comma parts removes three
        // pieces.
        _totalRemovedPiece = diamondArr.Length - 1;
        _pieceCompletedHideNo = 0;

        for (int i = 1; i < diamondArr.Length; i++)
        {
            string[] diamondProperty = diamondArr[i].Split('#');
            int row = Convert.ToInt32(diamondProperty[0]);
            int col = Convert.ToInt32(diamondProperty[1]);
            int type = Convert.ToInt32(diamondProperty[2]);

            PieceController pieceController = gridPiece[row, col];
            if (pieceController != null)
            {
                PlayerInfoController playerController = _isleft?leftPlayer:rightPlayer;
                pieceController.HideAnimation(playerController, type, diamondProperty,i.Equals(1));
            }
        }
    }

    /// <summary>
    /// Called once per hidden piece: it pools the piece, empties its cell and shifts the column
    /// above down in the grid. When the last piece of the step is done and a refill entry follows,
    /// the refills are added and turn advances by 2. If another removal entry remains, turnFlag is
    /// set so OnFinishDropPiece continues after the refill drop.
    /// </summary>
    public override void HideCompleted(PieceController pieceController)
    {
        _pieceControllerCaches.Add(pieceController);
        _pieceCompletedHideNo += 1;
        gridPiece[pieceController.row, pieceController.col] = null;

        AffectAbove(pieceController.row, pieceController.col);
        if (_pieceCompletedHideNo == _totalRemovedPiece && _actionList.Length > turn + 1)
        {
            string actions = _actionList[turn + 1];
            string[] refills = actions.Split(',');
            AddNewDiamonds(refills);
            turn = turn + 2;
            if (_actionList.Length > turn)
            {
                turnFlag = true;
            }
            _pieceCompletedHideNo = 0;
            _totalRemovedPiece = 0;
        } 
    }

    private List<FlyPieceIcon> _listFlyPiece = new List<FlyPieceIcon>();
    public GameObject flyPiecePrefab;
    /// <summary>
    /// Reuses a pooled icon or creates one under the piece, and places it 22 units above the
    /// piece's centre. It then moves the icon under iconPanel; Unity keeps the world position when
    /// the parent changes, so the icon starts over the piece.
    /// </summary>
    public override FlyPieceIcon GetFlyPiece(PieceController piece)
    {
        FlyPieceIcon flyPieceController = null;
        if (_listFlyPiece.Count.Equals(0))
        {
            flyPieceController = piece.gameObject.AddChild(flyPiecePrefab).GetComponent<FlyPieceIcon>();
        }
        else
        {
            flyPieceController = _listFlyPiece[0];
            _listFlyPiece.RemoveAt(0);
            flyPieceController.transform.parent = piece.transform;
        }
        flyPieceController.transform.localPosition = new Vector3(0, 22, 0);       
        flyPieceController.transform.parent = iconPanel.transform;
        return flyPieceController;
    }

    /// <summary>
    /// Returns an icon to the pool that GetFlyPiece draws from.
    /// </summary>
    public void AddGetFlyPiece(FlyPieceIcon flypiete)
    {
        _listFlyPiece.Add(flypiete);
    }

    /// <summary>
    /// Applies one removed piece's effect to a player panel: diamondProperty[2] picks shield, blood
    /// or anger, and [3] is the amount. Other types change nothing.
    /// </summary>
    public override void UpdatePieceProperties(PlayerInfoController playerController,string[] diamondProperty)
    {
        int codeType = Convert.ToInt32(diamondProperty[2]);
        int value = Convert.ToInt32(diamondProperty[3]);
        switch (codeType)
        {
            case PieceType.PhysicAmor: // physic shield
                playerController.UpdatePhysicShield(value);
                break;
            case PieceType.MagicAmor: // magic shield
                playerController.UpdateMagicShield(value);
                break;
            case PieceType.Blood: // health
                playerController.UpdateBlood(value);
                break;
            case PieceType.Angry: // angry
                playerController.UpdateAngry(value);
                break;
        }
    }

    /// <summary>
    /// Moves the pieces above a freed cell down in gridPiece only; ProcessDiamondDrop animates
    /// their positions later. Each normal piece moves one row. Pieces with property -1 stay put,
    /// and the piece above a run of them jumps past it. Freeing row 5 with a -1 piece at row 4 and
    /// a normal piece at row 3 moves that piece to 3 + 1 + 1 = 5. Empty cells are skipped without
    /// being counted.
    /// </summary>
    public void AffectAbove(int prow, int pcol)
    {
        int emptyCount = 0;
        bool flagEmpty = false;

        for (int row = prow - 1; row >= 0; row--)
        {
            PieceController pieceController = gridPiece[row, pcol];
            if (pieceController != null)
            {
                if (pieceController.property == -1)
                {
                    flagEmpty = true;
                    emptyCount += 1;
                    continue;
                }
                if (flagEmpty)
                {
                    pieceController.row += emptyCount + 1;
                    gridPiece[row + emptyCount + 1, pieceController.col] = pieceController;
                    gridPiece[row, pieceController.col] = null;
                    emptyCount = 0;
                    flagEmpty = false;
                }
                else
                {
                    pieceController.row += 1;
                    gridPiece[row + 1, pieceController.col] = pieceController;
                    gridPiece[row, pieceController.col] = null;

                }
            }      
        }
    }

    #endregion OneTurn

    #region AddNewDiamonds

    /// <summary>
    /// Places each refill entry (element 0 skipped) above the board, stacked per column: the first
    /// new piece in a column gets stack position 1, the next 2, and so on. Everything is then
    /// animated to its cell.
    /// </summary>
    public void AddNewDiamonds(string[] diamondArr)
    {
        Hashtable colHash = new Hashtable();
        for (int i = 1; i < diamondArr.Length; i++)
        {
            string[] diamondProperty = diamondArr[i].Split('#');
            int row = Convert.ToInt32(diamondProperty[0]);
            int col = Convert.ToInt32(diamondProperty[1]);
            int type = Convert.ToInt32(diamondProperty[2]);
            int hashPos = 0;
            if (!colHash.ContainsKey(col))
            {
                hashPos = 1;
                colHash[col] = hashPos;
            }
            else
            {
                hashPos = (int)colHash[col] + 1;
                colHash[col] = hashPos;
            }
            AddPiece(row, col, type, hashPos);
        }
        colHash.Clear();
        ProcessDiamondDrop(false);
    }

    /// <summary>
    /// i is the stack position above the board. With yOffset 84, the first piece starts at y = 84 -
    /// 25 = 59 and the second at 143, both above row 0 at -25. Nothing is added when the pool is
    /// empty.
    /// </summary>
    private void AddPiece(int row,int col,int type,int i)
    {
        if (_pieceControllerCaches.Count > 0)
        {
            float ypos = yOffset * i - 25;
            float xpos = xOffset * col + 25;
            PieceController pieceController = _pieceControllerCaches[0];
            _pieceControllerCaches.RemoveAt(0);
            pieceController.UpdateData(row,col,type);
            pieceController.gameObject.transform.localPosition = new Vector3(xpos, ypos,-1);
            pieceController.SetSprite(type, pieceWidth);
            gridPiece[row, col] = pieceController;
        }      
    }

    #endregion

    #region HandleSwapDiamond
    /// <summary>
    /// Receives the reply to a swap: it stops the countdown, stores the final board and the action
    /// list, and starts replaying from the swap at index 0 with turn = 1.
    /// </summary>
    public void HandleSwapDiamond(string[] actionList, string newDiamondList)
    {
        StopCoroutine("DelayRemainTime");
        _remainTime = -1;
        turn = 1;
        _newDiamondList = newDiamondList;
        _actionList = actionList;
        SwapDiamonds();
    }

    /// <summary>
    /// The swap entry needs at least three comma parts, where parts 1 and 2 are "row#col" of the
    /// two pieces. The grid swap is animated as isFirst, and turnFlag makes the first removal run
    /// when that animation ends.
    /// </summary>
    public void SwapDiamonds()
    {
        string swapEntry = _actionList[0];
        string[] swapParts = swapEntry.Split(',');
        if (swapParts.Length > 2)
        {
            string[] loc1 = swapParts[1].Split('#');
            PieceController gem1 = gridPiece[Convert.ToInt32(loc1[0]), Convert.ToInt32(loc1[1])];

            string[] loc2 = swapParts[2].Split('#');
            PieceController gem2 = gridPiece[Convert.ToInt32(loc2[0]), Convert.ToInt32(loc2[1])];

            SwapPiece(gem1, gem2);
            turnFlag = true;
            ProcessDiamondDrop(true);
        }       
    }
    #endregion HandleSwapDiamond

    #endregion DropProcess

    /// <summary>
    /// Tap selection: the first tap stores a piece, and the second triggers ProcessSwapPiece, which
    /// clears both selections whether or not the pieces were neighbours.
    /// </summary>
    public override void ChoosePiece(PieceController pieceController)
    {
        if (isCanDrag)
        {
            if (activeGem1 == null)
            {
                activeGem1 = pieceController;
            }
            else
            {
                activeGem2 = pieceController;
                ProcessSwapPiece();
            }
           
        }
        else
        {
            activeGem1 = null;
            activeGem2 = null;
        }
    }

    #region Player and Combo

    /// <summary>
    /// The local user goes to the left panel and the other player to the right.
    /// </summary>
    public void SetPlayerInfo(PlayerInfo player)
    {
        bool isLeft = player.userid.Equals(MyInfo.sfsUserId);
        PlayerInfoController playerController = isLeft ? leftPlayer : rightPlayer;        
        playerController.SetInfo(player);
    }

    /// <summary>
    /// Pops the label in: it scales from 0.5 to 1 in 0.2s, slides from the centre to (0, 50) and
    /// fades to half alpha over 0.5s. ComboShowCompleted then resets and hides it.
    /// </summary>
    public void ShowCombo(int comboCount)
    {
        Combo.text = "Combo " + comboCount;
        Combo.gameObject.SetActive(true);        
        ZoomEffect(Combo.gameObject, 1);
    }

    private void ZoomEffect(GameObject go, float scale)
    {
        go.transform.localScale = new Vector3(0.5f,0.5f);
        go.SetActive(true);
        TweenScale.Begin(go, 0.2f, new Vector3(scale, scale));
        PhaseEffect(go);
    }

    private void PhaseEffect(GameObject go)
    {
        TweenPosition tweenPos = TweenPosition.Begin(go, 0.2f, new Vector3(0, 50));
        tweenPos.from = Vector3.zero;
        tweenPos.to = new Vector3(0, 50);

        TweenAlpha tweenAlp = TweenAlpha.Begin(go, 0.2f, 0.5f);
        tweenAlp.from = 1;
        tweenAlp.to = 0.5f;
        tweenAlp.duration = 0.5f;
        tweenAlp.eventReceiver = this.gameObject;
        tweenAlp.callWhenFinished = "ComboShowCompleted";
    }

    public void ComboShowCompleted(UITweener tweener)
    {
        Combo.transform.localPosition = Vector3.zero;
        Combo.alpha = 1;
        Combo.gameObject.SetActive(false);
    }
    #endregion Player and Combo
    private int _comboCount;

    /// <summary>
    /// Returns the logic's own list, so callers see and change the same queue that
    /// ProcessMonsterAction consumes.
    /// </summary>
    public override List<ActivePieceInfo> GetActivePiece()
    {
        return logic.activePieceInfos;
    }

    /// <summary>
    /// Removes this controller's handlers from the static HeroController events so they are not
    /// invoked after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (HeroController.onActiveKeyframe != null)
        {
            HeroController.onActiveKeyframe -= OnActiveKeyFrame;
        }
        if (HeroController.onAnimationCompleted != null)
        {
            HeroController.onAnimationCompleted -= OnAnimationCompleted;
        }
    }
}
