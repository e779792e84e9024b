/*
 * Shows the player's detail panel: name, level, experience, sound setting and active avatar, with
 * tabs that switch between the creature and avatar lists. Show activates the panel and always
 * opens it on the creature tab. A successful active-avatar reply swaps the displayed avatar and
 * asks MyInfo to reload it.
 */
using UnityEngine;

public class UserDetail : MonoBehaviour {

	public UILabel level;
	public UILabel exp;
	public UILabel username;
	public UISprite fullExp;
	public UIButton sound;
	public DownloadTexture avatar;
	public UIButton pocotab;
	public UIButton avatartab;
	public GameObject avatars;
	public GameObject pocos;

	public void Show(){
		this.gameObject.SetActive (true);
		this.username.text = MyInfo.userName;
		this.level.text = MyInfo.level.ToString ();
		this.exp.text = MyInfo.getExpView();
		this.fullExp.fillAmount = (float)(MyInfo.exp / MyInfo.nextExp);
		// The sprite name is "sound" followed by the value from GetSound; Sound uses the value
		// ChangeSound returns instead.
		this.sound.normalSprite = "sound" + MyInfo.GetSound();
		this.avatar.url = GameConfig.api.avatarPath + MyInfo.GetActiveAvatar() + ".png";
		this.avatar.Load ();
		this.ShowPoco ();
	}

	public void ShowPoco(){
		avatars.SetActive (false);
		pocos.SetActive (true);
		// The active tab uses sprite tab2 and the inactive one tab1.
		pocotab.normalSprite = "tab2";
		avatartab.normalSprite = "tab1";
	}

	public void ShowAvatar(){
		avatars.SetActive (true);
		pocos.SetActive (false);
		pocotab.normalSprite = "tab1";
		avatartab.normalSprite = "tab2";
	}

	public void HandleSuccessServiceResponse(ServiceUtil service){
		switch (service.method) {
		case "main/active_avatar":
			ActiveAvatar(service);
			break;
		}
	}

	public void ActiveAvatar(ServiceUtil service){
		if (service.result == 1) {
			int avatarId = System.Convert.ToInt32(service.data["avatar_id"]);
			MyInfo.AvtiveAvatar(avatarId);
			// Uses the avatar id from the reply rather than re-reading MyInfo.
			avatar.url = GameConfig.api.avatarPath + avatarId + ".png";
			avatar.Load ();
			MyInfo.ReloadAvatar();
		}
	}

	public void Sound(){
		this.sound.normalSprite = "sound" + MyInfo.ChangeSound ();
	}

	public void Close(){
		// Only hides the panel, so Show can open it again without rebuilding it.
		this.gameObject.SetActive (false);
	}
}
