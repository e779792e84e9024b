/*
 * Shows an item's quantity and a sprite named by its id; clicking it reports the id through the
 * static onClickItem delegate when a handler is set.
 */
using UnityEngine;

public class GameItem : MonoBehaviour
{

    public delegate void clickItem(string id);

    public static clickItem onClickItem;

    private string _id;

    public UILabel quantity;

    public UISprite sprite;

    public void SetData(string id, int qty)
    {
        _id = id;
        quantity.text = qty.ToString();
        sprite.spriteName = id;
        sprite.MakePixelPerfect();
    }

    void OnClick()
    {
        if (onClickItem != null)
        {
            onClickItem(_id);
        }
    }

}
