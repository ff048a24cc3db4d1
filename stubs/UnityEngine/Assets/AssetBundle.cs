// Engine stand-in: UnityEngine.AssetBundle and AssetBundleRequest, written from their callers in src.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// An asset bundle. The stand-in build has no art, so a bundle holds blank placeholders: an asset
    /// asked for by name and type is made by the engine's placeholder rule (Resources.Placeholder), or as the
    /// build names the bundle's content (BundleContent), once per name and type, and kept until the bundle
    /// is unloaded. The bundle's bytes are not read.
    /// </summary>
    public class AssetBundle : Object
    {
        private Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        private bool unloaded;
        private string path;

        internal AssetBundle()
        {
        }

        /// <summary>A bundle downloaded from a URL or read from a file; named after the last part of its path.</summary>
        internal static AssetBundle FromData(string path, byte[] data)
        {
            string name = path ?? string.Empty;
            int query = name.IndexOf('?');
            if (query >= 0)
            {
                name = name.Substring(0, query);
            }
            return new AssetBundle { name = Path.GetFileName(name.TrimEnd('/')), path = name };
        }

        public Object LoadAsset(string name, Type type)
        {
            if (unloaded)
            {
                Debug.LogError("The AssetBundle '" + this.name + "' has been unloaded.");
                return null;
            }
            if (loaded.TryGetValue((name, type), out Object asset) && !Object.IsNull(asset))
            {
                return asset;
            }
            asset = BundleContent.Make(path, name, type) ?? Resources.Placeholder(name, type);
            if (asset != null)
            {
                loaded[(name, type)] = asset;
            }
            return asset;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        /// <summary>Loads an asset; the request is done at the start of the next frame.</summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest { loadedAsset = LoadAsset(name, type) };
            Engine.CompleteNextFrame(request);
            return request;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return LoadAssetAsync(name, typeof(T));
        }

        /// <summary>Unloads the bundle; with unloadAllLoadedObjects the assets taken from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    Object.DestroyImmediate(asset);
                }
            }
            loaded.Clear();
            unloaded = true;
        }
    }

    /// <summary>An asynchronous load of an asset from a bundle.</summary>
    public class AssetBundleRequest : AsyncOperation
    {
        internal Object loadedAsset;

        public Object asset
        {
            get { return isDone ? loadedAsset : null; }
        }

        public Object[] allAssets
        {
            get { return isDone && loadedAsset != null ? new[] { loadedAsset } : new Object[0]; }
        }
    }
}
