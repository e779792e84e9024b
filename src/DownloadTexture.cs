using UnityEngine;
using System.Collections;

/// <summary>
/// Loads the image at url onto the UITexture on the same object. onComplete is static and shared by
/// every DownloadTexture: it fires when any load ends, found or not, and each handler removes
/// itself when it runs.
/// </summary>
public class DownloadTexture : MonoBehaviour
{
	public delegate void HandleComplete ();
	public static event HandleComplete onComplete;

	public string url;
	public bool pixelPerfect;

	/// <summary>
	/// The image arrives in a later frame, so a handler added right after Load still hears it.
	/// </summary>
	public void Load ()
	{
		StartCoroutine (LoadTexture (url));
	}

	IEnumerator LoadTexture (string textureUrl)
	{
		WWW www = new WWW (textureUrl);
		yield return www;
		if (www.error == null) {
			UITexture uiTexture = GetComponent<UITexture> ();
			uiTexture.mainTexture = www.texture;
			if (pixelPerfect) {
				uiTexture.MakePixelPerfect ();
			}
		} else {
			Debug.Log ("URL: " + www.url + " - " + www.error);
		}
		www.Dispose ();
		if (onComplete != null) {
			onComplete ();
		}
	}

	public void ClearTexture ()
	{
		GetComponent<UITexture> ().mainTexture = null;
	}
}
