/*
 * Downloads an asset bundle cached under version 1, loads its GameObject named "0", adds it as an
 * NGUI child of this object and plays its GAF "normal" sequence in a loop.
 */
using UnityEngine;
using System.Collections;
using GAF;
using GAF.Core;

public class LoadAssetBundle : MonoBehaviour {
    IEnumerator Start()
    {
        WWW www = WWW.LoadFromCacheOrDownload("http://bundles.example:8081/assetbundle/pet0", 1);
        yield return www;
        AssetBundle bundle = www.assetBundle;
        AssetBundleRequest request = bundle.LoadAssetAsync("0", typeof(GameObject));
        yield return request;
        GameObject go = request.asset as GameObject;
        GAFMovieClip gaf = NGUITools.AddChild(this.gameObject, go).GetComponent<GAFMovieClip>();
        gaf.setSequence("normal", true);
        // Unload(false) frees the bundle but keeps the loaded prefab and its instance.
        bundle.Unload(false);
        www.Dispose();
    }
}
