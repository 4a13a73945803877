// Stand-in for UnityEngine.AsyncOperation and UnityEngine.SceneManagement: a scene's content comes
// from a builder that the host registers by name (any other name loads an empty scene); a single
// load destroys all but the DontDestroyOnLoad objects; async loads climb over frames and hold at 0.9
// while allowSceneActivation is false.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly float step;
        readonly Action finish;
        readonly bool holdsForActivation;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed = operation => { };

        internal AsyncOperation(int frames, Action finish, bool holdsForActivation = false)
        {
            step = 1f / Mathf.Max(frames, 1);
            this.finish = finish;
            this.holdsForActivation = holdsForActivation;
            Engine.frameTickers.Add(Tick);
        }

        void Tick()
        {
            float limit = holdsForActivation && !allowSceneActivation ? 0.9f : 1f;
            progress = Mathf.Min(progress + step, limit);
            if (progress < 1f && !(holdsForActivation && progress >= 0.9f && allowSceneActivation)) return;
            Engine.frameTickers.Remove(Tick);
            finish();
            progress = 1;
            isDone = true;
            completed(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string activeScene = "";
        static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();

        internal static void Reset()
        {
            activeScene = "";
            pending.Clear();
        }

        public static Scene GetActiveScene() { return new Scene { name = activeScene }; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        /// <summary>As in Unity, the load is carried out at the end of the frame.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // This always takes four frames whatever the scene, unlike Unity, where the time
            // depends on the scene's content.
            return new AsyncOperation(4, () => LoadNow(sceneName, LoadSceneMode.Single), true);
        }

        internal static void LoadPending()
        {
            while (pending.Count > 0)
            {
                var load = pending[0];
                pending.RemoveAt(0);
                LoadNow(load.Key, load.Value);
            }
        }

        static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.gameObjects.ToArray())
                    if (go && go.transform.parent == null && !go.dontDestroyOnLoad) Engine.DestroyNow(go);
                activeScene = sceneName;
            }
            // A name with no registered builder still becomes the active scene with nothing built,
            // whereas Unity logs an error and loads nothing.
            if (Engine.scenes.TryGetValue(sceneName, out Action build)) build();
        }
    }
}
