/*
 * Toggles a dropdown menu: each Show call flips the state, slides the container between y 800 and
 * 0 while fading it over 0.2 seconds, and swaps the arrow sprite to match.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
		public GameObject container;
	    public UISprite dropdownbtn;
		bool isShow;
		
		public void Show ()
		{
				isShow = !isShow;
				if (isShow) {
						TweenPosition tp = TweenPosition.Begin (container, 0.2f, Vector3.zero);
						tp.from = new Vector3 (0, 800, 0);
						tp.to = new Vector3 (0, 0, 0);
						TweenAlpha.Begin (container, 0.2f, 1);
			dropdownbtn.spriteName="menuarrowup";
				} else {
		        	TweenPosition tp = TweenPosition.Begin (container, 0.2f, Vector3.zero);
						tp.from = new Vector3 (0, 0, 0);
						tp.to = new Vector3 (0, 800, 0);
						TweenAlpha.Begin (container, 0.2f, 0);
			dropdownbtn.spriteName="menuarrowdown";
				}
		}
}
