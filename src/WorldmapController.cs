/*
 * Controls the world map screen. It locks maps the player has not reached, marks the current map
 * with an arrow, switches between two world map pages, and loads or removes a single map prefab. A
 * map counts as unlocked when MyInfo.currentNode + 1 is at least its startNode. locks is indexed
 * by map id minus 1 and arrow by position from startMapId, so both arrays must cover startMapId
 * through endMapId.
 */
using UnityEngine;
using System.Collections;
using System;

public class WorldmapController : MonoBehaviour {
	public GameObject worldmapContainer;
	public GameObject mapContainer;
	public GameObject exitBtn;
	public GameObject exitMapBtn;
	public MapController currentMap;

	public GameObject[] arrow;
	public GameObject[] locks;
	public uint startMapId;
	public uint endMapId;

	public GameObject worldmap1;
	public GameObject worldmap2;
	public GameObject mapitem1;
	public GameObject mapitem2;
	
	public GameObject preBtn;
	public GameObject nextBtn;
	
	public int worldmapId = 1;
	
	void Start () {
		CalculateMap ();
		ShowWorldmap ();
	}

	public void CalculateMap(){
		// Example: with startMapId 1, endMapId 3, currentNode 9 and startNodes 1, 8 and 15, maps 1
		// and 2 unlock and map 3 stays locked.
		for (uint i=startMapId; i<=endMapId; i++){
			locks[i-1].SetActive(true);
			arrow[i - startMapId].SetActive(false);
			MapInfo mapInfo = GameConfig.api.mapConfig[i] as MapInfo;
			if(mapInfo != null){
				if(MyInfo.currentNode + 1 >= mapInfo.startNode){
					locks[i - 1].SetActive(false);
				}
			} 
		}
		
		// Every arrow is cleared above; one is placed only while the last map still has unplayed
		// nodes. It goes on the last unlocked map, and k is clamped to 0 when even the first map is
		// locked.
		MapInfo info = GameConfig.api.mapConfig[endMapId] as MapInfo;
		if(MyInfo.currentNode + 1 < (info.startNode + info.totalNode)){
			int j = 0;
			int k = (int)(endMapId - startMapId);
			// Continuing the example, map 3 is the first locked map, reached at j = 2, so k = 1
			// and the arrow goes on map 2.
			for (uint i=startMapId; i<=endMapId; i++){
				MapInfo mapInfo = GameConfig.api.mapConfig[i] as MapInfo;
				
				if(mapInfo != null){
					if(MyInfo.currentNode + 1 < mapInfo.startNode){
						k = j - 1;
						break;
					}
				}
				j++;
			}
			// k stays at the last map if every map is unlocked.
			k = k >= 0? k : 0;
			arrow[k].SetActive(true);
		}
	}
	
	private void ShowWorldmap(){

		switch(worldmapId){
			case 1:
				worldmap1.SetActive(true);
				worldmap2.SetActive(false);
				mapitem1.SetActive(true);
				mapitem2.SetActive(false);
				break;
			case 2:
				worldmap1.SetActive(false);
				worldmap2.SetActive(true);
				mapitem1.SetActive(false);
				mapitem2.SetActive(true);
				break;
		}
		// Only two pages exist, so the previous button hides on page 1 and the next button hides
		// on page 2.
		preBtn.SetActive (worldmapId > 1);
		nextBtn.SetActive (worldmapId < 2);
	}
	
	public void NextMap()
	{
		if (worldmapId < 2) {
			worldmapId++;
			ShowWorldmap();
		}
	}
	
	public void PreMap()
	{
		if (worldmapId > 1) {
			worldmapId--;
			ShowWorldmap();
		}
	}

	public void CloseMap(){
		exitMapBtn.SetActive (false);
		exitBtn.SetActive (true);
		CalculateMap ();
		
		worldmapContainer.SetActive (true);
		// MyInfo.selectedMap is set by LoadMap when a prefab is added; if no child has that name,
		// nothing is destroyed.
		Transform map = mapContainer.transform.Find ("Map" + MyInfo.selectedMap);
		if (map != null) {
			Destroy (map.gameObject);
		}
		
		Resources.UnloadUnusedAssets ();
	}
	
	public void OpenMap() {
		// The pressed button's name must be a numeric map id, because LoadMap converts it with
		// Convert.ToUInt32 and builds the prefab path from it.
		string mapId = UIButton.current.name;
		StartCoroutine (LoadMap (mapId));
	}
	
	IEnumerator LoadMap(string mapId) {
		MapInfo mapInfo = GameConfig.api.mapConfig [Convert.ToUInt32 (mapId)] as MapInfo;
		if (mapInfo != null) {
			if(MyInfo.currentNode + 1 >= mapInfo.startNode) {
				// A locked or unknown map does nothing. A missing prefab shows a notice and hides
				// the loading screen, while a found prefab leaves the loading screen shown.
				GameController.api.ShowLoading (true);
				yield return new WaitForSeconds(1f);
				GameObject prefab = (GameObject)Resources.Load("Prefabs/Map/Map" + mapId, typeof(GameObject));
				if(prefab != null){
					currentMap = NGUITools.AddChild(mapContainer, prefab).GetComponent<MapController>();
					currentMap.Init(Convert.ToUInt32(mapId));
					exitMapBtn.SetActive (true);
					exitBtn.SetActive (false);
					worldmapContainer.SetActive(false);
					MyInfo.selectedMap = mapId;
				} else {
					GameController.api.ShowNotice(Localization.Get("Comming Soon"));
					GameController.api.ShowLoading (false);
				}
			}
		}
	}
	
	public void Destroy() {
		Destroy (gameObject);
		GameController.api.homemap.Show (true);
	}
	
	public void Show(bool isShow) {
		SA.Analytics.Google.Manager.Client.SendScreenHit (MyInfo.userName + " in worldmap");
		gameObject.SetActive (isShow);
		if(isShow && currentMap != null){
			currentMap.Reload();
		}
		GameController.api.ShowLoading (false);
	}
}
