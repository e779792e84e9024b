using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The game config from the web service ("main/config"): monsters, maps and nodes, the level and
/// upgrade tables, avatars, store items, image and bundle paths and the SmartFox server. Once it is
/// read, the login starts.
/// </summary>
public class GameConfig : MonoBehaviour
{
	public static GameConfig api;

	/// <summary>
	/// Keyed by monster id (string).
	/// </summary>
	public Hashtable monsters = new Hashtable ();
	/// <summary>
	/// Keyed by map id as a boxed uint, as the map screens index it; an int key would not match.
	/// </summary>
	public Hashtable mapConfig = new Hashtable ();
	/// <summary>
	/// Keyed by node id (string).
	/// </summary>
	public Hashtable mapNode = new Hashtable ();
	/// <summary>
	/// Keyed by the level a monster upgrades to (int).
	/// </summary>
	public Hashtable upgradeMonsterRequire = new Hashtable ();
	public IDictionary starterPackage;

	public List<AvatarItem> ShopAvatars = new List<AvatarItem> ();
	public List<ShopItem> InappItems = new List<ShopItem> ();
	public List<PaymentCardItem> PaymentCardItems = new List<PaymentCardItem> ();
	public List<PaymentSmsItem> PaymentSmsItems = new List<PaymentSmsItem> ();

	public string avatarPath;
	public string avatarIconPath;
	public string mapPath;
	public string petIconPath;
	public string mappoco;
	public string assetBundlePath;
	public string fanpageUrl;

	public int boyDefaultAvatar;
	public int girlDefaultAvatar;

	public float timeplay;
	public float maxBloodPoint;
	public float maxPhysicPoint;
	public float maxMagicPoint;
	public float maxPhysicAmorPoint;
	public float maxMagicAmorPoint;

	public string sfsIp;
	public int sfsPort;
	public string gamezone;

	/// <summary>
	/// Total exp at which each level starts: entry 0 is level 1.
	/// </summary>
	List<double> levelExp = new List<double> ();

	void Awake ()
	{
		api = this;
	}

	public void GetConfigData ()
	{
		GameService.api.SendRequest (ServiceNameMapper.Config, null);
	}

	public void HandleSuccessServiceResponse (ServiceUtil service)
	{
		switch (service.method) {
		case ServiceNameMapper.Config:
			if (service.data != null) {
				ParseConfig (service.data);
				// Nothing else starts the login: it waits for the config.
				GameController.api.login.CheckUser ();
			}
			break;
		}
	}

	void ParseConfig (IDictionary data)
	{
		monsters = new Hashtable ();
		foreach (object item in data ["monsters"] as IList) {
			Monster monster = new Monster (item as IDictionary);
			monsters [monster.id] = monster;
		}

		// Each "map_config" is "id,name,totalNode,startNode".
		mapConfig = new Hashtable ();
		foreach (DictionaryMapConfig config in DictionaryMapConfig.ParseDictionaryMapConfigFromJson (data ["maps"] as IList)) {
			MapInfo mapInfo = new MapInfo (config.ConfigData.Split (','));
			mapConfig [mapInfo.id] = mapInfo;
		}

		mapNode = new Hashtable ();
		foreach (object item in data ["nodes"] as IList) {
			Node node = new Node (item as Dictionary<string, object>);
			mapNode [node.id] = node;
		}

		levelExp = new List<double> ();
		foreach (object item in data ["level_exp"] as IList) {
			levelExp.Add (Convert.ToDouble (item));
		}

		upgradeMonsterRequire = UpgradeRequire.Parse (data ["upgrade_monster"] as IDictionary);

		ShopAvatars = new List<AvatarItem> ();
		foreach (object item in data ["shop_avatars"] as IList) {
			ShopAvatars.Add (new AvatarItem (item as IDictionary));
		}
		boyDefaultAvatar = Convert.ToInt32 (data ["boy_default_avatar"]);
		girlDefaultAvatar = Convert.ToInt32 (data ["girl_default_avatar"]);

		starterPackage = data ["starter_package"] as IDictionary;

		InappItems = new List<ShopItem> ();
		foreach (object item in data ["inapp_items"] as IList) {
			IDictionary info = item as IDictionary;
			InappItems.Add (new ShopItem (info ["id"].ToString (), Convert.ToInt32 (info ["quantity"]), Convert.ToDouble (info ["price"])));
		}
		PaymentCardItems = new List<PaymentCardItem> ();
		foreach (object item in data ["card_items"] as IList) {
			IDictionary info = item as IDictionary;
			PaymentCardItems.Add (new PaymentCardItem (info ["id"].ToString (), Convert.ToInt32 (info ["quantity"]), Convert.ToDouble (info ["price"])));
		}
		PaymentSmsItems = new List<PaymentSmsItem> ();
		foreach (object item in data ["sms_items"] as IList) {
			IDictionary info = item as IDictionary;
			PaymentSmsItems.Add (new PaymentSmsItem (info ["id"].ToString (), Convert.ToInt32 (info ["quantity"]), Convert.ToDouble (info ["price"]), info ["viettel_msg"].ToString (), info ["rest_msg"].ToString ()));
		}

		avatarPath = data ["avatar_path"].ToString ();
		avatarIconPath = data ["avatar_icon_path"].ToString ();
		mapPath = data ["map_path"].ToString ();
		petIconPath = data ["pet_icon_path"].ToString ();
		mappoco = data ["map_poco_path"].ToString ();
		assetBundlePath = data ["asset_bundle_path"].ToString ();
		fanpageUrl = data ["fanpage_url"].ToString ();

		timeplay = Convert.ToSingle (data ["timeplay"]);
		maxBloodPoint = Convert.ToSingle (data ["max_blood_point"]);
		maxPhysicPoint = Convert.ToSingle (data ["max_physic_point"]);
		maxMagicPoint = Convert.ToSingle (data ["max_magic_point"]);
		maxPhysicAmorPoint = Convert.ToSingle (data ["max_physic_amor_point"]);
		maxMagicAmorPoint = Convert.ToSingle (data ["max_magic_amor_point"]);

		// The boss hunt's SmartFox server is the "mapboss" entry.
		IDictionary servers = data ["smartfox"] as IDictionary;
		SmartfoxServerInfo server = new SmartfoxServerInfo (GameConstants.MapBossModule, servers [GameConstants.MapBossModule] as IDictionary);
		sfsIp = server.Ip;
		sfsPort = server.Port;
		gamezone = server.Zone;
	}

	public Node GetNode (string nodeId)
	{
		return mapNode [nodeId] as Node;
	}

	/// <summary>
	/// "level#nextExp#curExp" for MyInfo.CalLevel: the level reached with this total exp, the total
	/// exp at which the next level starts, and the total exp itself, so the bar (exp / nextExp)
	/// fills up to the next level. At the top level nextExp is where that level starts.
	/// </summary>
	public string GetLevelFromExp (double exp)
	{
		int level = 1;
		while (level < levelExp.Count && exp >= levelExp [level]) {
			level++;
		}
		double nextExp = level < levelExp.Count ? levelExp [level] : levelExp [levelExp.Count - 1];
		return level + "#" + nextExp + "#" + exp;
	}

	public int GetAvatarPrice (int avatarId)
	{
		foreach (AvatarItem item in ShopAvatars) {
			if (item.id == avatarId) {
				return item.price;
			}
		}
		return 0;
	}
}
