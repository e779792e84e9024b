/*
 * One day cell in the check-in grid: it shows or hides a check mark and forwards clicks to the
 * owning CheckIn panel.
 */
using UnityEngine;

public class DayInfo:MonoBehaviour {

	public UISprite Sprite;

	public UISprite VSprite;

	public CheckIn checkIn;

	/// <summary>
	/// CheckIn.ShowEventLogin calls this when it creates the row; it must run before any click,
	/// because OnClick uses the stored panel.
	/// </summary>
	public void  SetDay(bool isCheked,CheckIn checkIn){

		this.checkIn = checkIn;
		VSprite.gameObject.SetActive(isCheked);
	}

	void OnClick(){

		checkIn.Muster();
		
	}

	/// <summary>
	/// Called after a check-in succeeds; it only shows the mark and never hides it.
	/// </summary>
	public void SetChecked(){
		VSprite.gameObject.SetActive(true);
	}

}
