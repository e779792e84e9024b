/*
 * Shows a card sprite and an optional level label, and reports clicks through a static delegate
 * shared by every card, passing the id stored by Setdata.
 */
using UnityEngine;

public class CardItem : MonoBehaviour
{
    public UILabel level;
    public UISprite card;
    public delegate void clickCard(string id);
    public static clickCard onClickCard;

    public string id;
    
    public void Setdata(string cardId, int lv)
    {
        this.id = cardId;
        card.spriteName = "card" + cardId + "_1";
        if(level != null)
            level.text = lv.ToString();
    }

    public void Show(bool isShow)
    {
        this.gameObject.SetActive(isShow);
    }

    void OnClick()
    {
        if (onClickCard != null)
            onClickCard(id);
    }

}
