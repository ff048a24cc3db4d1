/*
 * Loads the asset bundle manifest when OnConnect runs and exposes one shared AssetBundleLoader
 * through the static Loader property. The loader lives on a GameObject created on first access to
 * Loader. IsReady is false while the manifest loads and then equals the load's success.
 */
using Backend.Model;
using Lorviro.AssetBundles;
using UnityEngine;
using UnityEngine.Networking;

namespace Backend.Service
{
    /// <summary>
    ///     Asset bundle service.
    /// </summary>
    public class AssetBundleService : ServiceBase
    {
        private static string assetBundleURL = string.Empty;
        private static AssetBundleLoader loader;

        public AssetBundleService()
        {
        }

        public override void OnConnect(System.Action<bool> onComplete)
        {
            LoadManifest(onComplete);
        }

        public override void OnDisconnect()
        {
            base.OnDisconnect();
        }

        private void LoadManifest(System.Action<bool> onComplete)
        {
            IsReady = false;

            // Passing null is a choice of the Lorviro AssetBundleLoader API, and this code does not
            // show what it selects.
            Loader.LoadManifest(null, delegate (bool success, AssetBundleManifest manifest)
            {
                if (success)
                {
                    Debug.Log("Successfully loaded Manifest");
                }
                else
                {
                    Debug.LogError("Failed to load asset bundle manifest, this is bad");
                }

                IsReady = success;
                // onComplete is invoked without a null check.
                onComplete(success);
            });
        }

        public static AssetBundleLoader Loader
        {
            get
            {
                if(loader == null)
                {
                    // Created lazily on first access. DontDestroyOnLoad keeps its GameObject
                    // across scene loads, and the static field makes every caller share this one
                    // component.
                    loader = new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
                    Object.DontDestroyOnLoad(loader);
                }

                return loader;
            }
        }
    }
}
