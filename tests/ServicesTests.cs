using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>Jobs 14 and 15: ads (ShowAds), the promotion video, push messages and remote settings
/// (ServiceControl), and the objects that survive scene loads.</summary>
public class ServicesTests : EngineTest
{
    // EngineTest's reset skips readonly statics such as this list.
    public ServicesTests() { AppsFlyer.trackedEvents.Clear(); }

    static ShowAds NewShowAds()
    {
        var ads = new GameObject("ShowAds").AddComponent<ShowAds>();
        Frames(2); // Start sets up the SDKs; the ads load a frame later
        return ads;
    }

    /// <summary>A promotion whose video is a local file holding the single byte id.</summary>
    AdsInfor Promotion(int id)
    {
        // The file URI is the download address and the file's one byte tells tests which video was
        // cached or played; the game link ends in the same id.
        string video = Path.Combine(DataPath, "promo" + id + ".mp4");
        File.WriteAllBytes(video, new[] { (byte)id });
        return new AdsInfor(id, new Uri(video).AbsoluteUri, "http://127.0.0.1/game" + id, "Game " + id);
    }

    ServiceControl NewServiceControl(int id)
    {
        var go = new GameObject("ServiceControl");
        go.AddComponent<VideoPlayer>();
        var services = go.AddComponent<ServiceControl>();
        services.input = Promotion(id);
        services.tv = new GameObject("tv");
        services.obcrossinstall = new GameObject("crossinstall");
        services.txtShowName = new GameObject("name").AddComponent<Text>();
        Assert.NotNull(ServiceControl.Instance); // as another script may ask before this Start
        // One frame runs Start, which the later tests show begins the promotion download and the
        // remote-settings fetch.
        Frames(1);
        return services;
    }

    /// <summary>
    /// The path where the tests expect ServiceControl to cache the video with the given id.
    /// </summary>
    string Cache(int id) { return Path.Combine(DataPath, "cache" + id + ".mp4"); }

    /// <summary>
    /// Counts the log lines that begin with start, holding the log's lock while enumerating.
    /// </summary>
    static int Logged(string start) { lock (Engine.Log) return Engine.Log.Count(line => line.StartsWith(start)); }

    /// <summary>RunUntil with room for work on the thread pool, which may wait a second for a thread.</summary>
    [Fact]
    public void InterstitialShowsOncePerTimeradAndOnResume()
    {
        // With a 30 s cooldown, nothing is shown within 30 s of launch. After 30 s a resume shows
        // one; 29 s later a request is refused, and one more second (30 s in all) lets the next
        // one through.
        GlobalVariable.timerad = 30;
        ShowAds ads = NewShowAds();
        ads.ShowInterstitial(); // within 30 s of launch
        Assert.Empty(AppsFlyer.trackedEvents);
        Frames(1, 30f);
        Engine.ApplicationPause(false);
        Assert.Contains("ad_watched_monetized_admob", AppsFlyer.trackedEvents);
        AppsFlyer.trackedEvents.Clear();
        Frames(1, 29f); // the next ad has loaded, the cooldown is not over
        ads.ShowInterstitial();
        Assert.Empty(AppsFlyer.trackedEvents);
        Frames(1, 1f);
        ads.ShowInterstitial();
        Assert.Contains("ad_watched_monetized_admob", AppsFlyer.trackedEvents);
    }

    [Fact]
    public void RemoveAdsStopsInterstitials()
    {
        // Set before ShowAds starts, the flag stops both the direct request and the resume from
        // showing anything, even 60 s on.
        PlayerPrefs.SetInt("RemoveAds", 1);
        ShowAds ads = NewShowAds();
        Frames(1, 60f);
        ads.ShowInterstitial();
        Engine.ApplicationPause(false);
        Assert.Empty(AppsFlyer.trackedEvents);
    }

    [Fact]
    public void RewardedAdRewardsFromAdMobThenFromIronSourceWhileAdMobReloads()
    {
        ShowAds ads = NewShowAds();
        int rewards = 0;
        var onSuccess = new UnityEvent();
        onSuccess.AddListener(() => rewards++);
        // The first reward goes through AdMob's handler; the second, asked for before AdMob's next
        // ad has loaded, still pays but adds no AdMob log line.
        ads.ShowAd(onSuccess);
        Assert.Equal(1, rewards);
        Assert.Equal(1, Logged("HandleRewardBasedVideoRewarded"));
        ads.ShowAd(onSuccess); // AdMob's next ad loads a frame later
        Assert.Equal(2, rewards);
        Assert.Equal(1, Logged("HandleRewardBasedVideoRewarded"));
    }

    [Fact]
    public void PromotionVideoIsCachedReusedAndReplaced()
    {
        ServiceControl services = NewServiceControl(7);
        // The adsInfor preference is written once the download has finished, and the cache then
        // holds byte 7.
        Assert.True(RunUntil(() => PlayerPrefs.GetString("adsInfor") != ""));
        Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(Cache(7)));

