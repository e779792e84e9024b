// Stand-in for the Unity engine (which can't be had here): WWW, asset bundles, Resources, scenes and the
// coroutine wait objects. Plain, for running the game's scripts headless.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    // Does its request at once, synchronously, in the constructor, so isDone is true right away. Hosts listed in
    // the environment variable GAME_HOSTS ("host[:port]=address[:port];...") are reached at the mapped address.
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseCookies = false })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };
        AssetBundle bundle;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://")) bytes = File.ReadAllBytes(url.Substring(7));
                else
                {
                    HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Map(url));
                    if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                    request.Headers.ConnectionClose = true;
                    using (HttpResponseMessage response = http.Send(request))
                    {
                        bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                bytes = new byte[0];
            }
            text = Encoding.UTF8.GetString(bytes);
        }

        public string url { get; private set; }
        public string text { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public Texture2D texture { get { return new Texture2D(); } }
        public AssetBundle assetBundle { get { return error != null ? null : bundle ?? (bundle = new AssetBundle()); } }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public void Dispose() { }

        // The address a request goes to: the URL, or its GAME_HOSTS mapping.
        static Uri Map(string url)
        {
            UriBuilder uri = new UriBuilder(url);
            foreach (string entry in (Environment.GetEnvironmentVariable("GAME_HOSTS") ?? "").Split(';'))
            {
                string[] kv = entry.Split('=');
                if (kv.Length != 2 || (kv[0].Trim() != uri.Host && kv[0].Trim() != uri.Host + ":" + uri.Port)) continue;
                string[] to = kv[1].Trim().Split(':');
                uri.Host = to[0];
                if (to.Length > 1) uri.Port = int.Parse(to[1]);
                break;
            }
            return uri.Uri;
        }
    }

    public class AssetBundle : Object
    {
        // The bundles hold one clip each: here a blank prefab carrying a GAF clip set up from a blank animation
        // asset that carries the asset's name.
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name) }; }
        public Object LoadAsset(string name)
        {
            GameObject prefab = UnityHost.NewPrefab(name);
            prefab.AddComponent<GAF.Core.GAFMovieClip>().initialize(new GAF.Assets.GAFAnimationAsset { name = name });
            return prefab;
        }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        // Answers from the asset table the host fills (UnityHost.Assets); the asset itself, as Unity does.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (UnityHost.Assets.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            Debug.Log("Resources.Load: no asset at " + path);
            return null;
        }
        public static void UnloadUnusedAssets() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Asks the host (UnityHost.SceneLoader) to stand the scene up again, at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) { UnityHost.LoadScene(sceneBuildIndex); }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode) { }
        public static bool IsReady(string placementId) { return true; }
        // The video is reported watched at once.
        public static void Show(string placementId, ShowOptions showOptions) { showOptions?.resultCallback?.Invoke(ShowResult.Finished); }
        public static bool isShowing { get { return false; } }
    }
}
