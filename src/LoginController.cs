/*
 * Walks the player through device-based login. CheckUser asks the server whether this device ID is
 * known; a known user goes straight to an access token request, a new one first enters a 4 to 10
 * character name with a boy or girl default avatar. The token is stored in MyInfo, then a login
 * request carries the name if one was typed, and the login reply fills MyInfo and tells
 * GameController. A fill sprite eases toward the progress target, and once full the screen removes
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;


public class LoginController : MonoBehaviour
{
	
		public GameObject inputUserName;
		public GameObject loading;
		public UIInput username;
		public UILabel versionLabel;
		public UISprite loadingSprite;
		
		public DownloadTexture avatar;
		public UIButton boyAvatar;
		public UIButton girlAvatar;
	
		AuthProvider _authProvider;
		string deviceId = "1234567890";
		int avatarId = 0;
		
		float _percent;
		float _targetPercent;
		public UILabel error;
		
		void Awake ()
		{
				deviceId = SystemInfo.deviceUniqueIdentifier;
				_authProvider = AuthProvider.Google;
				
		}
		
		// Use this for initialization
		void Start ()
		{
				GameConfig.api.GetConfigData ();
		}
		
		public void ChooseBoy ()
		{
				avatarId = GameConfig.api.boyDefaultAvatar;
				avatar.url = GameConfig.api.avatarPath + GameConfig.api.boyDefaultAvatar + ".png";
				avatar.Load ();
		// The chosen gender's button gets its "2" sprite and the other its "1" sprite, marking the
		// selection.
		boyAvatar.normalSprite="boyavatarIcon2";
		girlAvatar.normalSprite="girlavatarIcon1";
		}
		
		public void ChooseGirl ()
		{
				avatarId = GameConfig.api.girlDefaultAvatar;
				avatar.url = GameConfig.api.avatarPath + GameConfig.api.girlDefaultAvatar + ".png";
				avatar.Load ();
		boyAvatar.normalSprite="boyavatarIcon1";
		girlAvatar.normalSprite="girlavatarIcon2";
		}
	
		public void  HandleSuccessServiceResponse (ServiceUtil service)
		{
				switch (service.method) {
				case "main/check_user":
						CheckUserHandle (service);
						break;
				case "main/get_access_token":
						GetAccessTokenHandler (service);
						break;
				case "main/login":
						GetLoginHandler (service);
						break;
				}
		}
	
		
		public void CheckUser ()
		{
				CheckUserId (_authProvider, deviceId);
		}
	
		
		/// <summary>
		/// The provider is sent as its integer enum value under "pid", the device ID under "gid".
		/// </summary>
		public void CheckUserId (AuthProvider pid, string gid)
		{
				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				parameters.Add ("pid", (int)pid);
				parameters.Add ("gid", gid);
				GameService.api.SendRequest ("main/check_user", parameters);
		}
	
		public void GetAccessToken (AuthProvider pid, string gid)
		{
				loading.SetActive (true);
				
				Dictionary<string, object> parameters = new Dictionary<string, object> ();
				parameters.Add ("pid", (int)pid);
				parameters.Add ("gid", gid);
				parameters.Add ("avatar_id", avatarId);
				GameService.api.SendRequest ("main/get_access_token", parameters);
		}
	
		void CheckUserHandle (ServiceUtil checkUserData)
		{
				// The server marks a known user with exist equal to "1"; anything else counts as
				// new.
				if (checkUserData.data ["exist"].ToString ().Equals ("1")) {
						GetAccessToken (_authProvider, deviceId);
				} else {
						ShowInputUserName ();
				}
		}
	
		void GetLoginHandler (ServiceUtil service)
		{
				// Result -1 or -3 shows the length message and -2 the name-taken message; both
				// leave the input open for another try.
				if (service.result == -1 || service.result == -3) {
						error.text = "Username between 4 to 10 characters";
						return;
				} else if (service.result == -2) {
						error.text = "Username exists, please choose again!";
						return;
				}
				
				inputUserName.SetActive (false);
				MyInfo.Init (service.data as System.Collections.Generic.Dictionary<string,object>);
				UpdateLoginPercent (0.5f);
				GameController.api.LoginCompleted ();
		}
	
		void GetAccessTokenHandler (ServiceUtil service)
		{
				IDictionary data = service.data ["info"] as IDictionary;
				if (data != null) {
						string token = data ["token"].ToString ();
						MyInfo.loginToken = token;
						Dictionary<string, object> parameters = new Dictionary<string, object> ();
						if (username.value.Length > 0) {
								parameters.Add ("user_name", username.value);
						}
						GameService.api.SendRequest ("main/login", parameters);
				}
		}
		
		/// <summary>
		/// Only raises the target, so a later smaller value never moves the bar back.
		/// </summary>
		public void UpdateLoginPercent (float percent)
		{
				if (percent > _targetPercent) {
						_targetPercent = percent;
				}
		}
	
		void Update ()
		{
				// Advances 0.1 per frame up to the target; with a target of 0.5 the bar stops near
				// half after five frames, and only a target of 1 or more lets it fill and start
				// FinishLogin.
				if (_percent <= 1 && _percent < _targetPercent) {
						_percent += 0.1f;
						loadingSprite.fillAmount = _percent;
						if (_percent >= 1) {
								StartCoroutine (FinishLogin (0.5f));
						}
				}
		}
	
		IEnumerator FinishLogin (float delay)
		{
				yield return new WaitForSeconds (delay);
				Destroy ();
		}
		
		void ShowInputUserName ()
		{
				inputUserName.SetActive (true);
				ChooseBoy ();
		}
	
		public void InputUsername ()
		{
		    error.text=string.Empty;
				if (username.value.Length < 4 || username.value.Length > 10) {
						error.text = "Username between 4 to 10 characters"	;
					
						return;
				}
				GetAccessToken (_authProvider, deviceId);
		}
	
		/// <summary>
		/// Tells GameController the login screen is finishing, then destroys this game object.
		/// </summary>
		public void Destroy ()
		{
				GameController.api.FinishHideLogin ();
				Destroy (gameObject);
		}
}
