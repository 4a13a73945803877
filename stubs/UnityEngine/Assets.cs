// Stand-in for UnityEngine.Resources and UnityEngine.AssetBundle. Resources serve the assets that the
// host registers by name (Load<T> of a component type gives that component of the registered
// GameObject). The engine's bundle deserializer is not rebuilt: a bundle file is text, a first line
// "AssetBundle" and then one asset name a line, and each name resolves to the object that the host
// registered for bundles under that name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        internal static Object Resolve(Dictionary<string, Object> assets, string name, Type type)
        {
            if (!assets.TryGetValue(name, out Object asset) || !asset) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Resolve(Engine.resources, path, typeof(T)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest();
            request.Start(() => request.asset = Resolve(Engine.resources, path, typeof(T)));
            return request;
        }

        /// <summary>Releases a loaded asset's memory (nothing here holds any); as in Unity, a GameObject or
        /// Component is refused.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
                throw new ArgumentException("UnloadAsset may only be used on individual assets, not on GameObjects or Components");
        }
    }

    public class ResourceRequest : YieldInstruction
    {
        AsyncOperation operation;
        public Object asset { get; internal set; }
        public bool isDone { get { return operation.isDone; } }
        public float progress { get { return operation.progress; } }
        internal void Start(Action finish) { operation = new AsyncOperation(3, finish); }
    }

    public sealed class AssetBundleCreateRequest : ResourceRequest
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class AssetBundleRequest : ResourceRequest { }

    public sealed class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly List<string> assetNames = new List<string>();

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return loaded.ToArray(); }

        /// <summary>Null, with an error logged, for a file that is missing, is not a bundle, or is loaded already.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string name = Path.GetFileName(path);
            string[] lines = File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8).Split('\n') : new string[0];
            if (lines.Length == 0 || lines[0].Trim() != "AssetBundle" || loaded.Exists(b => b.name == name))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = new AssetBundle { name = name };
            for (int i = 1; i < lines.Length; i++)
                if (lines[i].Trim().Length > 0) bundle.assetNames.Add(lines[i].Trim());
            loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.Start(() => request.assetBundle = LoadFromFile(path));
            return request;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            var request = new AssetBundleRequest();
            request.Start(() => request.asset = assetNames.Contains(name) && !destroyed ? Resources.Resolve(Engine.bundleAssets, name, typeof(T)) : null);
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            destroyed = true;
        }
    }
}
