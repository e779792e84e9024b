/*
 * Checks a JSON asset manifest from the server against a saved copy and downloads new or changed
 * asset files into persistent storage, with progress shown on NGUI widgets. The server manifest is
 * parsed first into _lastestAsset, then the saved one (read through a file URL) into _localAsset
 * and localAssetList. GetChangeAssetUrl compares the two lists into the _downloadUrl queue, and
 * Request starts a serial chain: each DownloadAsset stores its file, updates localAssetList,
 * rewrites the saved manifest and starts the next. Network loss is handled by coroutines that
 * probe again after a delay and then resume, while FixedUpdate animates the bar toward target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;



public class AssetsHelper : MonoBehaviour
{

	private WWW _www;
	private string _dataUrl;
	private string _localDataPath;
	/// <summary>
	/// Assets listed by the server manifest and filled by InitAssetList; compared with _localAsset
	/// to build the download queue.
	/// </summary>
	private List<AssetInfo> _lastestAsset = new List<AssetInfo>();
	private string _serverData = string.Empty;
	public UILabel NotifyText;
	public GameObject LoadingBarContainer;
	public UISprite LoadingBar;
	public UILabel PercentLabel;
	private string masterkey = "assets";
	private string host = string.Empty;
	private string assetHost = string.Empty;
	/// <summary>
	/// In-memory manifest that is written back to the local data file after each download; its
	/// "assets" node holds, per key, a list of {ver, url} entries.
	/// </summary>
	private Dictionary<string, System.Object> localAssetList;
	/// <summary>
	/// Set once a manifest has been processed; CallTestInternet uses it to choose between comparing
	/// again from localAssetList and fetching the server manifest afresh.
	/// </summary>
	private bool isGetAssetList = false;
	private bool isDemo = true;
	public GameObject Container;

	void Start()
	{
		StartAssetChecking(isDemo);
	}

	public void StartAssetChecking(bool isDemo)
	{
		this.isDemo = isDemo;
		_dataUrl = isDemo ? "http://assets-server.example/assets/data.txt" : "http://assets-server.example/assets/data.txt";

		_localDataPath = Application.persistentDataPath + (isDemo ? "/data.txt" : "/devdata.txt");

		PercentLabel.text = "0%";

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// Offline with a saved manifest, only the local copy is read, so _lastestAsset stays
			// empty, GetChangeAssetUrl queues nothing and Request reports completion.
			if (File.Exists (_localDataPath)) {
				// WWW reads local files through a file URL, and DownloadAssetList recognizes the
				// response by comparing against this exact string.
				_localDataPath = "file:///" + _localDataPath;
				StartCoroutine (DownloadAssetList (_localDataPath));
			} else {
				
				StartCoroutine (CallTestInternet(0));
				NotifyText.text = "Please check your internet connection and try again";
			}
		} else {

			NotifyText.text = "Checking require asset";
			StartCoroutine (DownloadAssetList(_dataUrl));
		}
	}

	public void Show()
	{
		Container.SetActive (true);
	}


	IEnumerator CheckInternetConnection(int delay)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine(CallTestInternet(delay));
	}

	IEnumerator CallTestInternet(int delay)
	{
		WWW www = new WWW("http://google.com");
		yield return www;
		if (www.isDone && www.error == null)
		{
			// A manifest was already processed, so the saved state is parsed again as local and
			// compared again, which resumes an interrupted download.
			if (isGetAssetList)
			{
				ParseAssetList(Json.Serialize(localAssetList), true);
				GetChangeAssetUrl();
			}
			else
			{				
				NotifyText.text = "Checking require asset";
				StartCoroutine(DownloadAssetList(_dataUrl));
			}
			
		}
		else if(www.error != null)
		{
			StartCoroutine (CheckInternetConnection(2));
		}
		www.Dispose ();
	}

	IEnumerator DownloadAssetList(string path){
		_www = new WWW (path);
		yield return _www;
		if (_www.isDone && _www.error == null) {
			// The response URL tells which manifest arrived; after the server one, the saved one
			// is loaded so both lists exist before they are compared.
			if (_www.url.Equals (_dataUrl)) {
				_serverData = _www.text;
				ParseAssetList (_serverData,false);
				if (File.Exists (_localDataPath)) {
					_localDataPath = "file:///" + _localDataPath;
					StartCoroutine (DownloadAssetList (_localDataPath));
				} else {
					// With no saved manifest, every server asset is queued without comparison.
					_downloadUrl = new List<AssetInfo>(_lastestAsset);
					isGetAssetList = true;
					Request();
				}
			} else if (_www.url.Equals (_localDataPath)) {
				ParseAssetList (_www.text,true);
				GetChangeAssetUrl();
				GC.Collect();
				isGetAssetList = true;
			}			

		} else if (_www.error != null) {
			_www.Dispose ();
			if(File.Exists(_localDataPath)) {
				Debug.Log("complete asset");
				_localDataPath = "file:///" + _localDataPath;
				StartCoroutine (DownloadAssetList (_localDataPath));
			}
			else{
			NotifyText.text = "Your internet connection has trouble, please check and try again";
			StartCoroutine(CheckInternetConnection(2));}
			yield break;
		}
	}
	private List<AssetInfo> _downloadUrl;
	private int totalFile;
	private int _countResponse;
	/// <summary>
	/// An asset is queued when no local entry has the same key and URL, or when one does but with a
	/// different version; a match on key, URL and version keeps the existing file.
	/// </summary>
	private void GetChangeAssetUrl()
	{
		this._downloadUrl = new List<AssetInfo>();
		for (int i = 0; i < _lastestAsset.Count; i++) {
			AssetInfo _checkinfo = _lastestAsset[i];
			bool _isContain = false;
			for (int j = 0; j < _localAsset.Count; j++)
			{
				AssetInfo _checkLocalInfo = _localAsset[j];
				if(_checkinfo.key.Equals(_checkLocalInfo.key) && _checkinfo.url.Equals(_checkLocalInfo.url))
				{
					_isContain = true;
					if(!_checkinfo.version.Equals(_checkLocalInfo.version))
					{
						// Example: with assetHost "H/" and URL "H/assets/img/a.png", file_path is
						// "/img/a.png".
						var file_path = _checkinfo.url.Replace(assetHost + masterkey, String.Empty);
						var full_file_path = Application.persistentDataPath + "/" + masterkey + "/" +file_path;
						// The old file is deleted because DownloadAsset only writes a file that
						// does not exist yet.
						if (File.Exists(full_file_path))
						{
							File.Delete(full_file_path);
						}
						this._downloadUrl.Add(_checkinfo);
					}
					break;
				}
			}
			if(!_isContain)
			{
				this._downloadUrl.Add(_checkinfo);
			}
		}
		Request();
	}


	private List<AssetInfo> _localAsset = new List<AssetInfo>();
	/// <summary>
	/// A server manifest also supplies "host" and resets the "assets" node of localAssetList to an
	/// empty dictionary, while a local manifest replaces localAssetList entirely.
	/// </summary>
	private void ParseAssetList(string json, bool isLocal)
	{
		System.Object obj = String.Empty;
		Dictionary<string, System.Object> dict = Json.Deserialize(json) as Dictionary<string, System.Object>;

		if (isLocal)
		{
			localAssetList = dict;
		}
		else if (localAssetList == null)
			localAssetList = new Dictionary<string,object>();

		if (!isLocal) {
			host = dict ["host"].ToString ();
			assetHost = host;
			localAssetList [masterkey] = new Dictionary<string, object> ();
		} 

		if(!Directory.Exists(Application.persistentDataPath + masterkey))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/" + masterkey);
		}

		Dictionary<string, System.Object> localAssetData = null;
		if(!isLocal)
			localAssetData = localAssetList [masterkey] as Dictionary<string, System.Object>;

		if (dict.TryGetValue (masterkey, out obj)) {
			Dictionary<string, System.Object> _data = obj as Dictionary<string, System.Object>;
			foreach (KeyValuePair<string, System.Object> _subData in _data) {
				if (!Directory.Exists (Application.persistentDataPath + "/" + masterkey + "/" + _subData.Key)) {
					Directory.CreateDirectory (Application.persistentDataPath + "/" + masterkey + "/" + _subData.Key);
				}

				// MiniJSON returns List<object> for arrays, so keys whose value is not an array
				// are skipped, though their folder is still created.
				if(_subData.Value.GetType() == typeof(List<System.Object>))
				{
					if(!isLocal && !localAssetData.ContainsKey(_subData.Key))
						localAssetData[_subData.Key] = new List<System.Object>();

					InitAssetList(_data,masterkey, _subData.Key,isLocal);
				}
			}
		}
	}

	private void InitAssetList(Dictionary<string, System.Object> chapterData, string parentkey, string key, bool isLocal)
	{
		System.Object obj;
		if (chapterData.TryGetValue (key, out obj)) {
			IList _lists = obj as IList;

			for (int i = 0; i < _lists.Count; i++) {
				Dictionary<string, System.Object> _childItem = _lists [i] as Dictionary<string, System.Object>;
			    // Server URLs are built as host + "assets/" + key + "/" + url, so host "H/", key
			    // "img" and url "a.png" give "H/assets/img/a.png"; saved URLs are already full, so
			    // their host + "assets" prefix is swapped for the current assetHost.
			    var fullUrl = !isLocal ? assetHost+ parentkey+"/"+key+"/" +_childItem["url"] : assetHost +masterkey + _childItem["url"].ToString().Replace(host + masterkey, String.Empty); 
				// Convert.ToInt16 throws if ver is not a whole number within the Int16 range.
				var _asst = new AssetInfo(parentkey,key, System.Convert.ToInt16(_childItem["ver"].ToString()),fullUrl);
				if(!isLocal)
				_lastestAsset.Add(_asst);
				else
				_localAsset.Add(_asst);	
			}
		}
	}



	void Request()
	{
		if(_downloadUrl.Count == 0)
		{
			Debug.Log("complete ne");
			NotifyText.text = "Checking completed, load game now";
		}
		else{
			// totalFile is fixed by the first non-empty queue, so a resumed download still counts
			// its percentage against the original total.
			if (totalFile == 0) {
				totalFile = _downloadUrl.Count;

			}
			NotifyText.text = "Downloading require asset...";
			LoadingBarContainer.gameObject.SetActive(true);
			CallDownLoadAsset();
			
			StartCoroutine(CheckingNetworkDuringDownload(2));

		}
	}

	void CallDownLoadAsset()
	{
		bool isGetAsset = false;
		AssetInfo _asstinfo = null;
		// Entries are popped from the front until one has a non-empty URL; only one download runs
		// at a time, and each starts the next when it finishes.
		while(!isGetAsset)
		{
			_asstinfo = _downloadUrl[0];
			_downloadUrl.RemoveAt(0);

			if(_asstinfo.url.Length > 0)
			{
				isGetAsset = true;
				StartCoroutine (DownloadAsset(_asstinfo));
				break;
			}
		}
	}

	float current;
	float target;

	IEnumerator DownloadAsset(AssetInfo assetinfo)
	{
		WWW _data = new WWW(assetinfo.url);
		yield return _data;
		if(_data.error == null && _data.isDone)
		{
			//Navigate keys
			if(localAssetList == null)
			{
				localAssetList = new Dictionary<string, object>();
			}
			string assetKey = string.Empty;
			Dictionary<string, System.Object> localData = localAssetList;
			var keys =  assetinfo.parentKey.Split(new char[]{'/'});
			for (int j = 0; j < keys.Length; j++)
			{
				assetKey = keys[j];
				// parentKey is walked as a slash-separated path; "assets" resolves to
				// localAssetList["assets"], which must already be a dictionary.
				localData = localData[assetKey] as Dictionary<string, System.Object>;
			}
			if(!localData.ContainsKey(assetinfo.key))
			{
				localData[assetinfo.key] = new List<Dictionary<string,object>>();
			}
			var assetList = localData[assetinfo.key] as IList;
			bool _isNew = true;
			for (int i = 0; i < assetList.Count; i++)
			{
				var assetData = assetList[i] as Dictionary<string, System.Object>;
				// An entry with the same URL gets the new version; otherwise a new {ver, url}
				// entry is appended.
				if(assetData["url"].Equals(assetinfo.url))
				{
					assetData["ver"] = assetinfo.version;
					_isNew = false;
					break;
				}
			}

			if(_isNew)
			{
				var newData = new Dictionary<string, System.Object>();
				newData.Add("ver",assetinfo.version);
				newData.Add("url",assetinfo.url);
				assetList.Add(newData);
			}

			// Removing assetHost leaves "assets/key/file", so the file lands in the folder
			// ParseAssetList created.
			var file_path = _data.url.Replace(assetHost, String.Empty);
			var full_file_path = Application.persistentDataPath + "/" +file_path;
			if (!File.Exists (full_file_path)) {
				WriteToFile(full_file_path, _data.bytes);
			}
			_countResponse++;
			// Integer division: 1 of 3 files gives 33%, while target becomes about 0.333 for the
			// bar animation.
			PercentLabel.text = _countResponse*100 / totalFile + "%";
			target = (float)_countResponse/totalFile;
			var datafile = Application.persistentDataPath + (isDemo ? "/data.txt" : "/devdata.txt");
			// Saving after every file means an interrupted run keeps its progress, and the next
			// check skips finished assets.
			File.WriteAllText(datafile, Json.Serialize(localAssetList));
			if(_downloadUrl.Count > 0)
			{
				CallDownLoadAsset();
			}

			_data.Dispose();

			yield break;			
		}
		else if(_downloadUrl.Count > 0)
		{
			CallDownLoadAsset();
		}
	}


	void FixedUpdate ()
	{
		// current climbs 0.01 per fixed step toward target, and the sprite number counts down from
		// 80: current 0.5 gives "preloader_bar0040", 0.9 gives offset 8, padded to "08", and 1
		// would give 0, raised to 1.
		if (current <= 1 && current < target ) {
			current += 0.01f;
			int offset = 80 - (int)(current * 80);
			offset = offset > 0 ? offset : 1;
			var fixOffset = offset  > 9 ? offset.ToString() : "0"+offset.ToString();
			LoadingBar.spriteName = "preloader_bar00" + fixOffset;

			if (current >= 1) {
				NotifyText.text = "Download completed, load game now ";
				Debug.Log("Update complete");
			}
		}

	}

	IEnumerator CheckingNetworkDuringDownload(int delay)
	{
		yield return new WaitForSeconds(delay);
		StartCoroutine(CheckNetWorkDownload(delay));
	}

	IEnumerator CheckNetWorkDownload(int delay)
	{
		_www = new WWW("http://google.com");
		yield return _www;
		// While the probe succeeds it schedules itself again; on failure
		// CheckInternetConnection(0) probes, and once online CallTestInternet resumes through the
		// isGetAssetList branch.
		if(_www.error == null && _www.isDone)
		{
			StartCoroutine(CheckingNetworkDuringDownload(delay));
		}
		else
		{
			NotifyText.text = "Please check your internet connection to continue your download";
			StartCoroutine(CheckInternetConnection(0));

		}
		_www.Dispose ();
		yield break;
	}

	void WriteToFile(string path, byte[] bytes)
	{
		File.WriteAllBytes (path, bytes);
	}
}
