/*
 * One reward slot in the check-in popup: it shows an icon and a quantity, and Hide removes it.
 */
using UnityEngine;

public class ReceiveItem : MonoBehaviour
{

		public UISprite item;

		public UILabel qtyLabel;

		/// <summary>
		/// Activates the slot first, so a slot hidden by CheckIn.CloseReceive can be reused.
		/// </summary>
		public void Setdata (int type, int qty)
		{

				gameObject.SetActive (true);

				// Types 1 to 3 match the gift codes credited in MyInfo.UpdateReceive; other types
				// keep the previous sprite.
				switch (type) {
				case 1:
						//gold
						item.spriteName = "gold";
						break;
				case 2:
						item.spriteName = "stone";
						break;
				case 3:
						item.spriteName = "exp";
						break;
				}
		
				// For example, a quantity of 50 shows "x50".
				qtyLabel.text = "x" + qty;
		}

		public void Hide ()
		{
				gameObject.SetActive (false);
		}

}
