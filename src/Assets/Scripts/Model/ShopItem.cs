/*
 * Shop entry model built either from a dictionary whose "type" value decides which fields get
 * read, or from an id, quantity and price, which always gives the GP-gem type.
 */
using System;
using UnityEngine;
using System.Collections;
namespace Assets.Scripts.Model{
	public class ShopItem {
		public const string GEM = "buy-gem";
		public const string GpGEM = "buy-GP-gem";
		public const string STONE = "buy-stones";
		public string type;
		public double quantity;//GEM
		public double price;//GEM
		public int percent;//STONE
		public int stoneType;//STONE
		public string stoneName;//STONE
		public string itemId;
		public bool isActive = true;

		public ShopItem (System.Collections.IDictionary data)
		{
			type = data["type"].ToString();
			// Any type other than the gem and stone keys leaves every field except type at its
			// default.
			switch(type){
			case GEM:
					quantity = Convert.ToInt32(data["quantity"]);
					price = Convert.ToDouble(data["price"]);
					break;
			case STONE:
				stoneType = Convert.ToInt32(data["stone_type"]);
				percent = Convert.ToInt32(data["percent"]);

				break;
			}
			
		}
		public ShopItem (string itemId,int qty,int price)
		{
			type = GpGEM;
			this.itemId = itemId;
			quantity = qty;
			this.price=price;
		}

		public void InitStoneData(){
		}
	}
}
