// Stand-in for UnityEngine.AssetBundle, AssetBundleRequest, WWW and Caching (Unity engine): Unity's
// bundle files cannot be read here, so bundles are the ones the host has registered under their
// path; WWW reads local files only. Requests complete on the next frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private static readonly Dictionary<string, Object[]> registry = new Dictionary<string, Object[]>();
        private static readonly HashSet<string> loaded = new HashSet<string>();

        private readonly string path;
        private Object[] assets;

        static AssetBundle()
        {
            Player.Resetting += () =>
            {
                registry.Clear();
                loaded.Clear();
            };
        }

        private AssetBundle(string path, Object[] assets)
        {
            this.path = path;
            this.assets = assets;
            name = Path.GetFileName(path);
        }

        // HOST-FACING, no Unity counterpart: makes a placeholder bundle of these assets loadable
        // from the given path (a file path or "file://" URL).
        public static void Register(string path, params Object[] assets)
        {
            registry[Key(path)] = assets;
        }

        internal static string Key(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                url = url.Substring(7);
            return Path.GetFullPath(url);
        }

        // As in Unity, a bundle already loaded cannot be loaded again until it is unloaded.
        internal static AssetBundle Load(string url, out string error)
        {
            string key = Key(url);
            error = null;
            if (!registry.TryGetValue(key, out Object[] assets))
                error = "Failed to open file '" + key + "': no such asset bundle";
            else if (!loaded.Add(key))
                error = "The asset bundle '" + key + "' can't be loaded because another asset bundle with the same files is already loaded.";
            return error == null ? new AssetBundle(key, assets) : null;
        }

        public string[] GetAllAssetNames()
        {
            string[] names = new string[assets.Length];
            for (int i = 0; i < assets.Length; i++)
                names[i] = assets[i].name.ToLowerInvariant();
            return names;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            Object found = Array.Find(assets, a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
            return new AssetBundleRequest(found);
        }

        // The registered assets stay with the host, so the bundle can be loaded again later.
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(path);
            assets = new Object[0];
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            // A coroutine checks a yielded request from the next frame on.
            done = true;
        }

        public Object asset { get; }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
    }

    public class WWW : IYieldWait
    {
        private readonly int startFrame = Time.frame;
        private byte[] data = new byte[0];

        public WWW(string url)
        {
            try
            {
                data = File.ReadAllBytes(AssetBundle.Key(url));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                Fail("WWW: cannot read '" + url + "': " + e.Message);
            }
        }

        // Nothing is cached here, so the version does not matter.
        private WWW(string url, int version)
        {
            assetBundle = AssetBundle.Load(url, out string message);
            if (message != null)
                Fail(message);
            else
                Debug.Log("AssetBundle: loaded " + url);
        }


        public AssetBundle assetBundle { get; }

        public byte[] bytes { get { return data; } }

        internal bool isDone { get { return Time.frame > startFrame; } }

        bool IYieldWait.KeepWaiting { get { return !isDone; } }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, version);
        }

        private void Fail(string message)
        {
            Debug.LogError(message);
        }
    }
}
