// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): an ad unit loads a frame after
// LoadAd, and a shown ad opens, (rewarded) rewards and closes; a shown ad is used up until the next
// load. Ad network consents and mediation extras are only taken.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type = "reward";
        public double Amount = 1;
    }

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

        /// <summary>Finishes a load on the next frame of the engine stand-in.</summary>
        internal static void NextFrame(Action action)
        {
            Action tick = null;
            tick = () =>
            {
                Engine.frameTickers.Remove(tick);
                action();
            };
            Engine.frameTickers.Add(tick);
        }
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded = (sender, args) => { };
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad = (sender, args) => { };
        public event EventHandler<EventArgs> OnAdClosed = (sender, args) => { };

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            MobileAds.NextFrame(() =>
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
            OnAdClosed(this, EventArgs.Empty);
        }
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
            MobileAds.NextFrame(() =>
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
