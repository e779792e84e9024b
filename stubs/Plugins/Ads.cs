// Stand-in for the Google Mobile Ad plug-in (GoogleMobileAd, GoogleMobileAdBanner, GADBannerSize):
// plain, for running the game's scripts headless. Nothing is shown; a rewarded video is always
// ready and reports itself watched at once; an interstitial is ready once loaded.
using System;
using UnityEngine;

public enum GADBannerSize
{
    Banner
}

public class GoogleMobileAdBanner
{
}

public static class GoogleMobileAd
{
    static bool interstitialReady;

    public static event Action OnRewardedVideoLoaded;
    public static event Action<string, int> OnRewarded;
    public static event Action OnInterstitialLoaded;

    public static bool IsRewardedVideoReady { get { return true; } }
    public static bool IsInterstitialReady { get { return interstitialReady; } }

    public static void Init()
    {
    }

    public static void AddTestDevice(string deviceId)
    {
    }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        return new GoogleMobileAdBanner();
    }

    public static void LoadRewardedVideo()
    {
        OnRewardedVideoLoaded?.Invoke();
    }

    public static void ShowRewardedVideo()
    {
        Console.WriteLine("[ads] rewarded video watched");
        OnRewarded?.Invoke("reward", 1);
    }

    public static void LoadInterstitialAd()
    {
        interstitialReady = true;
        OnInterstitialLoaded?.Invoke();
    }

    public static void ShowInterstitialAd()
    {
        Console.WriteLine("[ads] interstitial shown");
        interstitialReady = false;
    }
}
