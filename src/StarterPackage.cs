/*
 * Sells a one-time starter bundle after the player picks a gender, paid by in-app store purchase,
 * prepaid card or SMS. Start shows the gender choice, shows the SMS and card buttons only for the
 * Vietnam payment version, and fills the quantity labels from the configured package. Choosing a
 * gender loads the matching avatar and creature preview and registers a store product. A finished
 * store purchase is forwarded to the server, and a success reply from either the store or the card
 * route grants the bundle through MyInfo. Confirming the resulting notice closes the panel and
 * opens the user detail view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
public class StarterPackage : MonoBehaviour {

	public UILabel gemQty;
	public UILabel goldQty;
	public UILabel stoneQty;
	public UILabel expQty;
	public DownloadTexture avatar;
	private int gender;
	public GameObject cardPayment;
	public GameObject genderOpion;
	public GameObject packageInfo;
	public GameObject smsBtn;
	public GameObject cardBtn;
	public UIButton mobiphoneBtn;
	public UIButton vinaphoneBtn;
	public UIButton viettelBtn;
	public UIInput pin;
	public UIInput serial;
	public string telcoSelected = "viettel";
	public LoadGafFromBundle poco;
	public bool isSms;
	// Use this for initialization
	void Start () {
		// Subscribed here and removed in both Close and OnDestroy.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPuchased;
		// Empties the product list so it holds nothing until a gender choice adds its product.
		UM_InAppPurchaseManager.InAppProducts.Clear ();
		this.genderOpion.SetActive (true);
		this.packageInfo.SetActive (false);
		smsBtn.SetActive (GameController.api.payment.Equals (GameController.PaymentVersion.VIETNAM));
		cardBtn.SetActive (GameController.api.payment.Equals (GameController.PaymentVersion.VIETNAM));
		this.gemQty.text = GameConfig.api.starterPackage ["gem"].ToString ();
		this.goldQty.text = GameConfig.api.starterPackage ["gold"].ToString ();
		this.stoneQty.text = GameConfig.api.starterPackage ["stone"].ToString ();
		this.expQty.text = GameConfig.api.starterPackage ["exp"].ToString ();
	}

	public void HandleSuccessServiceResponse(ServiceUtil service){
		switch (service.method) {
		case "payment/inAppStarterV2":
		case "payment/cardstartercharging":
			ProcessBuyStarterPackage(service);
			break;
		}
	}

	void ProcessBuyStarterPackage(ServiceUtil service){
		if (service.result == 1) {
			var data = service.data;
			if (data != null) {
				// All six values are read and converted before any of them is applied to MyInfo.
				int gem = System.Convert.ToInt32(data["gem"].ToString ());
				int gold = System.Convert.ToInt32(data["gold"].ToString ());
				int stone = System.Convert.ToInt32(data["stone"].ToString ());
				int exp = System.Convert.ToInt32(data["exp"].ToString ());
				int avatar = System.Convert.ToInt32(data["avatar_id"].ToString ());
				int monster = System.Convert.ToInt32(data["monster_id"].ToString ());
				MyInfo.UpdateGem(gem);
				MyInfo.UpdateGold(gold);
				MyInfo.UpdateStone(stone);
				MyInfo.UpdateExp(exp);
				MyInfo.AddAvatar(avatar);
				MyInfo.addMonster(monster.ToString());
				// Subscribed just before the notice is shown; the handler removes itself on the
				// first confirm.
				Notice.confirm += HandlehandleConfirm;
				MyInfo.isStarter = true;
				GameController.api.ShowNotice("Buy Success Go to Heroes Module to see new Poco and Avatar!!!");
			}
		} else {
			GameController.api.ShowNotice("Buy Starter Package Fail");
		}
	}
	void HandlehandleConfirm(){
		Notice.confirm -= HandlehandleConfirm;
		Close ();
		GameController.api.user.ShowDetail ();
	}
	public void ChooseBoy(){
		gender = 1;
		this.genderOpion.SetActive (false);
		this.packageInfo.SetActive (true);
		// The avatar id passed here differs by gender, and gender must already be set because
		// LoadAvatar uses it to pick the product id.
		LoadAvatar (19);
		LoadMonster ();
	}

	public void ChooseGirl(){
		gender = 2;
		this.genderOpion.SetActive (false);
		this.packageInfo.SetActive (true);
		LoadAvatar (20);
		LoadMonster ();
	}

	void LoadMonster(){
		// The preview creature id is the same for both genders.
		int monsterId = 11;
		StartCoroutine (poco.Load (monsterId, "normal"));
	}

	void LoadAvatar(int avatarId){
		avatar.url = GameConfig.api.avatarPath + avatarId + ".png";
		avatar.Load ();
		UM_InAppProduct product = new UM_InAppProduct ();
		// Gender 1 maps to starter_boy and any other value to starter_girl; the same id is used as
		// the generic, iOS and Android id.
		product.id = gender==1?"starter_boy":"starter_girl";
		product.IOSId = gender==1?"starter_boy":"starter_girl";
		product.AndroidId = gender==1?"starter_boy":"starter_girl";
		UM_InAppPurchaseManager.InAppProducts.Add (product);
		// Connect runs after the product is added, so the store client is connected with it in the
		// list.
		UM_InAppPurchaseManager.Client.Connect ();
	}
	void OnPuchased (UM_PurchaseResult _result) {
		Debug.Log ("_result " + _result.isSuccess);
		if(_result.isSuccess) {
			if(_result.Google_PurchaseInfo != null) {
				Debug.LogError(_result.Google_PurchaseInfo);
			} else if(_result.IOS_PurchaseInfo != null) {
				Debug.LogError(_result.IOS_PurchaseInfo);
			}
			//googleplay
			var purchaseDataDict = MiniJSON.Json.Deserialize(_result.Google_PurchaseInfo.OriginalJson) as IDictionary;
			string store = "googleplay";
			string productId = purchaseDataDict ["productId"].ToString();
			string productToken = purchaseDataDict ["purchaseToken"].ToString();
			var products = new Dictionary<string,object> {
				{"product_id", productId},
				{"token", productToken},
				{"store", store},
				{"bundle_id", Application.identifier}
			};
			GameService.api.SendRequest("payment/inAppStarterV2", products );
		}
			
	}
	public void BuyInapp(){
		// Buys the product registered in LoadAvatar; the result arrives in OnPuchased.
		UM_InAppPurchaseManager.Instance.Purchase(gender==1?"starter_boy":"starter_girl");
	}
	public void BuyPackageByCard(){
		

		// The carrier name is lowercased, and the pin and serial are sent exactly as typed.
		var data = new Dictionary<string,object> {
			{"provider", telcoSelected.ToLower()},
			{"pin", pin.value},
			{"serial", serial.value},
			{"gender", gender}
		};
		GameService.api.SendRequest("payment/cardstartercharging", data );
	}

	public void BuyCard(){
		cardPayment.SetActive (true);
	}

	public void BuySms(){
		string text = string.Empty;
		// The selected carrier chooses the message prefix: "viettel" gets one prefix and every
		// other carrier gets the other.
		switch (telcoSelected) {
		case "viettel":
			text = "MW 50000 COC NAP";
			break;
		default:
			text = "MW COC NAP50";
			break;
		}
		// A gender tag and the user name are appended; with gender 2 and user name abc, the text
		// ends in " startergirl_abc".
		text = text +" " + (gender==1?"starterboy_":"startergirl_") + MyInfo.userName;
		// Spaces become %20 so the body stays intact inside the sms: URL.
		text = text.Replace (" ", "%20");


		Application.OpenURL ("sms:9029?&body=" + text );
		// This payment completes outside the app, so the flag makes Close set MyInfo.needRefresh.
		isSms = true;
	}

	public void CloseVnPayment(){
		cardPayment.SetActive (false);
	} 

	public void SelectedViettel(){
		mobiphoneBtn.normalSprite = "inactivetab";
		vinaphoneBtn.normalSprite = "inactivetab";
		// Each carrier selector makes its own tab active and the other two inactive, then stores
		// the carrier name that both card and SMS payment read.
		viettelBtn.normalSprite = "activetab";
		telcoSelected = "viettel";
	}

	public void SelectedMobiphone(){
		mobiphoneBtn.normalSprite = "activetab";
		vinaphoneBtn.normalSprite = "inactivetab";
		viettelBtn.normalSprite = "inactivetab";
		telcoSelected = "mobifone";
	}

	public void SelectedVinaphone(){
		mobiphoneBtn.normalSprite = "inactivetab";
		vinaphoneBtn.normalSprite = "activetab";
		viettelBtn.normalSprite = "inactivetab";
		telcoSelected = "vinaphone";
	}

	public void Close(){
		// Removed before Destroy. Removing it again in OnDestroy has no effect once the handler is
		// gone.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPuchased;
		if(isSms)
			MyInfo.needRefresh = true;
		Destroy (this.gameObject);
	}
	void OnDestroy() {

		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPuchased;
	}
}
