/*
 * Fills the header bar with the player's name, level, currencies and active avatar icon from
 * MyInfo. SetData draws everything at once, each Update method redraws one label after that value
 * changes, and ShowDetail opens the linked detail panel.
 */
using UnityEngine;

public class UserInfo : MonoBehaviour {

	public UILabel username;
	public UILabel level;
	public UILabel exp;
	public UILabel gem;
	public UILabel gold;
	public UILabel stone;
	public DownloadTexture avatar;
	public GameObject userinfo;
	public UserDetail userDetail;


	public void SetData(){
		username.text = MyInfo.userName;
		level.text = MyInfo.level.ToString ();
		gem.text = MyInfo.gem.ToString ();
		gold.text = MyInfo.gold.ToString ();
		stone.text = MyInfo.stone.ToString ();
		this.LoadAvatar ();
	}

	public void LoadAvatar(){
		// Uses the icon path here, not the full avatar path that UserDetail uses.
		this.avatar.url = GameConfig.api.avatarIconPath + MyInfo.GetActiveAvatar() + ".png";
		this.avatar.Load ();
	}

	public void ShowDetail(){
		this.userDetail.Show ();
	}


	/// <summary>
	/// Each Update method reads the current MyInfo value, so it must be called after MyInfo
	/// changes.
	/// </summary>
	public void UpdateGold(){
		this.gold.text = MyInfo.gold.ToString ();
	}
	public void UpdateGem(){
		this.gem.text = MyInfo.gem.ToString ();
		Debug.Log ("update gem " + gem.text);
	}
	public void UpdateStone(){
		this.stone.text = MyInfo.stone.ToString ();
	}
	public void UpdateLevel(){
		this.level.text = MyInfo.level.ToString ();
	}
}
