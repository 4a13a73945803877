// Stand-in for the IronSource SDK: after init, an interstitial is ready a frame after
// loadInterstitial, and a rewarded video is always available; showing one raises its events
// (opened, started, ended, rewarded, closed) as the SDK does.
using System;
using UnityEngine;

public class IronSourcePlacement { }

public class IronSourceError { }

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

public class IronSourceConfig
{
    public static readonly IronSourceConfig Instance = new IronSourceConfig();
    public void setClientSideCallbacks(bool status) { }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent = () => { };
    public static event Action onRewardedVideoAdClosedEvent = () => { };
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent = available => { };
    public static event Action onRewardedVideoAdStartedEvent = () => { };
    public static event Action onRewardedVideoAdEndedEvent = () => { };
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent = placement => { };
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent = error => { };

    internal static void RewardedVideoShown()
    {
        onRewardedVideoAdOpenedEvent();
        onRewardedVideoAdStartedEvent();
        onRewardedVideoAdEndedEvent();
        onRewardedVideoAdRewardedEvent(new IronSourcePlacement());
        onRewardedVideoAdClosedEvent();
    }

    internal static void RewardedVideoShowFailed() { onRewardedVideoAdShowFailedEvent(new IronSourceError()); }
}

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();
    bool initialized, interstitialReady;

    public static string unityVersion() { return "stand-in"; }

    public void onApplicationPause(bool isPaused) { }
    public void setConsent(bool consent) { }
    public string getAdvertiserId() { return ""; }
    public void validateIntegration() { }

    public void init(string appKey, params string[] adUnits)
    {
        initialized = true;
    }

    public void loadInterstitial()
    {
        if (initialized) new AsyncOperation(1, () => interstitialReady = true);
    }

    public bool isInterstitialReady() { return interstitialReady; }

    public void showInterstitial() { interstitialReady = false; }

    public void showRewardedVideo()
    {
        if (initialized) IronSourceEvents.RewardedVideoShown();
        else IronSourceEvents.RewardedVideoShowFailed();
    }
}
