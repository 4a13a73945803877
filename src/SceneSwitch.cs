/*
 * Central place for scene changes. Simple screens load synchronously by name. Album, song and
 * gameplay scenes load asynchronously, with a temporary GameObject hosting BlankBehaviour
 * coroutines that is destroyed before onDone runs. These loads stop short of activation, so the
 * new scene appears only once allowSceneActivation is set to true on the AsyncOperation handed to
 * onDone.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class SceneSwitch
{
    public static void StartScene ()
    {
        SceneManager.LoadScene("Start Scene");
    }

    public static void SelectAlbum (Action<float> onLoading, Action<AsyncOperation> onDone, float MinimumDelay)
    {
        LoadSceneAsync("Select Album", process => onLoading(process), async => onDone(async), MinimumDelay);
    }

    public static void SelectSong(Action<float> onLoading, Action<AsyncOperation> onDone, float MinimumDelay)
    {
        LoadSceneAsync("Select Song", process => onLoading(process), async => onDone(async), MinimumDelay);
    }

    /// <summary>
    /// Sets the trial flag before loading starts, then calls the coroutine overload directly, with
    /// no minimum delay.
    /// </summary>
    public static void Gameplay (Action<float> onLoading, Action<AsyncOperation> onDone, bool Trial = false)
    {
        GameplayController.playingInfo.Trial = Trial;
        BlankBehaviour LoadingBehaviour = new GameObject("Gameplay Scene Loading...").AddComponent<BlankBehaviour>();
        LoadingBehaviour.StartCoroutine(LoadSceneAsync("Gameplay", async => onLoading(Mathf.Lerp(0, 1, async.progress)), async =>
        {
            Object.Destroy(LoadingBehaviour.gameObject);
            onDone(async);
        }));
    }

    public static void Tutorial ()
    {
        SceneManager.LoadScene("Tutorial");
    }

    /// <summary>
    /// When a shop is already open, only its tab switches; otherwise the tab goes into
    /// ShopController.tab and the Shop scene is loaded additively over the current one.
    /// </summary>
    public static void Shop (int tabID)
    {
        if (ShopController.i != null)
        {
            ShopController.i.anim.TabsController.SetActiveTab(tabID);
        }
        else
        {
            ShopController.tab = tabID;
            SceneManager.LoadScene("Shop", LoadSceneMode.Additive);
        }
    }

    public static void Setting()
    {
        SceneManager.LoadScene("Setting");
    }

    public static void Calibrate()
    {
        SceneManager.LoadScene("Calibrate");
    }

    public static void CalibrateTool()
    {
        SceneManager.LoadScene("Calibrate Tool");
    }

    /// <summary>
    /// onDone waits for both the load and MinimumDelay, and whichever ends later calls it. With a 2
    /// s delay and a load ready at 0.5 s, the operation is parked until the delay fires; with a
    /// load ready at 3 s, the delay only sets FinishDelay and the load callback finishes.
    /// </summary>
    static void LoadSceneAsync(string sceneName, Action<float> onLoading, Action<AsyncOperation> onDone, float MinimumDelay)
    {
        BlankBehaviour LoadingBehaviour = new GameObject(sceneName + " Scene Loading...").AddComponent<BlankBehaviour>();
        AsyncOperation operation = null;
        bool FinishDelay = false;
        LoadingBehaviour.StartCoroutine(FuncGO.delayCoroutineRealtime(() =>
        {
            if (operation != null)
            {
                Object.Destroy(LoadingBehaviour.gameObject);
                onDone(operation);
            }
            FinishDelay = true;
        },
        MinimumDelay));

        // The inner coroutine passes the progress to onLoading once a frame while loading.
        LoadingBehaviour.StartCoroutine(LoadSceneAsync(sceneName, async => onLoading(Mathf.Lerp(0, 1, async.progress)),
        async =>
        {
            if (FinishDelay == false)
            {
                operation = async;
            }
            else
            {
                Object.Destroy(LoadingBehaviour.gameObject);
                onDone(async);
            }
        }));
    }

    static IEnumerator LoadSceneAsync(string sceneName, Action<AsyncOperation> onLoading, Action<AsyncOperation> onDone)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        operation.allowSceneActivation = false;
        operation.completed += operation_ => 
        {

        };

        // With allowSceneActivation off, Unity holds progress at 0.9, so 0.9 means loaded and
        // waiting; a wait for 1 would never end.
        while (operation.progress < 0.9f)
        {
            onLoading(operation);
            yield return null;
        }
        onDone(operation);
    }
}
