/*
 * Drives one song's download on its own persistent GameObject, trying each cloud mirror URL in
 * turn until one saves the bundle to disk. DownloadSong names the object after the song's AssetID,
 * and GetProcessingDownloadSong finds it by that same name, so the two names must match. Callers
 * attach their callbacks after DownloadSong returns and before Start begins the first attempt. The
 * object destroys itself after a successful save, after every URL has failed, or on cancel, and
 * onDestroy fires then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
 
public class LevelBundleDownloadController : MonoBehaviour {
    public DanceTree.Song Song;
    [NonSerialized]
    public float DownloadStartTime;
    [NonSerialized]
    public float LastDownloadDataTime;
    [NonSerialized]
    public float LatestDownloadPercentage;
    /// <summary>
    /// The callback fields default to empty delegates, so they can be invoked without null checks.
    /// </summary>
    public System.Action<WWW> onDownloading = (www) => { };
    public System.Action<bool> onFinishDownload = (success) => { };
    public System.Action<float, string> onSaved = (size, message) => { };
    public System.Action onTimeOut = () => { };
    public System.Action onDestroy = () => { };
    private IEnumerator DownloadCoroutine = null;
    /// <summary>
    /// Seconds without download progress after which onTimeOut is raised.
    /// </summary>
    private float RequestTimeOut = 7;
 
    void Awake() {
        DontDestroyOnLoad(this.gameObject);
    }
 
    void Start() {
        string errorFirstUrl = "";
        string[] urls = GetDownloadUrls(Song);
        System.Action DownloadAction = () => { };
        DownloadStartTime = Time.time;
        int count = 0;
        // DownloadAction calls itself through the captured variable to move on to the next URL
        // after a failed save; count is the index of the next URL to try.
        DownloadAction = () => {
            if (DownloadCoroutine != null) {
                StopCoroutine(DownloadCoroutine);
            }
            if (count < urls.Length) {
                LastDownloadDataTime = Time.time;
                string url = urls[count];
                count++;
                DownloadCoroutine = FuncLevelBundle.DownloadAssetBundle(url, DanceTree.AssetBundlePrefix+Song.AssetID, (www) => {
                    onDownloading(www);
                    // Only a changed progress value counts as fresh data, which resets the stall
                    // timer checked in Update.
                    if (LatestDownloadPercentage != www.progress) {
                        LastDownloadDataTime = Time.time;
                    }
                    LatestDownloadPercentage = www.progress;
                }, (success, message) => {
                    onFinishDownload(success);
                }, (size, message) => {
                    // count has already been incremented, so 1 means the first URL; its error
                    // message is kept for the final report.
                    if (count == 1) {
                        errorFirstUrl = message;
                    }
                    onSaved(size, message);
                    // A positive size means the file was written. A size of -1 for a failure, or 0
                    // for an empty download, moves on to the next mirror.
                    if (size > 0) {
                        Destroy(gameObject);
                    }
                    else {
                        DownloadAction();
                    }

                });
                StartCoroutine(DownloadCoroutine);
            }
            else {
                // Every mirror has failed, so failure is reported with size 0 and the first
                // mirror's error.
                onFinishDownload(false);
                onSaved(0, errorFirstUrl);
                Destroy(gameObject);
            }
        };
        DownloadAction();
    }

    public void CancelDownload() {
        if(DownloadCoroutine != null) {
            StopCoroutine(DownloadCoroutine);
        }
        Destroy(this.gameObject);
    }

    void Update() {
        // Fires on every frame once the stall exceeds RequestTimeOut, not just once, and neither
        // stops nor retries the download itself.
        if((Time.time - LastDownloadDataTime) > RequestTimeOut) {
            onTimeOut();
        }
    }
 
    public string[] GetDownloadUrls(DanceTree.Song song) {
        // The platform folder is fixed. Each mirror base has trailing slashes trimmed and spaces
        // in AssetID encoded, e.g. base "x/" and ID "a b" give "x/Android/" + prefix + "a%20b".
        string OSName = "Android";
        return SongList.danceTree.CloudFile.Select((url) => {
            return url.TrimEnd('/', '\\') + "/" + OSName + "/" + DanceTree.AssetBundlePrefix + song.AssetID.Replace(" ", "%20");
        }).ToArray();
    }
 
    void OnDestroy() {
        onDestroy();
    }
 
    public static LevelBundleDownloadController DownloadSong(DanceTree.Song song) {
        LevelBundleDownloadController DownloadController = new GameObject(song.AssetID + " Song Downloading...").AddComponent<LevelBundleDownloadController>();
        DownloadController.Song = song;
        return DownloadController;
    }

    public static LevelBundleDownloadController GetProcessingDownloadSong(DanceTree.Song song) {
        GameObject DownloadController = GameObject.Find(song.AssetID + " Song Downloading...");
        if(DownloadController != null) {
            return DownloadController.GetComponent<LevelBundleDownloadController>();
        }
        return null;
    }
}
