// Stand-in for the AssetBundles manager library: each configuration asset is a JSON file on the asset server,
// <base url><bundle>/<Asset>.json, loaded through the engine's WWW into the ScriptableObject class named after the asset;
// any other asset is an image, <bundle>/<Asset>.png, loaded as a texture; a prefab is the object that start/ or a test registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
    public enum AbDownloadingState { None, StartConfiguration, StartAllAssets, Finish }

    public static class Utility
    {
        // The folder of the asset server that holds the bundles for the platform the game runs on.
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer: return "iOS";
                case RuntimePlatform.Android: return "Android";
                default: return "Standalone";
            }
        }
    }

    // The manager component: the game waits on its DownloadingState switches and on IsAnyDownloadRunning.
    // Assets asked for with loadImmediately start once the configuration wave has begun, the others once
    // every asset may load (StartAllAssets) or loading has finished.
    public class AssetBundleManager : MonoBehaviour
    {
        public const string ManifestFileName = "bundles.json";

        static string baseUrl;
        static readonly HashSet<string> bundles = new HashSet<string>();
        static readonly List<AssetBundleLoadAssetOperation> running = new List<AssetBundleLoadAssetOperation>();
        static AbDownloadingState state = AbDownloadingState.None;
        // Prefabs are not written: start/ and tests build the object a bundle's prefab would hold and register it under its bundle and name.
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        static AssetBundleManager() { EngineLoop.OnReset += () => { baseUrl = null; bundles.Clear(); running.Clear(); registered.Clear(); state = AbDownloadingState.None; }; }

        public static void RegisterObject(string assetBundleName, string assetName, Object obj) => registered[assetBundleName + "/" + assetName] = obj;

        public static string BaseDownloadingURL => baseUrl;

        public AbDownloadingState DownloadingState
        {
            get => state;
            set { state = value; Debug.Log("[AssetBundleManager] Downloading state: " + value); }
        }

        public bool IsAnyDownloadRunning()
        {
            running.RemoveAll(op => op.IsDone());
            return running.Count > 0;
        }

        public static void SetSourceAssetBundleURL(string url)
        {
            baseUrl = url.EndsWith("/") ? url : url + "/";
        }

        // Downloads the list of bundles that the server holds for this version.
        public static AssetBundleLoadManifestOperation Initialize()
        {
            if (baseUrl == null)
            {
                Debug.LogError("[AssetBundleManager] Initialize called before SetSourceAssetBundleURL");
                return null;
            }
            return new AssetBundleLoadManifestOperation(baseUrl + ManifestFileName, names => { bundles.Clear(); bundles.UnionWith(names); });
        }

        // Null when the bundle is not in the manifest, as the library answers for an unknown bundle.
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type, bool loadImmediately)
        {
            if (registered.TryGetValue(assetBundleName + "/" + assetName, out var obj))
                return new AssetBundleLoadAssetOperation(obj);
            if (baseUrl == null || !bundles.Contains(assetBundleName))
            {
                Debug.LogError("[AssetBundleManager] No bundle named " + assetBundleName);
                return null;
            }
            // A configuration asset is the JSON of its class; any other asset of a bundle is an image.
            string file = AssetBundleLoadAssetOperation.AssetClass(assetName) != null ? assetName + ".json" : assetName + ".png";
            var op = new AssetBundleLoadAssetOperation(baseUrl + assetBundleName + "/" + file, assetName, type,
                () => loadImmediately ? state != AbDownloadingState.None : state == AbDownloadingState.StartAllAssets || state == AbDownloadingState.Finish);
            running.Add(op);
            return op;
        }
    }

    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;
        public bool MoveNext() => !IsDone();
        public void Reset() { }
        public abstract bool IsDone();
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        readonly WWW request;
        readonly Action<string[]> onLoaded;
        bool finished, failed;

        internal AssetBundleLoadManifestOperation(string url, Action<string[]> onLoaded)
        {
            request = new WWW(url);
            this.onLoaded = onLoaded;
        }

        public override bool IsDone()
        {
            if (finished) return true;
            if (!request.isDone) return false;
            finished = true;
            if (!string.IsNullOrEmpty(request.error))
            {
                failed = true;
                Debug.LogError("[AssetBundleManager] Manifest " + request.url + " cannot be downloaded: " + request.error);
                return true;
            }
            try
            {
                var manifest = Newtonsoft.Json.Linq.JObject.Parse(request.text);
                onLoaded(manifest["bundles"].ToObject<string[]>());
            }
            catch (Exception e)
            {
                failed = true;
                Debug.LogError("[AssetBundleManager] Manifest " + request.url + " cannot be read: " + e.Message);
            }
            return true;
        }

        public bool HasErrors() => failed;
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        readonly string url, assetName;
        readonly Type type;
        readonly Func<bool> mayStart;
        WWW request;
        Object asset;
        bool finished;

        internal AssetBundleLoadAssetOperation(Object registeredAsset)
        {
            asset = registeredAsset; finished = true;
        }

        internal AssetBundleLoadAssetOperation(string url, string assetName, Type type, Func<bool> mayStart)
        {
            this.url = url; this.assetName = assetName; this.type = type; this.mayStart = mayStart;
        }

        public override bool IsDone()
        {
            if (finished) return true;
            if (request == null)
            {
                if (!mayStart()) return false;
                request = new WWW(url);
            }
            if (!request.isDone) return false;
            finished = true;
            if (!string.IsNullOrEmpty(request.error))
                Debug.LogError("[AssetBundleManager] " + assetName + " cannot be downloaded from " + url + ": " + request.error);
            else if (url.EndsWith(".png"))
                asset = Resources.LoadTexture(request.bytes, assetName);
            else
                asset = Build(request.text);
            return true;
        }

        internal static Type AssetClass(string assetName) => AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
            .FirstOrDefault(t => t.Name == assetName && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract);

        Object Build(string json)
        {
            Type assetType = AssetClass(assetName);
            if (assetType == null || !type.IsAssignableFrom(assetType))
            {
                Debug.LogError("[AssetBundleManager] No asset class named " + assetName);
                return null;
            }
            var so = ScriptableObject.CreateInstance(assetType);
            JsonUtility.FromJsonOverwrite(json, so);
            so.name = assetName;
            return so;
        }

        public T GetAsset<T>() where T : Object => asset as T;
    }
}
