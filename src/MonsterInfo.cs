/*
 * Shows a monster's five stats as fill bars and numeric labels. Each bar is the stat divided by
 * its configured maximum, and the stats come from the monster for the given boss flag and level.
 */
using UnityEngine;

public class MonsterInfo : MonoBehaviour
{
    public UISprite bloodbar;
    public UISprite physicbar;
    public UISprite magicbar;
    public UISprite physicamorbar;
    public UISprite magicamorbar;
    public UILabel bloodLabel;
    public UILabel physicLabel;
    public UILabel magicLabel;
    public UILabel physicamorLabel;
    public UILabel magicamorLabel;

    public void Show(Monster umonster, bool isBoss = false, int level = 1)
    {
        float bloodPoint = umonster.GetBloodPoint(isBoss, level);
        double physicPoint = umonster.GetPhysicPoint(isBoss, level);
        double magicPoint = umonster.GetMagicPoint(isBoss, level);
        float physicAmorPoint = umonster.GetPhysicAmorPoint(isBoss, level);
        float magicAmorPoint = umonster.GetMagicAmorPoint(isBoss, level);

        // A stat of 500 against a maximum of 1000 gives a fill of 0.5.
        bloodbar.fillAmount = bloodPoint / GameConfig.api.maxBloodPoint;
        // Physic and magic points are doubles, so they are cast to float before dividing.
        physicbar.fillAmount = (float)physicPoint / GameConfig.api.maxPhysicPoint;
        magicbar.fillAmount = (float)magicPoint / GameConfig.api.maxMagicPoint;
        physicamorbar.fillAmount = physicAmorPoint / GameConfig.api.maxPhysicAmorPoint;
        magicamorbar.fillAmount = magicAmorPoint / GameConfig.api.maxMagicAmorPoint;

        // Labels show the raw values, not the ratios.
        bloodLabel.text = bloodPoint.ToString();
        physicLabel.text = physicPoint.ToString();
        magicLabel.text = magicPoint.ToString();
        physicamorLabel.text = physicAmorPoint.ToString();
        magicamorLabel.text = magicAmorPoint.ToString();
    }
}
