/*
 * Static helpers that download asset bundles into the app's persistent data folder, load them from
 * there, pull a track prefab out of one, and unload or delete them. Every file is addressed by
 * name directly under Application.persistentDataPath. loadTrackBundle chains the two private
 * coroutines on a temporary DontDestroyOnLoad object, reports one combined progress, and destroys
 * that object when done. Loaded track assets are recorded in GameplayController.ResourcesObject,
 * which UnloadAsset works through.
 */
using System.Collections;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
 
public static class FuncLevelBundle {
 
    /// <summary>
    /// Calls onDownloading once per frame while the request runs. On success it writes the bytes
    /// and calls onSaved with the size in MB (bytes / 1048576, e.g. 3145728 bytes gives 3.0), or
    /// with -1 and an error text if the write throws. On a network error both callbacks get the
    /// error, and onSaved gets -1.
    /// </summary>
    public static IEnumerator DownloadAssetBundle(string url, string name, System.Action<WWW> onDownloading, System.Action<bool, string> onFinishDownload, System.Action<float,string> onSaved) {
        WWW www = new WWW(url);
        while (!www.isDone) {
            onDownloading(www);
            yield return null;
        }
        if (www.error == null) {
            // Success is reported before the file is written, so a caller must wait for onSaved to
            // know the bundle is on disk.
            onFinishDownload(true, "");
            bool isSaveFileSuccess = false;
            string SaveFileErrorMessage = "";
            try {
                File.WriteAllBytes(Application.persistentDataPath + "/" + name, www.bytes);
                isSaveFileSuccess = true;
            } catch(System.Exception e) {
                isSaveFileSuccess = false;
                SaveFileErrorMessage = e.Message;
            }
            onSaved(isSaveFileSuccess ? www.bytes.Length / 1048576.0f : -1, isSaveFileSuccess ? "" : "Save failed:"+SaveFileErrorMessage);
        }
        else {
            onFinishDownload(false, www.error);
            onSaved(-1, www.error);
        }
    }

    public static bool isExist(string name) {
        return File.Exists(Application.persistentDataPath + "/" + name);
    }

    public static AssetBundle loadBundle(string name) {
        // A bundle already in memory is returned as it is, matched by name without regard to case,
        // instead of being loaded from file a second time.
        AssetBundle foundBundle = AssetBundle.GetAllLoadedAssetBundles().ToList().Find(bundle => bundle.name.Equals(name, System.StringComparison.OrdinalIgnoreCase));
        if(foundBundle != null) {
            return foundBundle;
        }
        try {
            foundBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/" + name);
        }
        catch (System.Exception) {
            // Any exception while loading gives null instead of propagating.
            foundBundle = null;
        }
        return foundBundle;
    }

    public static void loadTrackBundle(string TrackPrefabName, string BundleName, System.Action<float> onLoading, System.Action<TrackController, AssetBundle> onDone) {
        BlankBehaviour LoadBundleBehaviour = new GameObject("Load Song "+ BundleName).AddComponent<BlankBehaviour>();
        GameObject.DontDestroyOnLoad(LoadBundleBehaviour.gameObject);
        // Bundle loading fills the progress range 0 to 0.5 and prefab loading fills 0.5 to 1; e.g.
        // bundle progress 0.4 reports 0.2, and prefab progress 0.4 reports 0.7.
        LoadBundleBehaviour.StartCoroutine(loadBundle(BundleName, (float process) => {
            onLoading(Mathf.Lerp(0, 0.5f, process));
        }, (AssetBundle bundle) => {
            LoadBundleBehaviour.StartCoroutine(loadTrackFromAssetBundle(TrackPrefabName, bundle, (float process) => {
                onLoading(Mathf.Lerp(0.5f, 1f, process));
            }, (TrackController track) => {
                // When no TrackController was obtained, the bundle is unloaded together with its
                // loaded objects, yet onDone still receives the bundle reference.
                if(track == null && bundle != null) {
                    bundle.Unload(true);
                }
                onDone(track, bundle);
                GameObject.Destroy(LoadBundleBehaviour.gameObject);
            }));
        }));
    }

