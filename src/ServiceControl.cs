/*
 * Keeps one persistent service object that runs a cross-promotion video ad, Firebase messaging and
 * remote config, and AppsFlyer setup. In Start, initcrossinstall compares the saved ad entry with
 * a randomly picked candidate. If the ID changed, it deletes the old cached video and downloads
 * the new one; the entry is saved only after the file is written. ShowAds plays the cached file
 * named after input's ID. HideAds and LoadLinkGame hide the player and run the check again. Remote
 * config writes the interstitial cooldown into GlobalVariable.timerad, which
 * ShowAds.ShowInterstitial reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using System;
using System.IO;
using Firebase.Messaging;
using Firebase;
using Firebase.RemoteConfig;
using System.Threading.Tasks;

/// <summary>
/// Marked serializable so JsonUtility can store it under the "adsInfor" PlayerPrefs key; an ID of 0
/// counts as no ad.
/// </summary>
[System.Serializable]
public class AdsInfor
{
    public int ID;
    public string GameUrl;
    public string videoUrl;
    public string NameGame;

    /// <summary>
    /// The video URL comes before the game URL here, which is the reverse of the field order.
    /// </summary>
    public AdsInfor(int i, string vurl, string gurl,string nm)
    {
        ID = i;
        GameUrl = gurl;
        videoUrl = vurl;
        NameGame = nm;
    }
}
/// <summary>
/// Singleton that survives scene loads; a later copy destroys itself in Start before doing any
/// setup, while the first sets itself up even when Instance has already found it.
/// </summary>
public class ServiceControl : MonoBehaviour {

    static ServiceControl mInstance = null;

    public Transform farther;
    public Text txtShowName;

    int idShow;
    /// <summary>
    /// The current entry: PlayVideo plays the cached file for its ID, and LoadLinkGame opens its
    /// GameUrl.
    /// </summary>
    public AdsInfor input;
    private AdsInfor adsInfor_now;

    private string videoCachePath
    {
        get
        {
            // A format template whose {0} GetCachePath fills with the ad ID, so ID 7 maps to
            // cache7.mp4 under persistentDataPath.
            return Application.persistentDataPath + "/cache{0}.mp4";
        }
    }

    public float timeshowscrossinstall;
    
    private VideoPlayer videoPlayer;

    public GameObject tv;

    public GameObject obcrossinstall;
    /// <summary>
    /// When this list is non-empty, DownloadAdsInfor picks a random entry from it into input.
    /// </summary>
    private List<AdsInfor> adsInforList = new List<AdsInfor>();
    public static ServiceControl Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType<ServiceControl>();
			}
			return mInstance;
		}
	}
    void Start()
    {
        if(mInstance && mInstance != this)
        {
            Destroy(this.gameObject);
            return;
        }else{
            mInstance = this;
        }
        // Remote config and tracking are started before the singleton finishes its own setup;
        // neither of them waits on the video cache.
        FetchData();
        initappsflyer();
        // Messaging handlers are attached only when the dependency check reports Available; any
        // other status is just logged.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                InitializeFirebase();
            }
            else
            {
                UnityEngine.Debug.LogError(
                    "Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });

        // PlayVideo needs a VideoPlayer on this same GameObject.
        videoPlayer = this.gameObject.GetComponent<VideoPlayer>();

        timeshowscrossinstall = Time.time;
        initcrossinstall();
        DontDestroyOnLoad(this.gameObject);
    }
    
    /// <summary>
    /// Replaces only the URLs and name of input; its ID, and therefore its cache file name, stays
    /// the same.
    /// </summary>
    public void ReadData(string linkvideo,string linkdowm,string namegame){
        input.videoUrl = linkvideo;
        input.GameUrl = linkdowm;
        input.NameGame = namegame;
    }

    public void ShowAds()
	{
        // Moves the player back to its parent's origin before playback starts.
        tv.transform.localPosition = Vector3.zero;
        PlayVideo();
	}
    public void initcrossinstall()
    {
        adsInfor_now = AdsInfor_Load();
        AdsInfor infornew = DownloadAdsInfor();
        // Example: with ID 3 saved and candidate ID 5, cache3.mp4 is deleted and cache5.mp4 is
        // downloaded. A candidate with ID 3 or a null candidate takes the else branch and keeps
        // the saved entry.
        if(adsInfor_now == null || (infornew !=null && infornew.ID != adsInfor_now.ID)){
            if(adsInfor_now !=null && File.Exists(GetCachePath(adsInfor_now))){
                File.Delete(GetCachePath(adsInfor_now));
            }
            adsInfor_now = infornew;
            // adsInfor_now may be null here, and the coroutine then exits at once without saving
            // anything.
            StartCoroutine(DownloadVideo(adsInfor_now));   
        }else{
            // The saved entry's video is already cached, so it becomes the one to play.
            input = adsInfor_now;
        }
    }
    public void HideAds()
    {
        tv.SetActive(false);
        obcrossinstall.SetActive(false);
        // Running the check again lets a new candidate replace the ad that was just hidden.
        initcrossinstall();
    }
    /// <summary>
    /// Downloads nothing itself: it optionally picks a random list entry into input, then returns
    /// input only if its ID is nonzero.
    /// </summary>
    public AdsInfor DownloadAdsInfor()
    {
        if(adsInforList.Count >0){
            try{
                // Random.Range with ints excludes the upper bound, so the index runs from 0 to
                // Count - 1.
                input = adsInforList[UnityEngine.Random.Range(0,adsInforList.Count)];
            }catch(System.Exception){

            }
        }
        AdsInfor inputnormal = null;
        if(input.ID!=0){
            inputnormal =input;
        }
        return inputnormal;
    }

    string GetCachePath(AdsInfor adsInfor)
    {
        Debug.Log(videoCachePath);
        return string.Format(videoCachePath, adsInfor.ID);
    }

    /// <summary>
    /// The file is written only after the request succeeds, and the save happens last, so a saved
    /// entry always follows a written file.
    /// </summary>
    IEnumerator DownloadVideo(AdsInfor adsInfor)
    {
        
        if(adsInfor == null)
        {
            yield break;
        }

        // The yield suspends the coroutine until the request finishes, whether it succeeds or
        // fails.
        WWW www = new WWW(adsInfor.videoUrl);
        Debug.Log("Downloading!" + adsInfor.videoUrl);
        yield return www;
        // On failure nothing is written and the PlayerPrefs entry is left unchanged.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        var cachePath = GetCachePath(adsInfor);
        if (File.Exists(cachePath))
        {
            File.Delete(cachePath);
        }
        File.WriteAllBytes(cachePath, www.bytes);
        // The only caller passes adsInfor_now, so the entry saved here is the one just downloaded.
        AdsInfor_Save(adsInfor_now);
        Debug.Log("File Saved!");
        
    }
void PlayVideo()
{
    // The path comes from input's ID; if no file has been written for that ID yet, there is
    // nothing cached to play.
    videoPlayer.url = GetCachePath(input);
    videoPlayer.Play();
    tv.SetActive(true);
}

    void AdsInfor_Save(AdsInfor adsInfor)
	{
		Debug.Log(JsonUtility.ToJson(adsInfor));
		// One key holds one entry, so each save replaces the previous ad record.
		PlayerPrefs.SetString("adsInfor", JsonUtility.ToJson(adsInfor));
		PlayerPrefs.Save();
	}
	public void LoadLinkGame()
	{
		// When offline, this shows a message in place of the link and the ad stays visible.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
            txtShowName.text = "Connect Internet!";
		}
		else
		{
            Application.OpenURL(input.GameUrl);
            // Opening the link also hides the ad, which reruns the cache check.
            HideAds();
		}
		
	}
    AdsInfor AdsInfor_Load()
    {
        try
        {
            // Parse exceptions are logged and turned into null, which initcrossinstall treats as
            // "nothing saved".
            return JsonUtility.FromJson<AdsInfor>(PlayerPrefs.GetString("adsInfor", ""));
        }
        catch (Exception)
        {
            Debug.LogError("cant load Ads infor");
            return null;
        }
    }

    [ContextMenu("Clear cache")]
    public void ClearCache()
    {
        // Wipes every PlayerPrefs key, including the saved ad entry, Calibrate and RemoveAds;
        // cached video files stay on disk.
        PlayerPrefs.DeleteAll();
    }
    /// <summary>
    /// Stays at UnavailableOther until the dependency check continuation stores its result.
    /// </summary>
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    string topic = "beattiles";

    /// <summary>
    /// Detaches the messaging handlers so a destroyed instance no longer receives callbacks.
    /// </summary>
    public void OnDestroy() { 
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
    } 
    private void InitializeFirebase()
    {
        // Automatic token registration on init is turned off before the handlers and topic
        // subscription are set up.
        FirebaseMessaging.TokenRegistrationOnInitEnabled = false;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        // Subscribes to the topic held in the topic field; the result is only logged.
        FirebaseMessaging.SubscribeAsync(topic).ContinueWith(task => {
        LogTaskCompletion(task, "SubscribeAsync");
        });
        UnityEngine.Debug.Log("Firebase Messaging Initialized");
        // This will display the prompt to request permission to receive
        // notifications if the prompt has not already been displayed before.
        // (If the user already responded to the prompt, thier decision is cached by
        // the OS and can be changed in the OS settings).
        FirebaseMessaging.RequestPermissionAsync().ContinueWith(task => {
        LogTaskCompletion(task, "RequestPermissionAsync");
        });
    }

  /// <summary>
  /// Logs the notification fields and each data pair and takes no other action.
  /// </summary>
  public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
    UnityEngine.Debug.Log("Received a new message");
    var notification = e.Message.Notification;
    if (notification != null) {
      UnityEngine.Debug.Log("title: " + notification.Title);
      UnityEngine.Debug.Log("body: " + notification.Body);
    }    
    if (e.Message.From.Length > 0)
      UnityEngine.Debug.Log("from: " + e.Message.From);
    if (e.Message.Link != null) {
      UnityEngine.Debug.Log("link: " + e.Message.Link.ToString());
    }
    if (e.Message.Data.Count > 0) {
      UnityEngine.Debug.Log("data:");

      foreach (System.Collections.Generic.KeyValuePair<string, string> iter in
               e.Message.Data) {
        UnityEngine.Debug.Log("  " + iter.Key + ": " + iter.Value);
      }
    }
  }

  public virtual void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
    UnityEngine.Debug.Log("Received Registration Token: " + token.Token);
  }


    void initappsflyer(){
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
    }
    void OnApplicationPause(bool isPaused)
    {
    }

     public void FetchData()
    {
        // These are the values that are used if we haven't fetched data from the
        // server
        // yet, or if we ask for values that the server doesn't have:
        System.Collections.Generic.Dictionary<string, object> defaults =
         new System.Collections.Generic.Dictionary<string, object>();

        // A default for "adduration" is registered so the key has a value before any fetch
        // succeeds.
        defaults.Add("adduration", "");
       
        // Pass in dictionary to SDK
        FirebaseRemoteConfig.SetDefaults(defaults);

        Debug.Log("Fetching data...");
        System.Threading.Tasks.Task fetchTask =
        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        fetchTask.ContinueWith(FetchComplete);
    }

    /// <summary>
    /// First logs how the task ended, then acts on the SDK's LastFetchStatus; only Success changes
    /// any state.
    /// </summary>
    void FetchComplete (Task fetchTask) {
		if (fetchTask.IsCanceled) {
			Debug.Log ("Fetch canceled.");
		} else if (fetchTask.IsFaulted) {
			Debug.Log ("Fetch encountered an error.");
		} else if (fetchTask.IsCompleted) {
			Debug.Log ("Fetch completed successfully!");
		}

		var info = FirebaseRemoteConfig.Info;
		switch (info.LastFetchStatus) {
		case LastFetchStatus.Success:
			// Fetched values must be activated before GetValue returns them.
			FirebaseRemoteConfig.ActivateFetched();
			foreach (var key in FirebaseRemoteConfig.Keys) {
                if(key.Equals("adduration")){
                    // Only the "adduration" key is read; its text is parsed as whole seconds into
                    // the interstitial cooldown.
                    GlobalVariable.timerad = int.Parse(FirebaseRemoteConfig.GetValue(key).StringValue);
                }
			}
			break;
		case LastFetchStatus.Failure:
			switch (info.LastFetchFailureReason) {
			case FetchFailureReason.Error:
				Debug.Log ("Fetch failed for unknown reason");
				break;
			case FetchFailureReason.Throttled:
				Debug.Log (String.Format ("Fetch throttled until {0}", info.ThrottledEndTime));
				break;
			}
			break;
		case LastFetchStatus.Pending:
			Debug.Log ("Latest Fetch call still pending.");
			break;
        default:
        Debug.Log ("default roi");
        break;
		}
	}
	/// <summary>
	/// Returns true only for a task that completed without being canceled or faulted.
	/// </summary>
	protected bool LogTaskCompletion(Task task, string operation) {
		bool complete = false;
		// IsCompleted is also true for canceled and faulted tasks, so those two cases have to be
		// checked first.
		if (task.IsCanceled) {
		UnityEngine.Debug.Log(operation + " canceled.");
		} else if (task.IsFaulted) {
		UnityEngine.Debug.Log(operation + " encounted an error.");
		// Each flattened inner exception is logged; Firebase exceptions get their code prefixed as
		// a messaging Error name.
		foreach (Exception exception in task.Exception.Flatten().InnerExceptions) {
			string authErrorCode = "";
			Firebase.FirebaseException firebaseEx = exception as Firebase.FirebaseException;
			if (firebaseEx != null) {
			authErrorCode = String.Format("Error.{0}: ",
				((Firebase.Messaging.Error)firebaseEx.ErrorCode).ToString());
			}
			UnityEngine.Debug.Log(authErrorCode + exception.ToString());
		}
		} else if (task.IsCompleted) {
		UnityEngine.Debug.Log(operation + " completed");
		complete = true;
		}
		return complete;
	}
	private void Update() {
		
	}
 }
