/*
 * Shows server admin messages as a label that scrolls once across the screen, but only in scenes
 * with no object tagged GameController; the object survives scene loads and hides its container
 * after the scroll ends.
 */
using Sfs2X.Core;
using UnityEngine;

public class Broadcast : MonoBehaviour {
    public UILabel message;
    public GameObject container;
    private int count;
    private Vector3 backUpPosition;
    private Vector3 movingPosition;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
        backUpPosition = message.transform.localPosition;
    }

    public void onAdminMessage(BaseEvent evt)
    {
        GameObject[] gameControllers = GameObject.FindGameObjectsWithTag("GameController");
        if (gameControllers.Length == 0)
        {
            container.SetActive(true);
            string msg = evt.Params["message"].ToString();
            message.text = msg; ;
            TweenMessage();
        }
    }

    public void TweenMessage()
    {
        if (count < 1)
        {
            // The label moves left by 1150 plus its own width over 15 seconds; when the tween
            // ends, onFinishTween raises count to 1, and the next call resets it and hides the
            // container.
            movingPosition = new Vector3(backUpPosition.x - 1150 - message.width, backUpPosition.y, 1);
            message.transform.localPosition = backUpPosition;
            iTween.MoveTo(message.gameObject, iTween.Hash("position", movingPosition, "islocal", true, "oncompletetarget", gameObject, "oncomplete", "onFinishTween", "time", 15, "easetype", "linear", "ignoretimescale", false));
        }
        else
        {
            count = 0;
            container.SetActive(false);
        }

    }

    public void onFinishTween()
    {
        count++;
        TweenMessage();
    }
}
