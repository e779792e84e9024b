/*
 * Runs two ad networks, Unity Ads and the GoogleMobileAd wrapper. Awake stores the singleton,
 * initializes both networks, hooks the reward and interstitial events, and starts loading a
 * rewarded video. Rewarded requests try the Google video first and fall back to Unity Ads. Either
 * path reports success through the static onRewardVideoCompleted delegate, which game code
 * subscribes to.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; other scripts reach the manager through it.
    /// </summary>
    static public AdsManager api;
    public bool testDevice;
    GoogleMobileAdBanner banner;

    public delegate void rewardVideoCompleted ();
    /// <summary>
    /// Null-checked before each call, since there may be no subscriber.
    /// </summary>
    static public rewardVideoCompleted onRewardVideoCompleted;

    [SerializeField]
	string iosGameId= "YOUR_UNITY_ADS_GAME_ID";
    [SerializeField]
	string androidGameId = "YOUR_UNITY_ADS_GAME_ID";

    public TextAnchor bannerTextAnchor = TextAnchor.LowerCenter;

    void Awake()
    {
        api = this;
		Advertisement.Initialize(androidGameId,testDevice);

        GoogleMobileAd.Init();
        if(testDevice)
        {
            GoogleMobileAd.AddTestDevice(SystemInfo.deviceUniqueIdentifier);
        }

        GoogleMobileAd.OnRewardedVideoLoaded+= HandleOnRewardedVideoLoaded;
        // The gift type and quantity are ignored; a Google reward is treated like a finished Unity
        // ad.
        GoogleMobileAd.OnRewarded += HandleOnRewardedVideoAdClosed;
        // Each loaded interstitial is shown at once by this handler.
        GoogleMobileAd.OnInterstitialLoaded += OnInterstisialsLoaded;
        GoogleMobileAd.LoadRewardedVideo();
    }

    void OnInterstisialsLoaded()
    {
        GoogleMobileAd.ShowInterstitialAd();
    }

    void HandleOnRewardedVideoAdClosed(string giftType, int qty)
    {
        if(onRewardVideoCompleted!=null)
        {
            onRewardVideoCompleted();
        }
    }

    void HandleOnRewardedVideoLoaded()
    {
    }

    public void ShowBanner()
    {
        banner = GoogleMobileAd.CreateAdBanner(bannerTextAnchor,GADBannerSize.Banner);
    }


	public void ShowInterstitialAd()
	{
        Debug.Log("show intertitital ads");
        if (GoogleMobileAd.IsInterstitialReady)
        {
            GoogleMobileAd.ShowInterstitialAd();
            // Loading right after showing keeps the next interstitial queued. When none is ready,
            // only a load is requested, and the loaded handler shows it later.
            GoogleMobileAd.LoadInterstitialAd();
        }
        else
        {
            GoogleMobileAd.LoadInterstitialAd();
        }
    }

    public void ShowRewardedVideo()
    {
        if (GoogleMobileAd.IsRewardedVideoReady)
        {
            GoogleMobileAd.ShowRewardedVideo();
        }
        else
        {
            // An empty zone is turned into null inside ShowAd before Unity Ads is queried.
            ShowAd(string.Empty);
        }
    }

    void ShowAd(string zone = "")
    {
        if(string.Equals(zone, string.Empty))
        {
            zone = null;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallbackhandler;

        // If Unity Ads is not ready either, nothing is shown and no callback fires.
        if (Advertisement.IsReady(zone))
        {
            Advertisement.Show(zone, options);
        }
    }

    void AdCallbackhandler (ShowResult result)
    {
        switch (result)
        {
            // Only Finished grants the reward; Skipped and Failed just log.
            case ShowResult.Finished:
                if(onRewardVideoCompleted!=null)
                {
                    onRewardVideoCompleted();
                }
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                break;
            case ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");
                break;
        }
    }


    /// <summary>
    /// Freezes game time while a Unity ad plays, then restores the saved scale. The one-frame yield
    /// gives the ad time to start before isShowing is polled.
    /// </summary>
    IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        yield return null;

        while (Advertisement.isShowing)
            yield return null;

        Time.timeScale = currentTimeScale;
    }
}
