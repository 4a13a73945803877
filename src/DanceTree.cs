/*
 * Models the song catalogue as albums of songs and keeps each player's progress for them in
 * persistent preferences keyed by asset ID. Album and Song hold fixed catalogue data in plain
 * fields. Status, ranks, scores and download size are read and written through preference objects
 * that are created on first access. Song.LoadTrack is the entry point for playing a song: built-in
 * tracks come from Resources through a coroutine, and cloud tracks come from an asset bundle that
 * is downloaded first when it is missing or yields no track. The loaded TrackController is cached
 * in the song and handed out by GetTrack, which returns null until a load has succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class DanceTree
{
    /// <summary>
    /// Prefix of downloaded bundle file names: song "surge" is looked up as bundle "song.surge",
    /// and DeleteAsset removes persistentDataPath + "/song.surge".
    /// </summary>
    public static string AssetBundlePrefix = "song.";

    /// <summary>
    /// Base addresses for cloud downloads, read by LevelBundleDownloadController.GetDownloadUrls.
    /// </summary>
    public string[] CloudFile;
    public Album[] Albums;

    /// <summary>
    /// One album of the catalogue; Index is its position in DanceTree.Albums, assigned by SongList
    /// after the catalogue is built.
    /// </summary>
    public class Album
    {
        public enum AlbumStatus { Locked, Available };
        public int Index;
        public string AlbumAssetID;
        public string Name;
        public Song[] Songs;
        public float PurchasePrice;
        public int CoinPrice, ScorePrice;
        /// <summary>
        /// Lock state persisted under "status" + AlbumAssetID; an album never written reads 0,
        /// which is Locked. Songs build their status keys from the same prefix, so album and song
        /// IDs must never coincide.
        /// </summary>
        public AlbumStatus status
        {
            get { return (AlbumStatus)StatusPreference.value; }
            set { StatusPreference.value = (int)value; }
        }

        /// <summary>
        /// Created on first use and then cached, so AlbumAssetID must be set before the first read;
        /// changing the ID later keeps the old key.
        /// </summary>
        public GameIntegerPreference StatusPreference
        {
            get
            {
                if (_statusPreference == null)
                {
                    _statusPreference = new GameIntegerPreference("status" + AlbumAssetID, 0);
                }
                return _statusPreference;
            }
        }

        GameIntegerPreference _statusPreference;

        /// <summary>
        /// Integer stored under "lastplay" + AlbumAssetID with default 0; Song uses the same
        /// "lastplay" prefix for its last-play string.
        /// </summary>
        public GameIntegerPreference LastPlayPreference
        {
            get
            {
                if (_lastPlayPreference == null)
                {
                    _lastPlayPreference = new GameIntegerPreference("lastplay" + AlbumAssetID, 0);
                }
                return _lastPlayPreference;
            }
        }

        GameIntegerPreference _lastPlayPreference;

        /// <summary>
        /// Loads from Resources by name, for example "Album1.icon"; Resources.Load returns null
        /// when no sprite has that name.
        /// </summary>
        public Sprite GetIcon ()
        {
            return Resources.Load<Sprite>(AlbumAssetID + ".icon");
        }

        public Sprite GetLockIcon ()
        {
            return Resources.Load<Sprite>(AlbumAssetID + ".icon.lock");
        }

        /// <summary>
        /// Picks one of five shared background sprites at random on every call, whichever album
        /// asks; Random.Range with int arguments excludes the upper bound, so the result is 0 to 4.
        /// </summary>
        public Sprite GetBackground()
        {
            switch (Random.Range(0, 5))
            {
                case 0:
                    return Resources.Load<Sprite>("Album1.background");

                case 1:
                    return Resources.Load<Sprite>("Album2.background");

                case 2:
                    return Resources.Load<Sprite>("Album3.background");

                case 3:
                    return Resources.Load<Sprite>("Album4.background");

                case 4:
                    return Resources.Load<Sprite>("Album5.background");

                default:
                    return Resources.Load<Sprite>("Album5.background");
            }
        }
    }

    /// <summary>
    /// One playable song; BuiltinAsset decides whether its tracks ship in Resources or come from a
    /// downloaded bundle.
    /// </summary>
    public class Song
    {
        public enum SongStatus { Locked, Available };
        public int Index;
        public string AssetID;
        public bool BuiltinAsset;
        public string SongName, Author;
        public float BPM;
        public int EasyRate, HardRate;
        /// <summary>
        /// This list always starts empty per song. The catalogue in SongList never fills it.
        /// </summary>
        public List<string> CloudFile = new List<string>();

        public int CoinPrice;
        GameIntegerPreference _videoAdsPreference;
        /// <summary>
        /// Integer kept under "songads" + AssetID with default 0, created on first access like the
        /// other preferences.
        /// </summary>
        public GameIntegerPreference VideoAdsPreference
        {
            get
            {
                if (_videoAdsPreference == null)
                {
                    _videoAdsPreference = new GameIntegerPreference("songads" + AssetID, 0);
                }
                return _videoAdsPreference;
            }
        }
        public int VideoAdsPrice;
        public float PurchasePrice;

        public int lvRequiredUnlock;

        /// <summary>
        /// Lock state under "status" + AssetID; a song never written reads 0, which is Locked.
        /// </summary>
        public SongStatus status
        {
            get { return (SongStatus)StatusPreference.value; }
            set { StatusPreference.value = (int)value; }
        }
        GameIntegerPreference _statusPreference;
        public GameIntegerPreference StatusPreference
        {
            get
            {
                if (_statusPreference == null)
                {
                    _statusPreference = new GameIntegerPreference("status" + AssetID, 0);
                }
                return _statusPreference;
            }
        }

        /// <summary>
        /// Kept as a string preference with default "-1"; LastPlayTime converts it to and from
        /// long.
        /// </summary>
        GameStringPreference _lastPlayTimePreference;
        GameStringPreference LastPlayTimePreference
        {
            get
            {
                if (_lastPlayTimePreference == null)
                {
                    _lastPlayTimePreference = new GameStringPreference("lastplay" + AssetID, "-1");
                }
                return _lastPlayTimePreference;
            }
        }
        /// <summary>
        /// LoadTrack writes DateTime.Now.Ticks / 10000 here after a fresh download; a tick is 100
        /// ns, so this is milliseconds, and 20,000 ticks become 2.
        /// </summary>
        public long LastPlayTime
        {
            get { return FuncStr.parseLong(LastPlayTimePreference.value); }
            set { LastPlayTimePreference.value = value + ""; }
        }

        /// <summary>
        /// Ranks are stored as their int values, so an unplayed song reads None (0) and S is stored
        /// as 5.
        /// </summary>
        public enum SongRank { None, D, C, B, A, S };
        GameIntegerPreference _easyRankPreference;
        /// <summary>
        /// Both accessors create the preference inline under key "erank" + AssetID instead of going
        /// through a separate property.
        /// </summary>
        public SongRank EasyRank
        {
            get
            {
                if (_easyRankPreference == null) {_easyRankPreference = new GameIntegerPreference("erank" + AssetID, 0);}
                return (SongRank)_easyRankPreference.value;
            }
            set
            {
                if (_easyRankPreference == null) { _easyRankPreference = new GameIntegerPreference("erank" + AssetID, 0); }
                _easyRankPreference.value = (int)value;
            }
        }

        /// <summary>
        /// Easy-mode results: this and the next four preferences use keys "escore", "eperfect",
        /// "egreat", "ebad" and "ecombo" + AssetID, all with default 0.
        /// </summary>
        GameIntegerPreference _easyScorePreference;
        public GameIntegerPreference EasyScorePreference
        {
            get
            {
                if (_easyScorePreference == null)
                {
                    _easyScorePreference = new GameIntegerPreference("escore" + AssetID, 0);
                }
                return _easyScorePreference;
            }
        }

        GameIntegerPreference _easyPerfectPreference;
        public GameIntegerPreference EasyPerfectPreference
        {
            get
            {
                if (_easyPerfectPreference == null)
                {
                    _easyPerfectPreference = new GameIntegerPreference("eperfect" + AssetID, 0);
                }
                return _easyPerfectPreference;
            }
        }

        GameIntegerPreference _easyGreatPreference;
        public GameIntegerPreference EasyGreatPreference
        {
            get
            {
                if (_easyGreatPreference == null)
                {
                    _easyGreatPreference = new GameIntegerPreference("egreat" + AssetID, 0);
                }
                return _easyGreatPreference;
            }
        }

        GameIntegerPreference _easyBadPreference;
        public GameIntegerPreference EasyBadPreference
        {
            get
            {
                if (_easyBadPreference == null)
                {
                    _easyBadPreference = new GameIntegerPreference("ebad" + AssetID, 0);
                }
                return _easyBadPreference;
            }
        }

        GameIntegerPreference _easyComboPreference;
        public GameIntegerPreference EasyComboPreference
        {
            get
            {
                if (_easyComboPreference == null)
                {
                    _easyComboPreference = new GameIntegerPreference("ecombo" + AssetID, 0);
                }
                return _easyComboPreference;
            }
        }

        /// <summary>
        /// Hard-mode counterparts use the "h" prefix, such as "hrank" + AssetID, so the two modes
        /// never share a stored value.
        /// </summary>
        GameIntegerPreference _hardRankPreference;
        public SongRank HardRank
        {
            get
            {
                if (_hardRankPreference == null){ _hardRankPreference = new GameIntegerPreference("hrank" + AssetID, 0);}
                return (SongRank)_hardRankPreference.value;
            }
            set
            {
                if (_hardRankPreference == null) { _hardRankPreference = new GameIntegerPreference("hrank" + AssetID, 0); }
                _hardRankPreference.value = (int)value;
            }
        }

        GameIntegerPreference _hardscorePreference;
        public GameIntegerPreference HardScorePreference
        {
            get
            {
                if (_hardscorePreference == null)
                {
                    _hardscorePreference = new GameIntegerPreference("hscore" + AssetID, 0);
                }
                return _hardscorePreference;
            }
        }

        GameIntegerPreference _hardperfectPreference;
        public GameIntegerPreference HardPerfectPreference
        {
            get
            {
                if (_hardperfectPreference == null)
                {
                    _hardperfectPreference = new GameIntegerPreference("hperfect" + AssetID, 0);
                }
                return _hardperfectPreference;
            }
        }

        GameIntegerPreference _hardgreatPreference;
        public GameIntegerPreference HardGreatPreference
        {
            get
            {
                if (_hardgreatPreference == null)
                {
                    _hardgreatPreference = new GameIntegerPreference("hgreat" + AssetID, 0);
                }
                return _hardgreatPreference;
            }
        }

        GameIntegerPreference _hardbadPreference;
        public GameIntegerPreference HardBadPreference
        {
            get
            {
                if (_hardbadPreference == null)
                {
                    _hardbadPreference = new GameIntegerPreference("hbad" + AssetID, 0);
                }
                return _hardbadPreference;
            }
        }

        GameIntegerPreference _hardcomboPreference;
        public GameIntegerPreference HardComboPreference
        {
            get
            {
                if (_hardcomboPreference == null)
                {
                    _hardcomboPreference = new GameIntegerPreference("hcombo" + AssetID, 0);
                }
                return _hardcomboPreference;
            }
        }

        /// <summary>
        /// Float under "asset size" + AssetID; LoadTrack stores the saved download size here, and
        /// DeleteAsset resets it to 0.
        /// </summary>
        GameFloatPreference _assetSizePreference;
        public GameFloatPreference AssetSizePreference
        {
            get
            {
                if (_assetSizePreference == null)
                {
                    _assetSizePreference = new GameFloatPreference("asset size" + AssetID, 0);
                }
                return _assetSizePreference;
            }
        }

        /// <summary>
        /// Reports progress from 0 to 1 through onLoading and finishes with onDone(success, error),
        /// where success means a TrackController ended up in Prefab. The difficulty comes from
        /// ModePref.mode at call time, so switching mode afterwards needs a new load.
        /// </summary>
        public void LoadTrack(Action<float> onLoading, Action<bool, string> onDone)
        {
            // A Song is not a MonoBehaviour, so a throwaway GameObject with BlankBehaviour hosts
            // the Resources coroutine and is destroyed once the track arrives.
            if (BuiltinAsset)
            {
                onLoading(0);
                BlankBehaviour blankBehaviour = new GameObject("Load Async " + AssetID).AddComponent<BlankBehaviour>();
                // Mathf.Lerp(0, 1, p) only clamps p to 0..1, so Resources progress passes straight
                // through.
                blankBehaviour.StartCoroutine(loadResourcesTrackAsync(ModePref.mode == ModePref.Mode.Easy, process => onLoading(Mathf.Lerp(0, 1, process)), (track) =>
                {
                    Prefab = track;
                    onLoading(1);
                    onDone(Prefab != null, "");
                    Object.Destroy(blankBehaviour.gameObject);
                }));
            }
            else //this is cloud song
            {
                onLoading(0);
                // Kept as a delegate because it runs in two cases: when no bundle is on disk, or
                // when the bundle on disk yields no track.
                Action DownloadAssetBundleAction = () =>
                {
                    // download here
                    string error = "";
                    LevelBundleDownloadController controller = LevelBundleDownloadController.DownloadSong(this);
                    // These locals are captured by the controller callbacks below and carry what
                    // onSaved and onTimeOut saw to onDestroy.
                    bool isDownloadSuccess = false;
                    float DownloadedSize = 0;
                    controller.onDownloading += www => 
                    {
                        onLoading(Mathf.Lerp(0, 0.8f, www.progress));
                    };
                    controller.onFinishDownload += success => { };
                    controller.onSaved += (size, message) => 
                    {
                        // A saved size of 0 or less counts as failure and keeps the controller's
                        // message for onDone.
                        if (size > 0)
                        {
                            isDownloadSuccess = true;
                            DownloadedSize = size;
                        }
                        else
                        {
                            error = message;
                        }
                    };
                    controller.onTimeOut += () => 
                    {
                        error = "Time out";
                        // Destroying the controller ends the attempt; "Time out" is the error that
                        // onDone then reports.
                        Object.Destroy(controller.gameObject);
                    };
                    // The outcome is decided when the controller is destroyed (a time-out too), so
                    // onSaved must have fired before then for a success to be seen.
                    controller.onDestroy += () => 
                    {
                        if (isDownloadSuccess)
                        {
                            LoadAssetBundle(process => onLoading(process), (track, bundle) =>
                            {
                                Prefab = track;
                                // Only a fresh download that also yields a track records the size
                                // and play time and runs DeleteUnuseAsset.Delete; a bundle that
                                // fails to load leaves the stored size unchanged.
                                if (DownloadedSize > 0 && Prefab != null)
                                {
                                    AssetSizePreference.value = DownloadedSize;
                                    LastPlayTime = DateTime.Now.Ticks / 10000;
                                    DeleteUnuseAsset.Delete();
                                }
                                // On this path a failed load reports an empty error string.
                                onDone(Prefab != null, "");
                            });
                        }
                        else
                        {
                            // When onSaved never reported a positive size and no message was set,
                            // the failure is reported as "Download Canceled".
                            if (string.IsNullOrEmpty(error)) error = "Download Canceled";
                            onDone(false, error);
                        }
                    };
                };
                // A bundle already on disk is tried first, and it is downloaded only when loading
                // it yields no track.
                if (isAssetAvailable())
                {
                    LoadAssetBundle(process => onLoading(process), (track, bundle) =>
                    {
                        Prefab = track;
                        if (Prefab != null)
                        {
                            onDone(true, "");
                        }
                        else
                        {
                            DownloadAssetBundleAction();
                        }
                    });
                }
                else
                {
                    DownloadAssetBundleAction();
                }
            }
        }

        /// <summary>
        /// Picks the difficulty asset inside the bundle: for AssetID "surge" in Hard mode it asks
        /// FuncLevelBundle for "surge.h" from bundle "song.surge". Its progress is mapped onto
        /// 0.8..1, so 0.5 becomes 0.9.
        /// </summary>
        void LoadAssetBundle(Action<float> onLoading, Action<TrackController, AssetBundle> onDone)
        {
            FuncLevelBundle.loadTrackBundle(AssetID + (ModePref.mode == ModePref.Mode.Easy ? ".e" : ".h"), AssetBundlePrefix + AssetID, process =>
            {
                onLoading(Mathf.Lerp(0.8f, 1f, process));
            }, (track, bundle) =>
            {
                onDone(track, bundle);
            });
        }

        /// <summary>
        /// Track from the last LoadTrack: null until a load succeeds, and overwritten by each later
        /// load, even with null.
        /// </summary>
        TrackController Prefab;
        public TrackController GetTrack()
        {
            return Prefab;
        }

        public AudioClip GetBackgroundMusic ()
        {
            // Music is looked up in Resources by the bare AssetID, such as "unity", whatever the
            // value of BuiltinAsset.
            return Resources.Load<AudioClip>(AssetID);
        }

        /// <summary>
        /// Built-in songs count as present without a check; cloud songs ask FuncLevelBundle whether
        /// the bundle "song." + AssetID exists.
        /// </summary>
        public bool isAssetAvailable()
        {
            if (BuiltinAsset)
            {
                return true;
            }
            return FuncLevelBundle.isExist(AssetBundlePrefix + AssetID);
        }

        /// <summary>
        /// Polls the Resources request once a frame and reports its progress, then hands over the
        /// asset. The asset is null when no TrackController has the name, such as "unity.e" in easy
        /// mode, so LoadTrack then reports failure.
        /// </summary>
        IEnumerator loadResourcesTrackAsync(bool easy, Action<float> onLoading, Action<TrackController> onDone)
        {
            ResourceRequest Async = Resources.LoadAsync<TrackController>(AssetID + (easy ? ".e" : ".h"));
            while (!Async.isDone)
            {
                onLoading(Async.progress);
                yield return null;
            }
            onDone((TrackController)Async.asset);
        }

        /// <summary>
        /// Removes the downloaded bundle file and zeroes the recorded size. File.Delete does not
        /// throw when the file is already gone, and LastPlayTime and status are left as they were.
        /// </summary>
        public void DeleteAsset()
        {
            System.IO.File.Delete(Application.persistentDataPath + "/" + AssetBundlePrefix + AssetID);
            AssetSizePreference.value = 0;
        }
    }
}
