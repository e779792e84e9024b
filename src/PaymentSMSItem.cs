/*
 * Holds an SMS payment item's id, quantity and price along with two separate message texts passed
 * in.
 */
using UnityEngine;
public class PaymentSmsItem
{
	public double quantity;
	public double price;
	public string itemId;
	public string viettelmsg;
	public string restTelcomsg;
	public PaymentSmsItem(string id,int qty,double pr, string vtmsg, string rmsg){
		itemId = id;
		quantity = qty;
		price = pr;
		viettelmsg = vtmsg;
		restTelcomsg = rmsg;
		
	}
}
