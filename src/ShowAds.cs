/*
 * Manages a persistent ad singleton. Awake reads the remove-ads flag, starts the interstitial
 * cooldown clock and starts the Facebook SDK. Start sets up AdMob with its mediation partners and
 * IronSource, then loads an interstitial and a rewarded video. ShowAd shows an AdMob rewarded
 * video when one is loaded and otherwise falls back to IronSource. A reward from either network
 * invokes the UnityEvent passed in most recently. ShowInterstitial is rate-limited by
 * GlobalVariable.timerad and is also tried on app resume.
 */
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using Facebook.Unity;
using GoogleMobileAds.Api.Mediation.Vungle;
using GoogleMobileAds.Api.Mediation.UnityAds;
using GoogleMobileAds.Api.Mediation.AppLovin;
public class ShowAds : MonoBehaviour
{
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    static ShowAds mInstance = null;
    /// <summary>
    /// Sets the moment the cooldown counts from; passing Time.time holds back the next interstitial
    /// for a full timerad.
    /// </summary>
    public void settimeshowad(float time){
        timecallshowinter =time;
    }





    public static ShowAds Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType<ShowAds>();
			}
			return mInstance;
		}
	}
    public bool isremoveads = false;
    void Awake()
    {
        // The duplicate check runs in Awake, so a later copy is destroyed before it starts any
        // SDK.
        if(mInstance && mInstance != this)
        {
            Destroy(this.gameObject);
            return;
        }else{
            mInstance = this;
        }
        // A stored 1 turns off interstitial loading and showing; rewarded videos are not affected.
        isremoveads = PlayerPrefs.GetInt("RemoveAds",0) ==1;
         DontDestroyOnLoad(this.gameObject);
         // Because the cooldown starts here, no interstitial shows during the first timerad
         // seconds: with timerad 30 and Awake at 0.5, calls before 30.5 return early.
         timecallshowinter = Time.time;

		// Starts the Facebook SDK on first launch; if it is already initialized, only the app
		// activation is reported.
		if (!FB.IsInitialized) {
			FB.Init(OnInitComplete, OnHideUnity);
		}
		else {
			FB.ActivateApp();
		}
    }
    
    /// <summary>
    /// Passes the pause state to IronSource, and on resume tries an interstitial, which is still
    /// subject to the cooldown.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
		IronSource.Agent.onApplicationPause(isPaused);
        if(!isPaused)
            ShowInterstitial();
    }
    private void OnInitComplete()
	{
	}
   
	private void OnHideUnity(bool isGameShown)
	{
		Debug.Log("OnHideUnity");
	}
    /// <summary>
    /// Partner consent and init are set before MobileAds.Initialize, then the first interstitial
    /// and rewarded video are requested.
    /// </summary>
    public void SetAdmobGoogle(){
		AppLovin.SetHasUserConsent(true);
        AppLovin.Initialize();

		Vungle.UpdateConsentStatus(VungleConsent.ACCEPTED, "1.0.0");

		UnityAds.SetGDPRConsentMetaData(true);
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.SetiOSAppPauseOnBackground(true);
        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appId);

        RequestInterstitialAdmob();

        RequestRewardVideoAdsAdmob();
    }
    public void setupIronc(){
        IronSource.Agent.setConsent(true);
		IronSourceConfig.Instance.setClientSideCallbacks(true);

		string id = IronSource.Agent.getAdvertiserId();
		Debug.Log("unity-script: IronSource.Agent.getAdvertiserId : " + id);
		
		Debug.Log("unity-script: IronSource.Agent.validateIntegration");
		IronSource.Agent.validateIntegration();

		Debug.Log("unity-script: unity version" + IronSource.unityVersion());

		// SDK init
		Debug.Log("unity-script: IronSource.Agent.init");
		// Registers both ad units with IronSource; the rewarded events that follow report into the
		// same success callback as AdMob.
		IronSource.Agent.init ("YOUR_IRONSOURCE_APP_KEY",IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);

		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        
        RequestInterstitialIronc();
    }
    // Use this for initialization
    void Start()
    {
        // AdMob is set up before IronSource, so interstitial exists when the first
        // ShowInterstitial from Start-time code runs.
        SetAdmobGoogle();
        setupIronc();
    }
    void Update(){
        
    }
    public void RequestInterstitialIronc(){
        if(isremoveads) return;
        IronSource.Agent.loadInterstitial();
    }
    /// <summary>
    /// Each call creates a fresh InterstitialAd for the GlobalVariable.interadmob unit and attaches
    /// the handlers to that new object.
    /// </summary>
    public void RequestInterstitialAdmob(){
        if(isremoveads) return;
        VungleInterstitialMediationExtras extras = new VungleInterstitialMediationExtras();
		extras.SetAllPlacements(new string[] { "" });

        AdRequest request = new AdRequest.Builder().AddMediationExtras(extras).Build();

        interstitial = new InterstitialAd(GlobalVariable.interadmob);

        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;

        interstitial.LoadAd(request);
    }

    /// <summary>
    /// RewardBasedVideoAd.Instance is one shared object, so this flag makes sure handlers are
    /// attached once; repeated requests would otherwise stack handlers and fire the reward several
    /// times.
    /// </summary>
    bool rewardBasedEventHandlersSet = false;
    public void RequestRewardVideoAdsAdmob()
    {
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        if (!rewardBasedEventHandlersSet)
        {
            rewardBasedEventHandlersSet = true;
            rewardBasedVideo.OnAdClosed += HandleAdCloseVideoRewarded;
            rewardBasedVideo.OnAdFailedToLoad += HandleAdFailedToLoadVideoRewarded;
            rewardBasedVideo.OnAdLeavingApplication += HandleAdLeavingApplicationVideoRewarded;
            rewardBasedVideo.OnAdLoaded += HandleAdLoadedVideoRewarded;
            rewardBasedVideo.OnAdOpening += HandleAdOpeningVideoRewarded;
            rewardBasedVideo.OnAdStarted += HandleAdStartedVideoRewarded;
            rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        }
        VungleRewardedVideoMediationExtras extras = new VungleRewardedVideoMediationExtras();
		extras.SetAllPlacements(new string[] { "" });

        AdRequest request = new AdRequest.Builder().AddMediationExtras(extras).Build();

        rewardBasedVideo.LoadAd(request, GlobalVariable.rewardedvideo);
    }

    private void HandleAdFailedToLoadVideoRewarded(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log(e.Message + " HandleAdFailedToLoadVideoRewarded " + sender.ToString());
    }

    private void HandleAdOpeningVideoRewarded(object sender, System.EventArgs e)
    {
        Debug.Log("HandleAdOpeningVideoRewarded");
    }

    private void HandleAdStartedVideoRewarded(object sender, System.EventArgs e)
    {
        Debug.Log("HandleAdStartedVideoRewarded");
    }

    private void HandleAdLoadedVideoRewarded(object sender, System.EventArgs e)
    {
        Debug.Log("HandleAdLoadedVideoRewarded");
    }

    private void HandleAdLeavingApplicationVideoRewarded(object sender, System.EventArgs e)
    {
        Debug.Log("HandleAdLeavingApplicationVideoRewarded");
    }




    /// <summary>
    /// Preloads the next rewarded video as soon as one is closed, so ShowAd usually finds one
    /// ready.
    /// </summary>
    private void HandleAdCloseVideoRewarded(object sender, System.EventArgs e)
    {
        VungleRewardedVideoMediationExtras extras = new VungleRewardedVideoMediationExtras();
		extras.SetAllPlacements(new string[] { "" });

        AdRequest request = new AdRequest.Builder().AddMediationExtras(extras).Build();

        rewardBasedVideo.LoadAd(request, GlobalVariable.rewardedvideo);
        Debug.Log("HandleAdCloseVideoRewarded");
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward e)
    {
        Debug.Log("HandleRewardBasedVideoRewarded");
        // Restarting the cooldown stops an interstitial from appearing right after a rewarded
        // video.
        timecallshowinter = Time.time;
        onSuccessEvent.Invoke();

    }
    #region RewardedVideo callback handlers

    //Invoked when the RewardedVideo ad view is about to be shown.  
    //The developer should  mute any application audio.
    void RewardedVideoAdOpenedEvent()
    {   
        // An IronSource open logs the same five AppsFlyer events as ShowAd; any tracking exception
        // is swallowed so the ad flow carries on.
        try{
            var afparams = new Dictionary<string, string> {
                {"af_content_id", "1"},
                {"af_content_type", "category_rewardedvideo"},
                {"af_currency", "USD"},
                {"af_quantity", "1"}
            };
            AppsFlyer.trackRichEvent ("ad_watched_monetized_admob", afparams);
            AppsFlyer.trackRichEvent ("ad_watched_monetized_vungle", afparams);
            AppsFlyer.trackRichEvent ("ad_watched_monetized_unityads", afparams);
            AppsFlyer.trackRichEvent ("ad_watched_monetized_fan", afparams);
            AppsFlyer.trackRichEvent ("ad_watched_monetized_applovin", afparams);
        }catch (System.Exception){
            
        }
    }

    void RewardedVideoAdClosedEvent()
    {

    }

    void RewardedVideoAvailabilityChangedEvent(bool available)
    {

    }

    //Invoked when the video ad starts playing. 
    void RewardedVideoAdStartedEvent()
    {

    }

    void RewardedVideoAdEndedEvent()
    {

    }

    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        // Unlike the AdMob reward handler, this one does not restart the interstitial cooldown.
        onSuccessEvent.Invoke();
    }

    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {

    }

    #endregion
    /// <summary>
    /// Holds the event from the most recent ShowAd call; any reward, from either network, invokes
    /// this one.
    /// </summary>
    UnityEngine.Events.UnityEvent onSuccessEvent;

    public void ShowAd(UnityEngine.Events.UnityEvent onSuccessEvent)
    {
        this.onSuccessEvent = onSuccessEvent;
        // When AdMob has a video loaded, it is shown and tracked; otherwise a new AdMob load
        // starts and IronSource is asked to show straight away.
        if (this.rewardBasedVideo.IsLoaded())
        {
            this.rewardBasedVideo.Show();
            try{
            var afparams = new Dictionary<string, string> {
                    {"af_content_id", "1"},
                    {"af_content_type", "category_rewardedvideo"},
                    {"af_currency", "USD"},
                    {"af_quantity", "1"}
                };
                AppsFlyer.trackRichEvent ("ad_watched_monetized_admob", afparams);
                AppsFlyer.trackRichEvent ("ad_watched_monetized_vungle", afparams);
                AppsFlyer.trackRichEvent ("ad_watched_monetized_unityads", afparams);
                AppsFlyer.trackRichEvent ("ad_watched_monetized_fan", afparams);
                AppsFlyer.trackRichEvent ("ad_watched_monetized_applovin", afparams);
            }catch (System.Exception){
            }
        }
        else
        {
            VungleRewardedVideoMediationExtras extras = new VungleRewardedVideoMediationExtras();
            extras.SetAllPlacements(new string[] { "" });

            AdRequest request = new AdRequest.Builder().AddMediationExtras(extras).Build();

            this.rewardBasedVideo.LoadAd(request, GlobalVariable.rewardedvideo);
            IronSource.Agent.showRewardedVideo();
        }
    }
    /// <summary>
    /// Time.time of the last interstitial attempt; a negative value turns off the cooldown check.
    /// </summary>
    float timecallshowinter;
    
    public void ShowInterstitial()
    {
        if(isremoveads) return;
        if(timecallshowinter >=0){
            // Example: with timerad 60 and the last attempt at 10, a call at 50 returns; a call at
            // 75 goes ahead and records 75.
            if(Time.time - timecallshowinter < GlobalVariable.timerad){
                return;
            }
        }
        // The time is recorded before availability is checked, so an attempt with nothing loaded
        // still restarts the cooldown.
        timecallshowinter = Time.time;
        if (this.interstitial.IsLoaded())
        {
            this.interstitial.Show();
            //re-request ad interstitial admob
            RequestInterstitialAdmob();

            try{
                var afparams = new Dictionary<string, string>{
                    {"af_content_id", "2"},
                    {"af_content_type", "category_interstitial"},
                    {"af_currency", "USD"},
                    {"af_quantity", "1"}
                };
                AppsFlyer.trackRichEvent ("ad_watched_monetized_admob", afparams);
                AppsFlyer.trackRichEvent ("ad_watched_monetized_vungle", afparams);
                AppsFlyer.trackRichEvent ("ad_watched_monetized_unityads", afparams);
                AppsFlyer.trackRichEvent ("ad_watched_monetized_fan", afparams);
                AppsFlyer.trackRichEvent ("ad_watched_monetized_applovin", afparams);
            }catch (System.Exception){
                
            }
        }
        else
        {
            // With AdMob not ready, a new AdMob load is requested, IronSource is shown if it is
            // ready, and another IronSource interstitial is queued.
            MonoBehaviour.print("Interstitial is not ready yet.");
            RequestInterstitialAdmob();
            if(IronSource.Agent.isInterstitialReady()){
                IronSource.Agent.showInterstitial();
            }
            IronSource.Agent.loadInterstitial();
        }
    }
    /// <summary>
    /// Load results are only logged; readiness is checked later through IsLoaded in
    /// ShowInterstitial.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("HandleInterstitialLoaded event received.");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleOnAdFailedToLoad event received.");
    }
}
