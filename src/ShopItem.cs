/*
 * Separate from the namespaced ShopItem model; holds id, quantity and price.
 */
using UnityEngine;
public class ShopItem
{
	public double Quantity;
	public double Price;
	public string itemId;
	public ShopItem (string itemid,int qty, double price)
	{
		itemId = itemid;
		Quantity = qty;
		Price = price;
	}
}
