using UnityEngine;
using System.Collections;
using GAF.Core;

/// <summary>
/// Loads the GAF clip named assetName from the asset bundle at url and plays it on this object, so
/// that GetComponent&lt;GAFMovieClip&gt;() here finds it once Load has finished.
/// </summary>
public class LoadGafFromBundle : MonoBehaviour
{
	public string url;
	public string assetName;

	/// <summary>
	/// The clip is drawn on spriteLayer (the result screen uses 18) and plays sequence at once. A
	/// clip already here from an earlier Load is reused, set up again from the bundle asset's clip.
	/// Nothing is changed if the bundle's asset holds no GAFMovieClip.
	/// </summary>
	public IEnumerator Load (int spriteLayer, string sequence)
	{
		WWW www = WWW.LoadFromCacheOrDownload (url, 1);
		yield return www;
		if (www.error != null) {
			Debug.Log ("URL: " + url + " - " + www.error);
			www.Dispose ();
			yield break;
		}
		AssetBundle bundle = www.assetBundle;
		AssetBundleRequest request = bundle.LoadAssetAsync (assetName, typeof(GameObject));
		yield return request;
		GameObject asset = request.asset as GameObject;
		if (asset != null && asset.GetComponent<GAFMovieClip> () != null) {
			GAFMovieClip clip = GetComponent<GAFMovieClip> ();
			if (clip == null) {
				clip = gameObject.AddComponent<GAFMovieClip> ();
			}
			clip.initialize (asset.GetComponent<GAFMovieClip> ().asset);
			clip.reload ();
			clip.settings.spriteLayerValue = spriteLayer;
			clip.setSequence (sequence, true);
		}
		bundle.Unload (false);
		www.Dispose ();
	}
}
