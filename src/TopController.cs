/*
 * Requests the leaderboard when the screen starts and fills numbered player rows from the reply.
 * Start logs an analytics screen hit and sends the request, and the reply reaches ProcessGetTop
 * through HandleSuccessServiceResponse.
 */
using UnityEngine;
using System.Collections;

public class TopController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		SA.Analytics.Google.Manager.Client.SendScreenHit (MyInfo.userName +" view top");
		this.GetTop ();
	}

	void GetTop(){
		GameService.api.SendRequest("main/topv2", null);
	}

	public void HandleSuccessServiceResponse(ServiceUtil service){
		switch (service.method) {
		case "main/topv2":
			ProcessGetTop(service);
			break;
		}
	}

	void ProcessGetTop(ServiceUtil service){
		Debug.Log (service.text);
		var topData = service.data ["top"] as IList;
		// Entry i fills the child named PlayerTopInfo(i+1), so the first entry goes to
		// PlayerTopInfo1. Entries with no matching child are skipped.
		for(int i=0;i<topData.Count;i++){
			var data = topData[i] as IDictionary;
			string username = data["user_name"].ToString();
			string avatarId = data["avatar_id"].ToString();
			string elo = data["elo"].ToString();
			Transform playerInfo = gameObject.transform.Find("PlayerTopInfo"+(i+1));
			if(playerInfo!=null){
				playerInfo.transform.Find("Username").GetComponent<UILabel>().text = username;
				playerInfo.transform.Find("Power").GetComponent<UILabel>().text = elo;
				DownloadTexture texture = playerInfo.transform.Find("Monster").transform.Find("Texture").GetComponent<DownloadTexture>();
				texture.url = (GameConfig.api.avatarPath + avatarId + ".png");
				texture.Load ();
			}
		}
		// The loading indicator is hidden only after every row has been processed.
		GameController.api.ShowLoading (false);
	}

	public void Close(){
		GameController.api.ShowHome ();
		Destroy (this.gameObject);
	}
}
