// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api) and its Vungle, UnityAds and AppLovin
// mediation classes: an ad loads a frame after LoadAd; a shown ad is used up until the next load, and
// a shown rewarded ad opens, starts, rewards and closes. Consents and mediation extras are only taken.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs { }

    public abstract class MediationExtras
    {
        public void SetAllPlacements(string[] placements) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddMediationExtras(MediationExtras extras) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public static class MobileAds
    {
        public static void SetiOSAppPauseOnBackground(bool pause) { }
        public static void Initialize(string appId) { }
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded = (sender, args) => { };
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = (sender, args) => { };

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            new AsyncOperation(1, () =>
            {
                loaded = true;
                OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show() { loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        bool loaded;
        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded = (sender, args) => { };
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = (sender, args) => { };
        public event EventHandler<EventArgs> OnAdOpening = (sender, args) => { };
        public event EventHandler<EventArgs> OnAdStarted = (sender, args) => { };
        public event EventHandler<Reward> OnAdRewarded = (sender, args) => { };
        public event EventHandler<EventArgs> OnAdClosed = (sender, args) => { };
        public event EventHandler<EventArgs> OnAdLeavingApplication = (sender, args) => { };

        public void LoadAd(AdRequest request, string adUnitId)
        {
            new AsyncOperation(1, () =>
            {
                loaded = true;
                OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening(this, EventArgs.Empty);
            OnAdStarted(this, EventArgs.Empty);
            OnAdRewarded(this, new Reward());
            OnAdClosed(this, EventArgs.Empty);
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
    public enum VungleConsent { ACCEPTED, DENIED }

    public static class Vungle
    {
        public static void UpdateConsentStatus(VungleConsent consent, string consentMessageVersion) { }
    }

    public class VungleInterstitialMediationExtras : MediationExtras { }

    public class VungleRewardedVideoMediationExtras : MediationExtras { }
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
    public static class UnityAds
    {
        public static void SetGDPRConsentMetaData(bool consent) { }
    }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    public static class AppLovin
    {
        public static void SetHasUserConsent(bool consent) { }
        public static void Initialize() { }
    }
}
