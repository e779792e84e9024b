/*
 * Drives one piece on a match board. It holds the piece's type, row and column, shakes the sprite
 * while pressed, turns the first drag of a press into one of four directions for its
 * BaseDiamondController, plays the clear effect with a flying icon, and bounces after a drop. The
 * controller is set by InitData and must be set before any drag or hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GAF.Core;

public class PieceController : MonoBehaviour
{

    public delegate void MovePieceHandle(PieceController pc, int dir, PlayerInfoController playerInfo);

    public int type;
    public int row;
    public int col;
    public BaseDiamondController controller;
    public UISprite pieceSprite;
    public UILabel qty;

    /// <summary>
    /// Set on press and cleared after the first drag, so each press yields at most one move.
    /// </summary>
    private bool _dragFlag;
    public float dropSpeed = 5;
    public int property = 1;
    public UISpriteAnimation explode;

    /// <summary>
    /// Stored only by the side-based HideAnimation overload.
    /// </summary>
    private bool _isleft;
    string[] _diamondProperties;

    void OnDisable()
    {
        // Resets the scale and stops the shake so a reused piece does not come back mid-shake.
        pieceSprite.gameObject.transform.localScale = new Vector3(1, 1, 1);
        iTween.Stop(pieceSprite.gameObject);
    }

    public void Shake()
    {
        GameObject go = pieceSprite.gameObject;
        Hashtable ht = new Hashtable();
        ht.Add("amount", new Vector3(0.1f, 0.1f, 1f));
        ht.Add("looptype", "loop");
        // The loop repeats until iTween.Stop is called, as done on release and in OnDisable.
        iTween.ShakeScale(go, ht);
    }

    public void SetSprite(int t, int size)
    {
        type = t;
        // The sprite name follows the type, so type 3 uses "diamond3".
        pieceSprite.spriteName = "diamond" + t;
        pieceSprite.SetDimensions(size, size);
    }

    public void SetActionPiece(int t, int size, int no)
    {
        type = t;
        pieceSprite.spriteName = "diamond" + t;
        pieceSprite.SetDimensions(size, size);
        // Unlike SetSprite, this also shows the count label.
        qty.gameObject.SetActive(true);
        qty.text = no.ToString();
    }

    public void HideAnimation(bool isLeft, int t, string[] diamondProperties, bool isFirstPiece)
    {
        _isleft = isLeft;
        _diamondProperties = diamondProperties;
        // The sprite is hidden while the explosion plays in its place.
        pieceSprite.gameObject.SetActive(false);

        explode.gameObject.SetActive(true);
        // Restarts the explosion from its first frame when a piece is reused.
        explode.ResetToBeginning();

        FlyPieceIcon flyGem = controller.GetFlyPiece(this);
        flyGem.Show(controller, t, _diamondProperties, _isleft, isFirstPiece);
        // The coroutine is started by name, so the method name must match; the delay evaluates to
        // about 0.33 seconds.
        StartCoroutine("OnCompleteHide", 10 * 0.08f / 2.4f);

    }

    /// <summary>
    /// Same as the side-based overload, but the flying icon is sent toward a player panel and the
    /// stored side is left unchanged.
    /// </summary>
    public void HideAnimation(PlayerInfoController playerInfoController, int t, string[] diamondProperties, bool isFirstPiece)
    {
        _diamondProperties = diamondProperties;
        pieceSprite.gameObject.SetActive(false);

        explode.gameObject.SetActive(true);
        explode.ResetToBeginning();

        FlyPieceIcon flyGem = controller.GetFlyPiece(this);
        flyGem.Show(controller, t, _diamondProperties, playerInfoController, isFirstPiece);
        StartCoroutine("OnCompleteHide", 10 * 0.08f / 2.4f);
    }

    IEnumerator OnCompleteHide(float time)
    {
        yield return new WaitForSeconds(time);
        CompleteHide();
    }

    void CompleteHide()
    {
        // Reports the finished clear to the controller, then hides the explosion.
        controller.HideCompleted(this);
        explode.gameObject.SetActive(false);
    }

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            GameObject go = pieceSprite.gameObject;
            Hashtable ht = new Hashtable();
            ht.Add("amount", new Vector3(0.1f, 0.1f, 1f));
            ht.Add("looptype", "loop");
            iTween.ShakeScale(go, ht);
        }
        else
        {
            // On release the shake stops and the sprite's scale returns to 1.
            iTween.Stop(pieceSprite.gameObject);
            pieceSprite.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }
        if (isPressed)
        {
            _dragFlag = true;
        }
        if (controller != null)
        {
            // A press while dragging is allowed waits for a drag; a release, or a press while
            // dragging is not allowed, selects the piece.
            if ((isPressed) && controller.isCanDrag)
            {
                return;
            }
            StopAnimation();
            controller.ChoosePiece(this);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (_dragFlag)
        {
            int dir = -1;
            // The larger axis wins: right is 0, left is 1, positive y is 2 and negative y is 3;
            // delta (5, -2) gives 0.
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                if (delta.x > 0)
                {
                    dir = 0;
                }
                else
                {
                    dir = 1;
                }
            }
            else
            {
                if (delta.y > 0)
                {
                    dir = 2;
                }
                else
                {
                    dir = 3;
                }
            }
            _dragFlag = false;
            controller.DragDiamond(this, dir);
        }
    }

    public void StopAnimation()
    {
        this.gameObject.transform.localScale = new Vector3(1, 1, 1);
    }

    public void InitData(BaseDiamondController co, int r, int c, int t, int pr)
    {
        controller = co;
        col = c;
        row = r;
        type = t;
        property = pr;
    }

    /// <summary>
    /// Makes a hidden piece visible again when it is placed at a new cell.
    /// </summary>
    internal void UpdateData(int r, int c, int t)
    {
        row = r;
        col = c;
        type = t;
        pieceSprite.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
    }

    public void EndDropEffect()
    {
        Vector3 pos = this.gameObject.transform.localPosition;
        // First half of the bounce: up 2 units over 0.1 seconds. A piece at y 100 goes to 102 and
        // back to 100.
        TweenPosition tg = TweenPosition.Begin(this.gameObject, 0.1f, new Vector3(pos.x, pos.y + 2, pos.z));
        tg.eventReceiver = this.gameObject;
        // The tween calls this method by name on eventReceiver, so it must stay public under this
        // name.
        tg.callWhenFinished = "OnUpComplete";
    }

    public void OnUpComplete(UITweener tweener)
    {
        Vector3 pos = this.gameObject.transform.localPosition;
        // Reads the raised position, so moving down 2 returns the piece to where it started.
        TweenPosition tg = TweenPosition.Begin(this.gameObject, 0.05f, new Vector3(pos.x, pos.y - 2, pos.z));
        tg.eventReceiver = this.gameObject;
        tg.callWhenFinished = "OnDownComplete";
    }

    public void OnDownComplete(UITweener tweener)
    {
        // Removes the tween component so the next bounce starts from a fresh one.
        Destroy(this.gameObject.GetComponent<TweenPosition>());
    }
}
