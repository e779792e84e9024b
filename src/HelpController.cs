/*
 * Steps through four help pages, keeping exactly one page visible for the current index from 1 to
 * 4 and showing the done button only on the last page. Next and Previous stop at the ends instead
 * of wrapping. Done triggers the home map's campaign arrow only the first time, while the help
 * PlayerPrefs key is still absent, then records the key and destroys the panel.
 */
using UnityEngine;

public class HelpController : MonoBehaviour
{

    public GameObject help1;

    public GameObject help2;

    public GameObject help3;

    public GameObject help4;

    public GameObject doneBtn;

    public int index = 1;

    void Start()
    {
        index = 1;
        doneBtn.SetActive(false);
        ShowHelp();
    }

    public void NextHelp()
    {
        if (index < 4)
        {
            index ++;
        }
        ShowHelp();
    }

    public void PreviousHelp()
    {
        if (index > 1)
        {
            index --;
        }
        ShowHelp();
    }

    public void ShowHelp()
    {
        switch (index)
        {
            case 1:
                help1.SetActive(true);
                help2.SetActive(false);
                help3.SetActive(false);
                help4.SetActive(false);
                break;
            case 2:
                help1.SetActive(false);
                help2.SetActive(true);
                help3.SetActive(false);
                help4.SetActive(false);
                break;
            case 3:
                help1.SetActive(false);
                help2.SetActive(false);
                help3.SetActive(true);
                help4.SetActive(false);
                break;
            case 4:
                help1.SetActive(false);
                help2.SetActive(false);
                help3.SetActive(false);
                help4.SetActive(true);
                break;
        }
        doneBtn.SetActive(index == 4);
    }

    public void Done()
    {
        // A missing key means help was never finished, so only that first completion points the
        // player to the campaign.
        if (!PlayerPrefs.HasKey("help"))
        {
             GameController.api.HomeMapTargetCampaign();
        }
        PlayerPrefs.SetInt("help", 1);
        Destroy(this.gameObject);
    }
}