        services.HideAds(); // same ID: no new download
        Frames(2);
        // Hiding with the same ID reuses the cache, so "Downloading!" is still logged only once.
        Assert.Equal(1, Logged("Downloading!"));

        services.input = Promotion(8);
        // A new ID downloads its video, deletes the old cache file and records ID 8.
        services.HideAds();
        Assert.True(RunUntil(() => File.Exists(Cache(8))));
        Assert.False(File.Exists(Cache(7)));
        Assert.Equal(8, JsonUtility.FromJson<AdsInfor>(PlayerPrefs.GetString("adsInfor")).ID);

        // A video that can't be fetched is neither cached nor recorded.
        services.input = new AdsInfor(9, new Uri(Path.Combine(DataPath, "none.mp4")).AbsoluteUri, "http://127.0.0.1/game9", "Game 9");
        services.HideAds();
        // The 300 frames give the failed fetch time to run; no cache appears and ID 8 stays
        // recorded.
        Assert.False(RunUntil(() => File.Exists(Cache(9)), 300));
        Assert.Equal(8, JsonUtility.FromJson<AdsInfor>(PlayerPrefs.GetString("adsInfor")).ID);

        // ClearCache empties the recorded promotion.
        services.ClearCache();
        Assert.False(PlayerPrefs.GetString("adsInfor") != "");
    }

    [Fact]
    public void PromotionPlaysTheCachedVideoAndItsLinkNeedsTheInternet()
    {
        ServiceControl services = NewServiceControl(7);
        Assert.True(RunUntil(() => PlayerPrefs.GetString("adsInfor") != ""));
        services.tv.SetActive(false);
        // Showing plays the cached file, byte 7, and turns the tv object back on.
        services.ShowAds();
        VideoPlayer player = services.GetComponent<VideoPlayer>();
        Assert.True(player.isPlaying);
        Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(player.url));
        Assert.True(services.tv.activeSelf);

        // Offline, the link only shows a message and opens nothing; online, it opens the
        // promotion's link once and hides the tv.
        Application.internetReachability = NetworkReachability.NotReachable;
        services.LoadLinkGame();
        Assert.Equal("Connect Internet!", services.txtShowName.text);
        Assert.Empty(Engine.OpenedURLs);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        services.LoadLinkGame();
        Assert.Equal(new[] { "http://127.0.0.1/game7" }, Engine.OpenedURLs);
        Assert.False(services.tv.activeSelf);
    }

    [Fact]
    public void RemoteAddurationSetsTimeradAndMessagesAreLogged()
    {
        // The remote value 45 for adduration reaches GlobalVariable.timerad once the fetch is
        // done. Messaging subscribes to the beattiles topic, and messages and tokens sent to it
        // are logged at once.
        FirebaseRemoteConfig.ServerValues = new Dictionary<string, string> { { "adduration", "45" } };
        NewServiceControl(0);
        Assert.True(RunUntil(() => GlobalVariable.timerad == 45));
        Assert.True(RunUntil(() => Logged("Firebase Messaging Initialized") > 0));
        Assert.Contains("beattiles", FirebaseMessaging.Topics);

        FirebaseMessaging.Send(new FirebaseMessage { Notification = new FirebaseNotification { Title = "New song" } });
        FirebaseMessaging.SendToken("token1");
        Assert.True(Logged("title: New song") > 0);
        Assert.True(Logged("Received Registration Token: token1") > 0);
    }

    [Fact]
    public void FirstInstancesSurviveSceneLoadsAndLaterOnesDestroyThemselves()
    {
        ShowAds ads = NewShowAds(), ads2 = NewShowAds();
        ServiceControl services = NewServiceControl(0), services2 = NewServiceControl(0);
        var main = new GameObject("MainGameController").AddComponent<MainGameController>();
        var main2 = new GameObject("MainGameController").AddComponent<MainGameController>();
        Frames(1);
        // The second copy of each component destroys itself within a frame, which Unity's object
        // comparison shows as false.
        Assert.False(ads2 || services2 || main2);

        Engine.RegisterScene("Menu", () => new GameObject("ShowAds").AddComponent<ShowAds>());
        // Loading Menu, whose scene makes a new ShowAds, leaves the first instances alive, and two
        // rewarded ads then pay twice.
        SceneManager.LoadScene("Menu");
        Frames(2);
        Assert.True(ads && services && main);
        int rewards = 0;
        var onSuccess = new UnityEvent();
        onSuccess.AddListener(() => rewards++);
        ads.ShowAd(onSuccess); // a copy hooked to the rewarded ads would throw here
        ads.ShowAd(onSuccess); // and here, through IronSource
        Assert.Equal(2, rewards);
    }
}
