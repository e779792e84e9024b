/*
 * Builds one map page: loads its background, then labels and draws each node listed in MapInfo.
 * Child objects named "Node1" to "NodeN" are renamed to global node numbers, and Reload and
 * HuntBoss look nodes up by those names, so they depend on Init running first. MyInfo.currentNode
 * decides each node's look and whether it can be clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using GAF.Core;

public class MapController : MonoBehaviour
{


		public MapInfo mapInfo;
		public DownloadTexture texture;
	
		
		public void Init (uint mapId)
		{
				name = "Map" + mapId;
				texture.url = GameConfig.api.mapPath + mapId + ".png";
				texture.Load ();
				// The handler unsubscribes itself, so it runs once, for the first completed
				// download after this point.
				DownloadTexture.onComplete += onCompleteLoadBg;
				mapInfo = GameConfig.api.mapConfig [mapId] as MapInfo;
				if (mapInfo != null) {
						for (int i=1; i <= mapInfo.totalNode; i++) {
								Transform node = transform.Find ("Node" + i);
								if (node != null) {
										// Example: startNode 21 and i 1 rename "Node1" to
										// "Node21".
										long index = mapInfo.startNode + i - 1;
										node.name = "Node" + index;
										DrawNode (node.gameObject, index);
								}
						}
				}
		}
	
		void onCompleteLoadBg ()
		{
				DownloadTexture.onComplete -= onCompleteLoadBg;
				GameController.api.ShowLoading (false);
		}
	
		public void Reload ()
		{
				for (int i=1; i <= mapInfo.totalNode; i++) {
						long index = mapInfo.startNode + i - 1;
						Transform node = transform.Find ("Node" + index);
						if (node != null) {
								DrawNode (node.gameObject, index);
						}
				}
		}
	
		IEnumerator LoadMonster (GameObject monsterContainer, int nodeId)
		{
				GAFMovieClip monster = null;
				// Loads the monster bundle only when the container is empty; otherwise reuses the
				// clip already there.
				if (monsterContainer.transform.childCount == 0) {
						GameObject gameObj = NGUITools.AddChild (monsterContainer);
						LoadGafFromBundle gafbundle = gameObj.AddComponent<LoadGafFromBundle> ();
						gafbundle.url = GameConfig.api.assetBundlePath +nodeId + GameController.api.assetbundlePrefix;
                        gafbundle.assetName = nodeId.ToString();
						yield return StartCoroutine (gafbundle.Load (1, "normal"));
						monster = gafbundle.GetComponent<GAFMovieClip> ();
				} else {
						monster = monsterContainer.transform.GetChild (0).GetComponent<GAFMovieClip> ();
						monster.settings.playAutomatically = false;
		}
				
		monster.settings.playAutomatically = true;
		monster.setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
		monster.setSequence("normal");
		}
	
		private void DrawNode (GameObject gameobj, long nodeId)
		{
				Node node = GameConfig.api.GetNode (nodeId.ToString ());
				GameObject monsterContainer = gameobj.transform.Find ("Monster").gameObject;
				Transform oldTexture = gameobj.transform.Find ("texture");
				if (oldTexture != null) {
						// Removing the previous picture keeps redraws from stacking textures.
						Destroy (oldTexture.gameObject);
				}
				// Example with currentNode 12: node 13 shows the animated monster, nodes up to 12
				// get a white picture and stay clickable, and node 14 onward get a black picture
				// and no collider.
				if (nodeId == MyInfo.currentNode + 1) {
						StartCoroutine (LoadMonster(monsterContainer, (int)nodeId));
				}else {
						GameObject childTexture = NGUITools.AddChild (gameobj);
						childTexture.name = "texture";
						UITexture texture = childTexture.AddComponent<UITexture> ();
						texture.depth = 2;
						DownloadTexture picture = childTexture.AddComponent<DownloadTexture> ();
						picture.url = GameConfig.api.mappoco + nodeId + ".png";
						picture.pixelPerfect = true;
						picture.Load ();
						if (nodeId <= MyInfo.currentNode + 1)
								texture.color = Color.white;
						else
								texture.color = Color.black;
				}	

				if (nodeId <= MyInfo.currentNode + 1) {
						gameobj.GetComponent<BoxCollider> ().enabled = true;
				} else {
						gameobj.GetComponent<BoxCollider> ().enabled = false;
				}
		}
		
		public void HuntBoss ()
		{
				// The node number comes from the clicked button's object name as renamed in Init.
				string nodeName = UIButton.current.name.Replace ("Node", string.Empty);
				int nodeIndex = System.Convert.ToInt32 (nodeName);
				if (nodeIndex <= MyInfo.currentNode + 1) {
						GameController.api.ShowWaitingGame(nodeName);
				} else {
						Monster nextBoss = Monster.GetMonsterInfo((MyInfo.currentNode+1).ToString ());
						if(nextBoss !=null){
                        GameController.api.ShowNotice ("You must conquer " + nextBoss.name);
						}
				}
		}
}
