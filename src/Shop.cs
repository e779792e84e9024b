/*
 * Runs the shop: an in-app store tab, a scratch card tab and an SMS tab. Start subscribes to
 * purchase results, opens the in-app tab and shows only the tabs the payment setting allows.
 * In-app clicks go to the purchase manager; a finished purchase's receipt token is sent to the
 * server, and the server's reply to this or to a card submission updates the gem balance. SMS
 * items open the device's message composer with a prefilled body.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using System;
using System.Globalization;

public class Shop : MonoBehaviour
{
	public GameObject goldItemPrefab;
    public UIGrid inappgrid;
	public UIGrid smsgrid;
	public GameObject cardPanel;
	public GameObject telco;
	public UIButton cardBtn;
	public UIButton inappBtn;
	public UIButton smsBtn;
	public GameObject cardGrid;
	public UIButton mobiphoneBtn;
	public UIButton vinaphoneBtn;
	public UIButton viettelBtn;
	public UIInput pin;
	public UIInput serial;
	/// <summary>
	/// These flags make each list build its items and subscribe its click handler once per shop.
	/// </summary>
	bool isLoadSms;
	bool isLoadInapp;
    /// <summary>
    /// The carrier picked on the tabs. It sets the card provider and chooses the SMS message.
    /// </summary>
    public string telcoSelected = "viettel";

	void Start ()
	{
		UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchased;
		ShowInapp ();
		switch (GameController.api.payment) {
		case GameController.PaymentVersion.GOOGLE_PLAY:
		case GameController.PaymentVersion.ONLY_INAPP:
			cardBtn.gameObject.SetActive (false);
			smsBtn.gameObject.SetActive (false);
			inappBtn.gameObject.SetActive (true);
			// With only the in-app tab left, its button is disabled, the list is moved and the tab
			// is widened.
			inappBtn.enabled = false;
			inappgrid.transform.parent.transform.localPosition = new Vector2 (0, -137); 
			inappBtn.GetComponentInChildren<UISprite> ().width = 1063;
			break;
		case GameController.PaymentVersion.VIETNAM:
			cardBtn.gameObject.SetActive (true);
			inappBtn.gameObject.SetActive (true);
			smsBtn.gameObject.SetActive (true);
			break;
		}
	}

	public void SelectedViettel ()
	{
		mobiphoneBtn.normalSprite = "inactivetab";
		vinaphoneBtn.normalSprite = "inactivetab";
		viettelBtn.normalSprite = "activetab";
		telcoSelected = "viettel";
	}

	public void SelectedMobiphone ()
	{
		mobiphoneBtn.normalSprite = "activetab";
		vinaphoneBtn.normalSprite = "inactivetab";
		viettelBtn.normalSprite = "inactivetab";
		telcoSelected = "mobifone";
	}

	public void SelectedVinaphone ()
	{
		mobiphoneBtn.normalSprite = "inactivetab";
		vinaphoneBtn.normalSprite = "activetab";
		viettelBtn.normalSprite = "inactivetab";
		telcoSelected = "vinaphone";
	}

	public void ShowCard ()
	{
		cardBtn.normalSprite = "active";
		inappBtn.normalSprite = "inactive";
		smsBtn.normalSprite = "inactive";
		inappgrid.transform.parent.gameObject.SetActive (false);
		telco.SetActive (true);
		cardPanel.SetActive (true);

		LoadCard ();
	}

	public void ShowInapp ()
	{
		inappBtn.normalSprite = "active";
		cardBtn.normalSprite = "inactive";
		smsBtn.normalSprite = "inactive";
		telco.SetActive (false);
		cardPanel.SetActive (false);
		inappgrid.gameObject.SetActive (true);
		smsgrid.gameObject.SetActive (false);
		LoadInapp ();
	}

	public void ShowSms ()
	{
		cardBtn.normalSprite = "inactive";
		inappBtn.normalSprite = "inactive";
		smsBtn.normalSprite = "active";
		telco.SetActive (true);
		cardPanel.SetActive (false);
		smsgrid.gameObject.SetActive (true);
		inappgrid.gameObject.SetActive(false);
		LoadSms ();
	}

	public void SubmitCard ()
	{
		// The provider is lowercased before sending, whatever the case of the stored carrier name.
		Dictionary<string, object> obj = new Dictionary<string, object> () {
			{ "provider", telcoSelected.ToLower () },
			{ "pin", pin.value },
			{ "serial", serial.value }
		};
		// The reply is handled in HandleSuccessServiceResponse under the same method string.
		GameService.api.SendRequest ("payment/cardcharging", obj);
	}

	public void Close ()
	{
		// OnDestroy removes this handler again, and removing a handler that is no longer there
		// does nothing.
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchased;
		Destroy (this.gameObject);
	}

	public void LoadCard ()
	{
		List<PaymentCardItem> items = GameConfig.api.PaymentCardItems;
		int index = 1;
		foreach (PaymentCardItem item in items) {
			// Rows are found by name, "CardRatioRow1", "CardRatioRow2" and so on, so the card
			// panel needs one row per configured card item.
			Transform cardRow = cardGrid.transform.Find ("CardRatioRow" + index.ToString ());
			// The "0,0" format with the invariant culture groups thousands with commas, so 50000
			// shows as "Card 50,000 VND".
			cardRow.transform.Find ("Price").GetComponent<UILabel>().text = "Card " + item.price.ToString ("0,0", CultureInfo.InvariantCulture) + " VND";
			cardRow.transform.Find ("Chip").GetComponent<UILabel> ().text = item.quantity.ToString () + " Gem";
			index++;
		}
	}

	public void LoadInapp ()
	{
		inappgrid.transform.parent.gameObject.SetActive (true);
		if (!isLoadInapp) {
			GooglePlayItem.OnClickGooglePlayItem += OnClickItem;
			List<ShopItem> items = GameConfig.api.InappItems;
			// The product list is cleared first, so it matches the configured items before
			// Connect.
			UM_InAppPurchaseManager.InAppProducts.Clear ();
			foreach (ShopItem shopItem in items) {
				GooglePlayItem inappItem = NGUITools.AddChild (inappgrid.gameObject, goldItemPrefab).GetComponent<GooglePlayItem> ();
				inappItem.Init (shopItem);
				UM_InAppProduct product = new UM_InAppProduct ();
				// One item id is used for the generic, iOS and Android product ids.
				product.id = shopItem.itemId;
				product.IOSId = shopItem.itemId;
				product.AndroidId = shopItem.itemId;
				UM_InAppPurchaseManager.InAppProducts.Add (product);
			}
			isLoadInapp = true;
			UM_InAppPurchaseManager.Client.Connect ();
		}
	}

	public void LoadSms ()
	{
		smsgrid.transform.parent.gameObject.SetActive (true);
		if (!isLoadSms) {
			GooglePlayItem.OnClickSmsItem += OnClickSmsItem;
			List<PaymentSmsItem> items = GameConfig.api.PaymentSmsItems;
			foreach (PaymentSmsItem shopItem in items) {
				GooglePlayItem smsItem = NGUITools.AddChild (smsgrid.gameObject, goldItemPrefab).GetComponent<GooglePlayItem> ();
				smsItem.Init (shopItem);
			}
			isLoadSms = true;
		}
	}

	void OnClickSmsItem (PaymentSmsItem smsitem)
	{
        
		string content = string.Empty;
		// One carrier has its own message text; every other carrier uses the shared one.
		switch (telcoSelected) {
		case "viettel":
			content = smsitem.viettelmsg;
			break;
		default:
			content = smsitem.restTelcomsg;
			break;
		}
		// The user name is appended after a space, so the server can tell who sent the message.
		content += " " + MyInfo.userName;
        Debug.Log("content " + content);
		// Spaces become %20 for the URL, so "ABC bob" becomes "ABC%20bob".
		content = content.Replace (" ", "%20");

		// The sms: URL opens the device's message composer with the body filled in.
		Application.OpenURL ("sms:9029?&body=" + content);
	}

    void OnPurchased (UM_PurchaseResult result)
	{
		// Failed purchases are ignored here.
		if (result.isSuccess) {
			if (result.Google_PurchaseInfo != null) {
				Debug.LogError (result.Google_PurchaseInfo);
			} else if (result.IOS_PurchaseInfo != null) {
				Debug.LogError (result.IOS_PurchaseInfo);
			}
			// The store receipt JSON gives the product id and purchase token, which are sent to
			// the server with the store name and the app's bundle id.
			IDictionary receipt = Json.Deserialize (result.Google_PurchaseInfo.OriginalJson) as IDictionary;
			string pay = "googleplay";
			string productId = receipt ["productId"].ToString ();
			string gpToken = receipt ["purchaseToken"].ToString ();

			Dictionary<string, object> receiptdata = new Dictionary<string, object>{
				{ "product_id", productId },
				{ "token",  gpToken},
				{ "store", pay},
				{"bundle_id", Application.identifier}
			};

			GameService.api.SendRequest ("payment/inAppBillingV2", receiptdata);
		}
	}

	public void HandleSuccessServiceResponse (ServiceUtil service)
	{
		// The method string matches the path used in SendRequest; other methods are ignored.
		switch (service.method) {
		case "payment/inAppBillingV2":
			ProcessPayment (service);
			break;
		case "payment/cardcharging":
			ProcessPaymentCard (service);
			break;
		}
	}

	void ProcessPaymentCard (ServiceUtil service)
	{
		IDictionary data = service.data;
		if (data != null) {
			// user_gem is the new balance; gem is the amount bought, which is shown in the notice.
			int gem = Convert.ToInt32 (data ["user_gem"].ToString ());
			int totalGem = Convert.ToInt32 (data ["gem"].ToString ());
			MyInfo.UpdateGem (gem);
			GameController.api.ShowNotice ("You have successfully bought " + totalGem + " gem");
		}
	}

	void ProcessPayment (ServiceUtil service)
	{
		IDictionary data = service.data;
        
        Debug.Log("service.text " + service.text);
		if (data != null) {
			// Only a result of 1 updates the balance; any other result shows an error notice.
			if (service.result == 1) {
				int gem = Convert.ToInt32 (data ["user_gem"].ToString ());
				MyInfo.UpdateGem (gem);
			} else {
				GameController.api.ShowNotice ("Your order is exist or not valid!");
			}
		}
	}

	void OnClickItem (string id)
	{
        // The outcome arrives later in OnPurchased.
        UM_InAppPurchaseManager.Instance.Purchase(id);
	}

    void OnDestroy()
    {
        // Removes every handler this shop may have added, including those added only after a tab
        // was opened.
        GooglePlayItem.OnClickGooglePlayItem -= OnClickItem;
		GooglePlayItem.OnClickSmsItem -= OnClickSmsItem;
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchased;
    }
}