    private static IEnumerator loadBundle(string name, System.Action<float> onLoading, System.Action<AssetBundle> onDone) {
        onLoading(0);
        AssetBundle foundBundle = AssetBundle.GetAllLoadedAssetBundles().ToList().Find(bundle => bundle.name.Equals(name, System.StringComparison.OrdinalIgnoreCase));
        if(foundBundle != null) {
            onLoading(1);
            onDone(foundBundle);
            // Both branches call onDone once; an already loaded bundle finishes without waiting on
            // a load request.
            yield return null;
        }
        else {
            string path = Application.persistentDataPath + "/" + name;
            AssetBundleCreateRequest myLoadedAssetBundleAsync = AssetBundle.LoadFromFileAsync(path);
            while (!myLoadedAssetBundleAsync.isDone) {
                onLoading(myLoadedAssetBundleAsync.progress);
                yield return null;
            }
            onLoading(1);
        
            // A missing or unreadable file leaves assetBundle null, so onDone gets null.
            if(myLoadedAssetBundleAsync.assetBundle != null) {
                onDone(myLoadedAssetBundleAsync.assetBundle);
            }
            else {
                onDone(null);
            }
        }
    }

    private static IEnumerator loadTrackFromAssetBundle(string name, AssetBundle assetBundle, System.Action<float> onLoading, System.Action<TrackController> onDone) {
        onLoading(0);
        // A null bundle from the previous step ends here with null, so loadTrackBundle's
        // completion callback still runs and destroys its helper object.
        if(assetBundle == null) {
            onDone(null);
            yield break;
        }
        AssetBundleRequest myLoadedTrackAsync = assetBundle.LoadAssetAsync<GameObject>(name);
        while (!myLoadedTrackAsync.isDone) {
            onLoading(myLoadedTrackAsync.progress);
            yield return null;
        }
        onLoading(1);

        if(myLoadedTrackAsync.asset != null) {
            GameObject asset = (GameObject)myLoadedTrackAsync.asset;
            GameplayController.ResourcesObject.Add(myLoadedTrackAsync.asset);
            onDone(asset == null ? null : asset.GetComponent<TrackController>());
        }
        else {
            onDone(null);
        }
    }

    public static void UnloadAsset(string ignoreName = null) {
        // With no name given, every loaded bundle is unloaded along with its loaded objects, and
        // the recorded list is emptied.
        if(ignoreName == null || ignoreName.Length <= 0) {
            foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles()) {
                bundle.Unload(true);
            }
            // A track prefab (a GameObject) goes with its bundle; UnloadAsset refuses one.
            foreach (Object playerSong in GameplayController.ResourcesObject) {
                if (!(playerSong is GameObject)) Resources.UnloadAsset(playerSong);
            }
            GameplayController.ResourcesObject.Clear();
        }
        else {
            foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles()) {
                // Matching is a case-sensitive substring test, so any bundle whose name contains
                // ignoreName is kept.
                if (!bundle.name.Contains(ignoreName)) {
                    bundle.Unload(true);
                }
            }
            // Walks backward over the recorded assets and skips GameObjects, for the same reason
            // given in the branch above.
            for (int i = GameplayController.ResourcesObject.Count - 1; i >= 0; i--) {
                if (!GameplayController.ResourcesObject[i].name.Contains(ignoreName) && !(GameplayController.ResourcesObject[i] is GameObject)) {
                    Resources.UnloadAsset(GameplayController.ResourcesObject[i]);
                }
            }
        }
    }

    public static void Delete(string name) {
        // Only the file is removed; a bundle already loaded from it stays in memory.
        File.Delete(Application.persistentDataPath + "/" + name);
    }
}
