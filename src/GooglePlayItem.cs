/*
 * Shows one gem pack in the shop and raises a static event when it is bought. Each Init overload
 * fills the price, gem count and icon from an SMS payment item or a shop item, and stores the item
 * id. Buy raises OnClickSmsItem when an SMS item was set, and otherwise raises
 * OnClickGooglePlayItem with the stored id.
 */
using UnityEngine;

public class GooglePlayItem : MonoBehaviour
{
	private string _id;

	public UISprite avatar;
    public UILabel price;
    public UILabel qty;
    public PaymentSmsItem smsItem;

    /// <summary>
    /// Sets only the id, so a later Buy raises the Google Play event unless an SMS item was
    /// assigned elsewhere.
    /// </summary>
    public void Init(string id)
    {
        _id = id;
    }

    public void Buy()
    {
        if(smsItem != null)
        {
            if (OnClickSmsItem != null)
            {
                OnClickSmsItem(smsItem);
            }
        }
        else
        {
            if (OnClickGooglePlayItem != null)
            {
                OnClickGooglePlayItem(_id);
            }
        }
    }
    
    public void Init(PaymentSmsItem item)
    {
        smsItem = item;
        _id = item.itemId;
        // Uses invariant digit grouping, so a price of 20000 shows as "20,000 VND".
        price.text = item.price.ToString("0,0", System.Globalization.CultureInfo.InvariantCulture) + " VND";
        qty.text = item.quantity + " Gems";
        // Icon tiers: more than 1000 gems gives gem3 scaled to 1.5, more than 300 gives gem2, and
        // anything else gives gem1. For example, 500 gems gives gem2.
        if(item.quantity > 1000)
        {
            avatar.spriteName = "gem3";
            avatar.MakePixelPerfect();
            avatar.gameObject.transform.localScale = new Vector2(1.5f, 1.5f);
        }
        else if(item.quantity > 300)
        {
            avatar.spriteName = "gem2";
            avatar.MakePixelPerfect();
        }
        else
        {
            avatar.spriteName = "gem1";
            avatar.MakePixelPerfect();
        }
    }

    public void Init(ShopItem item)
    {
        _id = item.itemId;
        price.text = "$" + item.Price;
        qty.text = item.Quantity + " Gems";
        if (item.Quantity > 1000)
        {
            avatar.spriteName = "gem3";
            avatar.MakePixelPerfect();
            avatar.gameObject.transform.localScale = new Vector2(1.5f, 1.5f);
        }
        else if (item.Quantity > 300)
        {
            avatar.spriteName = "gem2";
            avatar.MakePixelPerfect();
        }
        else
        {
            avatar.spriteName = "gem1";
            avatar.MakePixelPerfect();
        }
    }

    #region Events
    

    public delegate void GooglePlayItemDelegate(string id);
    public delegate void SmsItemDelegate(PaymentSmsItem smsItem);
    public static event GooglePlayItemDelegate OnClickGooglePlayItem; 
    public static event SmsItemDelegate OnClickSmsItem;
    #endregion
}
