/*
 * Holds an item id, quantity and price for a card payment.
 */
using UnityEngine;


public class PaymentCardItem : MonoBehaviour {
	public double quantity;
	public double price;
	public string itemId;
	public PaymentCardItem(string id,int qty,double pr){
		itemId = id;
		quantity = qty;
		price = pr;
		
		
	}
}
