/*
 * Builds the monster picker: one icon per owned monster in a grid, with the boss monster
 * highlighted and its stats shown. Icon clicks arrive through the static MonsterIcon event, change
 * the selection and refresh the stats panel. SelectMonster hands the selected id to the waiting
 * game and to the static chooseMonster delegate, and Close removes the click handler and destroys
 * the picker.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonstersController : MonoBehaviour
{
    public WaitingGame waitingGame;
    public UIGrid grid;
    public bool isInit = false;
    public MonsterInfo monsterInfo;
    public GameObject monsterItemPrefab;
    public delegate void handleChooseMonster(string monsterId);
    public static handleChooseMonster chooseMonster;
    /// <summary>
    /// Stays "-1" until the boss monster is matched or an icon is clicked.
    /// </summary>
    string selectedMonster = "-1";
    void Start()
    {
        // Without isInit, a caller must call Setdata itself, which lets it pass the waiting game.
        if (isInit)
        {
            Setdata();
        }    
    }

    public void Setdata(WaitingGame waiting = null)
    {
        // The argument replaces any value set in the inspector, so a call with no argument leaves
        // waitingGame null.
        waitingGame = waiting;
        List<UserMonster> teammonsters = MyInfo.monsters;
        MonsterIcon.onClickMonster += onClickMonster;
        foreach (UserMonster umonster in teammonsters)
        {
            MonsterIcon bagIcon = NGUITools.AddChild(grid.gameObject, monsterItemPrefab).GetComponent<MonsterIcon>();
            // The Vector2 converts to a Vector3 with z 0.
            bagIcon.gameObject.transform.localScale = new Vector2(2, 2);
            bagIcon.Setdata(umonster.monsterId);
            if (bagIcon.id.Equals(MyInfo.GetBossMonster()))
            {
                selectedMonster = bagIcon.id;
                if (monsterInfo != null)
                {
                    monsterInfo.Show(Monster.GetMonsterInfo(bagIcon.id), false, MyInfo.GetMonster(bagIcon.id).level);
                }
                bagIcon.ActiveMonster(true);
            }
            else
            {
                bagIcon.ActiveMonster(false);
            }

        }
        // Asks the grid to lay out the new children.
        grid.repositionNow = true;
    }

    public void ActiveMonster(string id)
    {
        for (int i = 0; i < grid.gameObject.transform.childCount; i++)
        {
            MonsterIcon icon = grid.gameObject.transform.GetChild(i).GetComponent<MonsterIcon>();
            // Children without a MonsterIcon are skipped.
            if (icon != null)
            {
                if (icon.id.Equals(id))
                {
                    icon.ActiveMonster(true);
                }
                else
                {
                    icon.ActiveMonster(false);
                }
            }
        }
    }

    public void SelectMonster()
    {
        // Either receiver, or both, gets the id; each path calls Close, and Destroy takes effect
        // only at the end of the frame.
        if (waitingGame != null)
        {
            waitingGame.ChooseMonster(selectedMonster);
            Close();
        }

        if (chooseMonster != null)
        {
            chooseMonster(selectedMonster);
            Close();
        }
    }

    void onClickMonster(string id)
    {
        CalculateMonster(id);
    }

    void CalculateMonster(string id)
    {
        selectedMonster = id;
        ActiveMonster(selectedMonster);
        if (monsterInfo != null)
        {
            monsterInfo.Show(Monster.GetMonsterInfo(id), false, MyInfo.GetMonster(id).level);
        }
    }

    public void Close()
    {
        // Must match the subscription in Setdata, or the static event would still point at a
        // destroyed picker.
        MonsterIcon.onClickMonster -= onClickMonster;
        waitingGame = null;
        monsterItemPrefab = null;
        Destroy(this.gameObject);        
    }
}
