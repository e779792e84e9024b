/*
 * Fills and shows the end-of-match screen. ShowArena handles a duel, with reward counts, both
 * players' names, their pet animations placed in the left and right containers, and rating
 * numbers. ShowBoss handles a boss fight, with only rewards and the win or lose background.
 */
using UnityEngine;
using GAF.Core;

public class ResultController : MonoBehaviour
{

    public GameObject expObj;
    public GameObject goldObj;
    public GameObject stoneObj;
    public UILabel gold;
    public UILabel stone;
    public UILabel exp;

    public UILabel winplayerElo;
    public UILabel winElo;
    public UILabel losePlayerElo;
    public UILabel loseElo;
    public UILabel winusername;
    public UILabel loseusername;
    public GameObject winbg;
    public GameObject losebg;

    public GameObject leftPocoContain;
    public GameObject rightPocoContain;


    public void ShowArena(bool isWin, int g, int s, int e, string winname, string losename, int winplayerElo, int winelo, int losePlayerElo, int loseelo, GAFMovieClip winpet, GAFMovieClip losePet)
    {
        gold.text = "x" + g;
        stone.text = "x" + s;
        exp.text = "x" + e;

        // A reward row is hidden when its amount is zero.
        expObj.SetActive(e > 0);
        goldObj.SetActive(g > 0);
        stoneObj.SetActive(s > 0);

        winpet.gameObject.SetActive(true);
        losePet.gameObject.SetActive(true);

        // The winner's pet always goes to the left container and the loser's to the right; isWin
        // only chooses the background.
        winpet.transform.parent = leftPocoContain.transform;
        winpet.transform.localScale = new Vector3(1, 1, 1);
        winpet.transform.localPosition = Vector3.zero;
        // Both pets get the same sprite layer value and loop the "normal" sequence from reset
        // local transforms.
        winpet.settings.spriteLayerValue = 18;
        winpet.setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
        winpet.setSequence("normal", true);
        winusername.text = winname;
        loseusername.text = losename;
        losePet.transform.parent = rightPocoContain.transform;
        losePet.transform.localScale = new Vector3(1, 1, 1);
        losePet.transform.localPosition = Vector3.zero;
        losePet.settings.spriteLayerValue = 18;
        losePet.setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
        losePet.setSequence("normal", true);

        winbg.SetActive(isWin);
        losebg.SetActive(!isWin);

        // The parameters share names with the label fields, so the fields need this.
        this.winplayerElo.text = winplayerElo.ToString();
        // The winner's gain is prefixed with "+", so 15 shows as "+15".
        this.winElo.text = "+" + winelo.ToString();

        this.losePlayerElo.text = losePlayerElo.ToString();

        // The loser's change is printed as passed, so any minus sign comes from the value.
        this.loseElo.text = loseelo.ToString();

        // Shown only after every label is filled.
        gameObject.SetActive(true);
    }

    public void ShowBoss(bool isWin, int g, int s, int e)
    {
        gameObject.SetActive(true);
        gold.text = "x" + g;
        stone.text = "x" + s;
        exp.text = "x" + e;
        // Reward rows are not toggled here, so they keep whatever visibility they had before.
        winbg.SetActive(isWin);
        losebg.SetActive(!isWin);
    }

}
