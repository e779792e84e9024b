/*
 * Runs the home map screen's buttons, each forwarding to GameController. Most actions do nothing
 * until the "help" PlayerPrefs key exists, while help, arena and the fanpage stay usable before
 * that. On enable it shows the starter package button only for players who are not starters and
 * requests a server refresh when MyInfo asks for one; the reply re-initializes MyInfo and the user
 * display.
 */
using System.Collections.Generic;
using UnityEngine;
using SA.Analytics.Google;


	public class HomeMapController : MonoBehaviour {
	    
		public GameController gameController;
		public GameObject arrow;
		public GameObject starterPackage;

		void OnEnable ()
		{
				starterPackage.SetActive (!MyInfo.isStarter);
				if (MyInfo.needRefresh) {
						// Cleared before sending so a later enable does not send a second request
						// for the same flag.
						MyInfo.needRefresh = false;
						GameService.api.SendRequest ("main/refresh", null);
				}
		}
		
		public void HandleSuccessServiceResponse (ServiceUtil service)
		{
				switch (service.method) {
				case "main/refresh":
						ProcessRefreshData (service);
						break;
				}
		}

		void ProcessRefreshData (ServiceUtil service)
		{
				MyInfo.Init (service.data as System.Collections.Generic.Dictionary<string,object>);
				gameController.user.SetData ();
				starterPackage.SetActive (!MyInfo.isStarter);
		}
	
		/// <summary>
		/// Shows the guide arrow only while the "help" key is missing.
		/// </summary>
		public void	ActiveHelp(){
	         if(PlayerPrefs.HasKey("help")){
		          arrow.SetActive(false);
		     }else{
		          arrow.SetActive(true);
		     }
		
		}
		
		public void arrowTargetCampaign(){
			 TweenPosition.Begin(arrow,1,new Vector3(-657,353,0));
		}
	    public void Show (bool isShow)
		{
				gameObject.SetActive (isShow);
		}
	    
	    
	    
	    public void ShowMail(){
	         if(PlayerPrefs.HasKey("help"))
		         gameController.ShowMail();
		}
		
		public void Upgrade(){
		        if(PlayerPrefs.HasKey("help"))
		         gameController.ShowUpgrade();
	    }
	    
		public void OpenShop(){
		          if(PlayerPrefs.HasKey("help"))
		         gameController.ShowShop();
		}
		public void OpenShopAvatar(){
		          if(PlayerPrefs.HasKey("help"))
		         gameController.ShowShopAvatar();
		}
		
		public void OpenLucky(){
		              if(PlayerPrefs.HasKey("help"))
		         gameController.ShowLucky();
		}
		public void WorldMap(){
		      if(PlayerPrefs.HasKey("help")){
		         arrow.SetActive(false);
		         // Also hides the guide arrow before starting the world map coroutine.
		         StartCoroutine(gameController.WorldMap());
		     }
		}
		public void ShowTop() {
		    if(PlayerPrefs.HasKey("help"))
		       gameController.ShowTop ();
		}
		public void ShowHelp ()
		{
			Manager.Client.SendScreenHit(MyInfo.userName + " view help");
			gameController.ShowHelp ();
		}
		
		public void OpenFacebook(){	
				Manager.Client.SendSocialHit("view fanpage", "facebook", "fanpage");	
				Application.OpenURL(GameConfig.api.fanpageUrl);
		}
		
		public void ShowArena(){
				gameController.ShowArena();
		}
		
		public void ShowUserDetail(){
		   if(PlayerPrefs.HasKey("help"))
			gameController.user.ShowDetail();
		}
		
		public void ShowStarterPackage(){
		      if(PlayerPrefs.HasKey("help"))
				gameController.ShowStarter();
		}
		public void ShowRewardVideo(){
		     if(PlayerPrefs.HasKey("help"))
		        gameController.ShowFreeGold();
		}
}
