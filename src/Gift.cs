/*
 * A plain pair of an item id and a quantity.
 */
using UnityEngine;


public class Gift
{
	public int id;
	public int qty;

	public Gift (int id, int qty)
	{
		this.id = id;
		this.qty = qty;
	}
}
