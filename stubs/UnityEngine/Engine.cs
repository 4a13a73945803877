// The host's side of the engine stand-in (not a Unity API): runs frames of a given length (Start,
// Update, coroutines, LateUpdate, loads, Destroy at the end of the frame), resets everything between
// tests, and holds what the host registers (scenes, resources, bundle assets) or reads back (log,
// opened addresses).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Action> frameTickers = new List<Action>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> bundleAssets = new Dictionary<string, Object>();

        /// <summary>Every message given to Debug, in order.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Called with each message given to Debug.</summary>
        public static Action<string> OnLog = message => { };
        /// <summary>Every address given to Application.OpenURL.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>Clears every object, time, preference, registration and load; preferences are
        /// read again from the file under the new persistentDataPath.</summary>
        public static void Reset(string persistentDataPath)
        {
            lock (Log) Log.Clear();
            OnLog = message => { };
            foreach (GameObject go in gameObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            gameObjects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            frameTickers.Clear();
            scenes.Clear();
            resources.Clear();
            bundleAssets.Clear();
            OpenedURLs.Clear();
            AssetBundle.loaded.Clear();
            Time.Reset();
            Input.mouseButtons = new bool[3];
            Application.persistentDataPath = persistentDataPath;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.Reload();
            SceneManagement.SceneManager.Reset();
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterResource(string name, Object asset) { resources[name] = asset; }

        /// <summary>Gives the object that a bundle holding this asset name yields.</summary>
        public static void RegisterBundleAsset(string name, Object asset) { bundleAssets[name] = asset; }

        public static void SetMouseButton(int button, bool down) { Input.mouseButtons[button] = down; }

        /// <summary>Sends OnApplicationPause to every active script, as the player does when the app
        /// goes to the background and comes back.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour b in Behaviours()) b.Call("OnApplicationPause", paused);
        }

        /// <summary>What the editor does when it draws the scene view: OnDrawGizmos on every script, and
        /// OnDrawGizmosSelected on the selected object's scripts.</summary>
        public static void DrawGizmos(GameObject selected)
        {
            Gizmos.drawn.Clear();
            foreach (MonoBehaviour b in Behaviours())
            {
                b.Call("OnDrawGizmos");
                if (b.gameObject == selected) b.Call("OnDrawGizmosSelected");
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            return gameObjects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>())
                .Where(b => b.enabled && b.awoken && !b.destroyed).ToList();
        }

        public static void RunFrames(int count, float frameSeconds = 1f / 60f)
        {
            for (int i = 0; i < count; i++) RunFrame(frameSeconds);
        }

        static void RunFrame(float frameSeconds)
        {
            Time.Advance(frameSeconds);
            foreach (Action tick in frameTickers.ToArray()) tick();
            // As in Unity, what was given to Destroy since the last frame (by an Awake in a scene load,
            // say) is gone before the first Start.
            DestroyPending();
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started || !b.enabled || b.destroyed) continue;
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) b.Call("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (c.Ready()) c.Step();
            }
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) b.Call("LateUpdate");
            EndOfFrame();
        }

        /// <summary>Destroys what was given to Destroy, then carries out a scene load asked for this frame.</summary>
        internal static void EndOfFrame()
        {
            DestroyPending();
            SceneManagement.SceneManager.LoadPending();
        }

        static void DestroyPending()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] pending = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in pending) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                go.transform.SetParent(null, false);
                gameObjects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour b)
                {
                    coroutines.RemoveAll(co => co.owner == b);
                    if (b.awoken) b.Call("OnDestroy");
                    coroutines.RemoveAll(co => co.owner == b);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }
    }
}
