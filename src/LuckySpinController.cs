/*
 * Runs a lucky spin wheel. Spin asks the server for a result; on success the gem balance is
 * updated at once and the wheel turns through a chain of iTween steps: a long linear spin, a snap
 * back to zero, then an eased turn to the angle in itemAngles at the returned index. One second
 * after the wheel stops, the balance for the won type is set to the returned after_qty and a
 * notice names the prize.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class LuckySpinController : MonoBehaviour
{
		public GameObject rotateSpin;
		public  float[] itemAngles;
	
	
		string giftQty;
		string giftType;
		int afterQty;
		
		
		float targetAngles;
	
		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void Update ()
		{
				if (Input.GetKeyUp (KeyCode.Space)) {
						RotateTarget ();
				}
		}
	
		public void Spin ()
		{
		    
		    GameService.api.SendRequest ("main/spin", null);
		}
	
		public void HandleSuccessServiceResponse (ServiceUtil service)
		{
				switch (service.method) {
				case "main/spin":
						ProcessSpinResult (service);
						break;
				}
		}
	
	
		public void ProcessSpinResult (ServiceUtil service)
		{
		  Debug.Log(service.text);
				// Parses the raw response text; result 1 means success and -1 not enough gems,
				// other results change nothing.
				IDictionary serviceResponseData = MiniJSON.Json.Deserialize (service.text) as IDictionary;
				switch (Convert.ToInt32 (serviceResponseData ["result"])) {
				case 1:
						IDictionary data = serviceResponseData ["data"] as IDictionary;
						giftType = data ["t"].ToString ();
						giftQty = data ["qty"].ToString ();
						
						int afterGem = Convert.ToInt32 (data ["gem"].ToString ());
						MyInfo.UpdateGem (afterGem);
						
						afterQty = Convert.ToInt32(data ["after_qty"]);
						int index = Convert.ToInt32 (data ["index"]);
						
						// The server index picks the stop angle, so itemAngles must follow the
						// wheel's slot order.
						targetAngles = itemAngles [index];
						RotateTarget ();
						break;
				case -1:
						GameController.api.ShowNotice ("Not enough Gem to spin");
						break;
				}
		}
		
		public void Close ()
		{
		      Destroy(gameObject);
		}
		
		
		
		private void RotateTarget ()
		{
                // iTween's RotateBy counts in full turns, so 30 on z spins thirty times over five
                // seconds; oncomplete then calls onCompleteStarting on this object.
                Hashtable ht = new Hashtable ();
				ht.Add ("z", 30);
				ht.Add ("time", 5); 
				ht.Add ("easetype", iTween.EaseType.linear); 
				ht.Add ("oncompletetarget", this.gameObject); 
				ht.Add ("oncomplete", "onCompleteStarting");
				iTween.RotateBy (rotateSpin, ht);
		}
		
		public void onCompleteStarting ()
		{
				Hashtable ht = new Hashtable ();
				ht.Add ("z", 0);
				ht.Add ("time", 0); 
				ht.Add ("easetype", iTween.EaseType.linear); 
				ht.Add ("oncompletetarget", this.gameObject); 
				ht.Add ("oncomplete", "onCompleteTarget");
				iTween.RotateTo (rotateSpin, ht);
		}
		
		public void onCompleteTarget ()
		{
            
				 Hashtable ht = new Hashtable ();
						ht.Add ("z", targetAngles);
						ht.Add ("time", 1); 
						ht.Add ("easetype", iTween.EaseType.easeInBack); 
						ht.Add ("oncompletetarget", this.gameObject); 
						ht.Add ("oncomplete", "onCompleteEnd");
						iTween.RotateTo (rotateSpin, ht);
				}
		
				public void onCompleteEnd ()
				{
						Debug.Log ("completed");
						StartCoroutine (DelayShowResult (1));
				}
		
	
	
	
	
				IEnumerator DelayShowResult (float second)
				{
						yield return new WaitForSeconds (second);
						// Unknown gift types change no balance but still show the notice.
						switch(giftType){
						   case "gem":
						      MyInfo.UpdateGem(afterQty);
						   break;
						   case "stone":
						       MyInfo.UpdateStone(afterQty);
						     break;
						     case "gold":
						         MyInfo.UpdateGold(afterQty);
						     break;
						     case "incantation":
						          MyInfo.UpdateLuckyIncantaton(afterQty);
						        break;
						}
						
						
						SA.Analytics.Google.Manager.Client.SendScreenHit(MyInfo.userName + " spin lucky get "+ giftQty+" "+giftType);
		                GameController.api.ShowNotice ("Congratulation, you get "+	giftQty+" "+giftType);
	    
				}
	
				
			

}
