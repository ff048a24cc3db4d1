/*
 * Loads asset bundles, assets from them and scenes packed in them through one first-in-first-out
 * queue that a coroutine works through one item at a time. Each public load call wraps its request
 * in a LoadingOperation subclass and enqueues it. ProcessQueue peeks the front item and lets
 * ProcessQueueItem start and poll it until IsDone, then dequeues it and repeats while Status is
 * Idle. The manifest must be loaded first, because bundle names are remapped to variants against
 * it and bundle hashes and dependencies come from it. Loaded bundles are reference-counted in a
 * static dictionary and unloaded only when their count falls to zero, and scene loads pause the
 * queue until SceneManager.sceneLoaded reports back.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

namespace Lorviro.AssetBundles
{
    public class AssetBundleLoader : MonoBehaviour
    {
        /// <summary>
        /// Pairs a loaded AssetBundle with the number of outstanding users, which
        /// LoadAssetBundleAsync raises and UnloadAssetBundle lowers.
        /// </summary>
        public class LoadedAssetBundle
        {
            public AssetBundle assetBundle;
            /// <summary>
            /// Starts at 1 for the load that created the entry; the bundle is unloaded when
            /// UnloadAssetBundle brings it back to 0.
            /// </summary>
            public int references;

            public LoadedAssetBundle(AssetBundle assetBundle)
            {
                this.assetBundle = assetBundle;
                this.references = 1;
            }
        }

        /// <summary>
        /// Base queue item that is also an IEnumerator, so a coroutine can yield it and wait until
        /// it is done. Subclasses override IsDone, Progress, Error and FullName; OnProgress is
        /// called every frame while waiting and once with 1 at the end, and OnComplete gets the
        /// success flag and the operation itself.
        /// </summary>
        public class LoadingOperation : IEnumerator
        {
            public string bundleName;
            public Action<float> OnProgress;
            public Action<bool, LoadingOperation> OnComplete;

            #region IEnumerator implementation

            public object Current
            {
                get
                {
                    return null;
                }
            }

            /// <summary>
            /// Returning true while not done keeps a coroutine that yields this object waiting one
            /// more step; Current is always null, so each step is a plain one-frame wait.
            /// </summary>
            public bool MoveNext()
            {
                return !IsDone;
            }

            public void Reset()
            {
            }

            #endregion

            /// <summary>
            /// The base operation has nothing to wait for, so it counts as finished at once and,
            /// with a null Error, as successful.
            /// </summary>
            public virtual bool IsDone
            {
                get
                {
                    return true;
                }
            }

            public virtual float Progress
            {
                get
                {
                    return 0;
                }
            }

            public virtual string Error
            {
                get
                {
                    return null;
                }
            }

            public virtual string FullName
            {
                get
                {
                    return bundleName;
                }
            }
        }

        /// <summary>
        /// Bundle download through UnityWebRequest; ProcessQueueItem calls Send on the request when
        /// the item reaches the front of the queue.
        /// </summary>
        public class LoadingBundleOperation : LoadingOperation
        {
            public UnityWebRequest request;

            public LoadingBundleOperation(string bundleName, UnityWebRequest request)
            {
                this.bundleName = bundleName;
                this.request = request;
            }

            public override bool IsDone
            {
                get
                {
                    // An operation that has no request but already reports an error counts as
                    // done, so the wait loop in ProcessQueueItem does not spin on it.
                    if (request == null && !string.IsNullOrEmpty(Error))
                    {
                        return true;
                    }
                    return request != null && request.isDone;
                }
            }

            public override float Progress
            {
                get
                {
                    if (request != null && string.IsNullOrEmpty(Error))
                    {
                        return request.downloadProgress;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Only a network error on the request is reported; in any other state this returns
            /// null and the load counts as a success.
            /// </summary>
            public override string Error
            {
                get
                {
                    if (request.isNetworkError)
                    {
                        return request.error;
                    }
                    return null;
                }

            }
        }

        /// <summary>
        /// Bundle download through the WWW class, used by LoadManifest and LoadAssetBundleAsync. A
        /// WWW starts fetching when it is constructed, so the download runs before the item reaches
        /// the front of the queue; ProcessQueueItem only waits on it.
        /// </summary>
        public class LoadingBundleOperationAndroid : LoadingOperation
        {
            public WWW request;

            public LoadingBundleOperationAndroid(string bundleName, WWW request)
            {
                this.bundleName = bundleName;
                this.request = request;
            }

            public override bool IsDone
            {
                get
                {
                    if (request == null && !string.IsNullOrEmpty(Error))
                    {
                        return true;
                    }

                    return request != null && request.isDone;
                }
            }

            /// <summary>
            /// Without a request, or once an error is set, the base value of 0 is reported.
            /// </summary>
            public override float Progress
            {
                get
                {
                    if (request != null && string.IsNullOrEmpty(Error))
                    {
                        return request.progress;
                    }
                    return base.Progress;
                }
            }

            public override string Error
            {
                get
                {
                    if (!string.IsNullOrEmpty(request.error))
                    {
                        return request.error;
                    }
                    return null;
                }

            }
        }

        /// <summary>
        /// Loads a scene by name from a bundle that must already be loaded; request stays null when
        /// it is not, and the operation then fails.
        /// </summary>
        public class LoadingLevelOperation : LoadingOperation
        {
            public string levelName;
            public LoadSceneMode mode;
            public AsyncOperation request;
            /// <summary>
            /// Receives the loaded scene. It is invoked from OnSceneLoaded on success or from the
            /// end of ProcessQueueItem with an empty Scene on failure, while the inherited
            /// OnComplete is left unset by LoadLevelAsync.
            /// </summary>
            public Action<bool, Scene> OnSceneComplete;

            public Scene scene;

            public LoadingLevelOperation(string bundleName, string levelName, LoadSceneMode mode)
            {
                this.bundleName = bundleName;
                this.levelName = levelName;
                this.mode = mode;
            }

            public override bool IsDone
            {
                get
                {
                    if (request == null && !string.IsNullOrEmpty(Error))
                    {
                        return true;
                    }
                    return request != null && request.isDone;
                }
            }

            public override float Progress
            {
                get
                {
                    if (request != null && string.IsNullOrEmpty(Error))
                    {
                        return request.progress;
                    }
                    return 0;
                }
            }

            public override string FullName
            {
                get
                {
                    return bundleName + "/" + levelName;
                }
            }

            /// <summary>
            /// A missing request means ProcessQueueItem found no loaded bundle and never started
            /// the scene load, so that is reported as the error; once started, the base null is
            /// returned.
            /// </summary>
            public override string Error
            {
                get
                {
                    if (request == null)
                    {
                        return "Asset could not be loaded";
                    }
                    return base.Error;
                }

            }
        }

        /// <summary>
        /// Loads one named asset of a given type from a loaded bundle through
        /// AssetBundle.LoadAssetAsync; request is set by ProcessQueueItem and stays null if the
        /// bundle is not in loadedBundles.
        /// </summary>
        public class LoadingAssetOperation : LoadingOperation
        {
            public string assetName;
            public Type type;
            public AssetBundleRequest request;

            public LoadingAssetOperation(string bundleName, string assetName, Type type)
            {
                this.bundleName = bundleName;
                this.assetName = assetName;
                this.type = type;
            }

            /// <summary>
            /// Returns null until the request has finished, and also when the loaded asset is not a
            /// T, because of the as cast.
            /// </summary>
            public virtual T GetAsset<T>() where T : UnityEngine.Object
            {
                if (request != null && request.isDone)
                    return request.asset as T;
                else
                    return null;
            }

            /// <summary>
            /// All assets the finished request produced, or null before it is done.
            /// </summary>
            public UnityEngine.Object[] GetAssets()
            {
                if (request != null && request.isDone)
                    return request.allAssets;
                else
                    return null;
            }

            public override bool IsDone
            {
                get
                {
                    if (request == null && !string.IsNullOrEmpty(Error))
                    {
                        return true;
                    }
                    return request != null && request.isDone;
                }
            }

            public override float Progress
            {
                get
                {
                    if (request != null && string.IsNullOrEmpty(Error))
                    {
                        return request.progress;
                    }
                    return 0;
                }
            }

            public override string FullName
            {
                get
                {
                    return bundleName + "/" + assetName;
                }
            }

            public override string Error
            {
                get
                {
                    // A finished request that yields no asset, for example from a wrong name or
                    // type, is also treated as a failure. The asset is read only once the request is
                    // done, since reading it earlier finishes the load at once.
                    if (request == null || (request.isDone && request.asset == null))
                    {
                        return "Asset could not be loaded";
                    }
                    return base.Error;
                }

            }
        }

        /// <summary>
        /// Wraps an object that is already in memory: it is done at once, reports no error, and
        /// hands the object back through GetAsset with an as cast.
        /// </summary>
        public class LoadingAssetOperationLocal : LoadingOperation
        {
            private UnityEngine.Object localObject;

            public LoadingAssetOperationLocal(UnityEngine.Object localObject)
            {
                this.localObject = localObject;
            }

            public T GetAsset<T>() where T : UnityEngine.Object
            {
                return localObject as T;
            }

            public override bool IsDone
            {
                get
                {
                    return true;
                }
            }

            public override string FullName
            {
                get
                {
                    return localObject.name;
                }
            }
        }

        /// <summary>
        /// What the shared loader is working on; ProcessQueue only starts a new item while this is
        /// Idle.
        /// </summary>
        public enum LoaderStatus
        {
            Idle,
            ProcessingBundle,
            ProcessingAsset,
            ProcessingScene,
            UnloadingBundle,
            UnloadingAsset,
            UnloadingScene
        }

        /// <summary>
        /// Static, so every loader instance shares one status, as it does the queue and the bundle
        /// tables below.
        /// </summary>
        static LoaderStatus status = LoaderStatus.Idle;

        /// <summary>
        /// The front item stays in the queue while it runs and is dequeued only afterwards, which
        /// lets IsLoading see it.
        /// </summary>
        static Queue<LoadingOperation> loadQueue = new Queue<LoadingOperation>();

        #region Public Variables

        //Allows the user to Log Information in the Console
        //from this Script
        public bool verboseLogging = false;

        #endregion

        AssetBundleManifest manifest = null;

        /// <summary>
        /// Keyed by the lowercased, variant-remapped bundle name, except the manifest bundle, which
        /// is stored under the exact name passed to LoadManifest.
        /// </summary>
        static Dictionary<string, LoadedAssetBundle> loadedBundles = new Dictionary<string, LoadedAssetBundle>();

        //Bundle dependencies
        static Dictionary<string, string[]> bundleDependencies = new Dictionary<string, string[]>();

        /// <summary>
        /// Variant suffixes in order of preference: RemapVariantName picks the variant with the
        /// lowest index here. With the array empty, every variant ties and the first listed in the
        /// manifest is used.
        /// </summary>
        static string[] activeVariants = new string[] { };

        /// <summary>
        /// Callback of the scene operation now running, held here so OnSceneLoaded can deliver the
        /// loaded Scene; cleared after one use.
        /// </summary>
        Action<bool, Scene> onSceneLoaded = null;

        /// <summary>
        /// True while a ProcessQueue coroutine is running on this instance, so AddToQueue and
        /// OnSceneLoaded start no second one.
        /// </summary>
        bool isLoading = false;
        /// <summary>
        /// First error message recorded per bundle name; later failures for the same name are not
        /// stored.
        /// </summary>
        static Dictionary<string, string> downloadErrors = new Dictionary<string, string>();

        void Awake()
        {
            Debug.Log("AssetBundleLoader initialized");

            // Scene completion is detected through this event, since a scene operation leaves the
            // queue paused until it fires.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        /// <summary>
        /// Fires for every scene load, but acts only while a queued scene operation is running, so
        /// scenes loaded by other code do not end it. It hands the Scene to the stored callback,
        /// returns to Idle and restarts the queue if items are waiting.
        /// </summary>
        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (Status == LoaderStatus.ProcessingScene)
            {
                if (verboseLogging)
                {
                    Debug.Log("AssetBundleLoader scene load completed: " + scene.name);
                }

                if (onSceneLoaded != null)
                {
                    onSceneLoaded(true, scene);
                    // Cleared after the call so a later sceneLoaded event cannot deliver a second
                    // result to the same caller.
                    onSceneLoaded = null;
                }

                Status = LoaderStatus.Idle;

                // Items queued while the scene loaded found the queue paused; run them now.
                if (!isLoading && loadQueue.Count > 0)
                {
                    isLoading = true;
                    StartCoroutine(ProcessQueue());
                }
            }
        }

        void OnSceneUnloaded(Scene scene)
        {

        }

        //Sets up download of the distribution manifest
        public void LoadManifest(Action<float> onProgress, Action<bool, AssetBundleManifest> onComplete)
        {
            LoadManifest(PlatformName, onProgress, onComplete);
        }

        /// <summary>
        /// Loads the manifest in two queued steps: first the manifest bundle itself, then its
        /// AssetBundleManifest asset. Only after the second step sets manifest does HasManifest
        /// turn true, so bundle, asset and scene loads must wait for onComplete.
        /// </summary>
        public void LoadManifest(string manifestName, Action<float> onProgress, Action<bool, AssetBundleManifest> onComplete)
        {
            // Example: on Android with manifestName "Android" the path is BundleURL + "/Android".
            string path = BundleURL + "/" + manifestName;

            // Drops a manifest bundle that is already loaded so that the Add below does not fail
            // on a duplicate key. It is kept under its exact name, which UnloadAssetBundle, lower-
            // casing the name, would not find.
            if (loadedBundles.ContainsKey(manifestName))
            {
                loadedBundles[manifestName].assetBundle.Unload(true);
                loadedBundles.Remove(manifestName);
            }

            // A plain WWW rather than LoadFromCacheOrDownload, since no manifest hash exists yet
            // to key a cache entry on.
            LoadingBundleOperationAndroid loadOperation = new LoadingBundleOperationAndroid(manifestName, new WWW(path))
            {
                OnProgress = (float progress) =>
                {
                    if (onProgress != null)
                    {
                        onProgress(progress);
                    }
                },
                OnComplete = (bool success, LoadingOperation operation) =>
                {
                    // A success registers the bundle and extracts the manifest even without a
                    // completion callback; a failure only reports to the callback.
                    if (success || onComplete != null)
                    {
                        if (success)
                        {
                            var req = operation as LoadingBundleOperationAndroid;
                            var loadedBundle = req.request.assetBundle;

                            // Registered with one reference, under manifestName as given, without
                            // lowercasing or variant remapping.
                            loadedBundles.Add(operation.bundleName, new LoadedAssetBundle(loadedBundle));
                            // The asset operation is enqueued while the bundle operation is still
                            // at the front, so it runs right after it.
                            LoadingAssetOperation assetOperation = new LoadingAssetOperation(manifestName, "AssetBundleManifest", typeof(AssetBundleManifest))
                            {
                                OnProgress = (float progress) =>
                                {
                                    if (onProgress != null)
                                    {
                                        onProgress(progress);
                                    }
                                },
                                OnComplete = (bool assetSuccess, LoadingOperation manifestOperation) =>
                                {
                                    var assetReq = manifestOperation as LoadingAssetOperation;
                                    // Set even when the asset could not be read, in which case
                                    // manifest stays null and HasManifest stays false.
                                    manifest = assetReq.GetAsset<AssetBundleManifest>();

                                    if (onComplete != null)
                                    {
                                        // Reports the bundle step's success flag together with the
                                        // extracted manifest, which is null if extraction failed.
                                        onComplete(success, assetReq.GetAsset<AssetBundleManifest>());
                                    }
                                }
                            };

                            AddToQueue(assetOperation);
                        }
                        else
                        {
                            onComplete(false, null);
                        }
                    }
                }
            };

            AddToQueue(loadOperation);
        }

        /// <summary>
        /// Splits a path into bundle and asset name: "Characters/Hero.prefab" gives bundle
        /// "Characters" and asset "Hero", and the bundle is lowercased to "characters" by the
        /// overload below.
        /// </summary>
        public void LoadAssetAsync<T>(string assetPath, Action<float> onProgress, Action<bool, T> onComplete) where T : UnityEngine.Object
        {
            string bundleName = Path.GetDirectoryName(assetPath);
            string assetName = Path.GetFileNameWithoutExtension(assetPath);

            LoadAssetAsync<T>(bundleName, assetName, onProgress, onComplete);
        }

        /// <summary>
        /// Queues the bundle load, when needed, ahead of the asset load, so the first-in-first-out
        /// order has the bundle in loadedBundles by the time the asset operation runs. onComplete
        /// is required: it is called directly on failure and from the operation.
        /// </summary>
        public void LoadAssetAsync<T>(string bundleName, string assetName, Action<float> onProgress, Action<bool, T> onComplete) where T : UnityEngine.Object
        {
            if (!HasManifest)
            {
                Debug.LogError("Unable to load bundle: " + bundleName + ", manifest has not been loaded");
                onComplete(false, null);
                return;
            }

            // Names are normalized the same way everywhere, so lookups in loadedBundles and the
            // queue match regardless of the caller's case or variant suffix.
            bundleName = bundleName.ToLower();
            bundleName = RemapVariantName(bundleName);

            // Only an unloaded bundle is requested, so an asset read from a bundle that is already
            // loaded adds no reference to it.
            if (!IsLoaded(bundleName))
            {
                LoadAssetBundleAsync(bundleName, null, null);
            }

            LoadingAssetOperation loadOperation = new LoadingAssetOperation(bundleName, assetName, typeof(T))
            {
                OnProgress = (float progress) =>
                {
                    if (onProgress != null)
                    {
                        onProgress(progress);
                    }
                },
                OnComplete = (bool success, LoadingOperation operation) =>
                {
                    var req = operation as LoadingAssetOperation;
                    onComplete(success, req.GetAsset<T>());
                }
            };

            AddToQueue(loadOperation);
        }

        public void LoadLevelAsync(string levelPath, LoadSceneMode mode, Action<float> onProgress, Action<bool, Scene> onComplete)
        {
            string bundleName = Path.GetDirectoryName(levelPath);
            string levelName = Path.GetFileNameWithoutExtension(levelPath);

            LoadLevelAsync(bundleName, levelName, mode, onProgress, onComplete);
        }

        /// <summary>
        /// Queues a scene load after its bundle, like LoadAssetAsync. The result arrives through
        /// onComplete from OnSceneLoaded once the scene is active, or with an empty Scene on
        /// failure.
        /// </summary>
        public void LoadLevelAsync(string bundleName, string levelName, LoadSceneMode mode, Action<float> onProgress, Action<bool, Scene> onComplete)
        {
            // Local bundles need the manifest too: RemapVariantName and LoadAssetBundleAsync below
            // read it.
            if (!HasManifest)
            {
                Debug.LogError("Unable to load bundle: " + bundleName + ", manifest has not been loaded");
                onComplete(false, new Scene());
                return;
            }

            bundleName = bundleName.ToLower();
            bundleName = RemapVariantName(bundleName);

            if (!IsLoaded(bundleName))
            {
                LoadAssetBundleAsync(bundleName, null, null);
            }

            // Only OnSceneComplete is set, so ProcessQueueItem's OnComplete call is skipped for
            // this operation and the result goes through the scene path instead.
            LoadingLevelOperation operation = new LoadingLevelOperation(bundleName, levelName, mode)
            {
                OnProgress = (float progress) =>
                {
                    if (onProgress != null)
                    {
                        onProgress(progress);
                    }
                },

                OnSceneComplete = onComplete
            };

            AddToQueue(operation);
        }

        /// <summary>
        /// Queues a bundle download and then the downloads of all its dependencies, or, if the
        /// bundle is already loaded, adds a reference and reports success at once without queueing.
        /// </summary>
        public void LoadAssetBundleAsync(string bundleName, Action<float> onProgress, Action<bool, AssetBundle> onComplete)
        {
            if (!HasManifest)
            {
                Debug.LogError("Unable to load bundle: " + bundleName + ", manifest has not been loaded");
                onComplete(false, null);
                return;
            }

            bundleName = bundleName.ToLower();
            bundleName = RemapVariantName(bundleName);

            // A bundle already in the queue is not queued twice; this call then returns without a
            // callback and without adding a reference.
            if (IsLoading(bundleName))
            {
                Debug.Log("Bundle: " + bundleName + " is already loading");
                return;
            }

            LoadedAssetBundle loadedBundle = null;
            if (loadedBundles.TryGetValue(bundleName, out loadedBundle))
            {
                if (verboseLogging)
                {
                    Debug.Log("AssetBundleLoader.LoadAssetBundleAsync bundle: " + bundleName + " already loaded");
                }

                // Each call that finds the bundle loaded counts as one more user, so it needs its
                // own UnloadAssetBundle call.
                loadedBundle.references++;

                if (onComplete != null)
                {
                    onComplete(true, loadedBundle.assetBundle);
                }
                return;
            }

            // Example: bundle "characters" resolves to BundleURL + "/characters".
            string path = BundleURL + "/" + bundleName;

            // The manifest hash for the bundle versions the cached copy, so the bundle is taken
            // from Unity's cache when that hash is already stored and downloaded otherwise.
            LoadingBundleOperationAndroid loadOperation = new LoadingBundleOperationAndroid(bundleName, WWW.LoadFromCacheOrDownload(path, manifest.GetAssetBundleHash(bundleName)))
            {
                OnProgress = (float progress) =>
                {
                    if (onProgress != null)
                    {
                        onProgress(progress);

                    }
                },
                OnComplete = (bool success, LoadingOperation operation) =>
                {
                    if (success)
                    {
                        LoadingBundleOperationAndroid bundleOperation = operation as LoadingBundleOperationAndroid;
                        AssetBundle loadedAssetBundle = bundleOperation.request.assetBundle;
                        // The bundle may already have been registered by the time this runs; it is
                        // then left as is, with its count unchanged.
                        if (!IsLoaded(operation.bundleName))
                        {
                            loadedBundles.Add(operation.bundleName, new LoadedAssetBundle(loadedAssetBundle));
                        }

                        if (onComplete != null)
                        {
                            onComplete(true, loadedAssetBundle);
                        }
                    }
                    else if (onComplete != null)
                    {
                        onComplete(false, null);
                    }
                }
            };

            // Dependencies are queued after the bundle itself, so they load after it but before
            // any asset or scene operation the caller queues next.
            AddToQueue(loadOperation);

            //Load dependencies
            LoadDependencies(bundleName);
        }

        /// <summary>
        /// Queues a load for every bundle the manifest lists as a dependency, directly or
        /// indirectly, and records the list so UnloadDependencies can release the same bundles.
        /// </summary>
        public void LoadDependencies(string bundleName)
        {
            if (!HasManifest)
            {
                Debug.LogError("Unable to load bundle: " + bundleName + ", manifest has not been loaded");
                return;
            }

            bundleName = bundleName.ToLower();
            bundleName = RemapVariantName(bundleName);

            // GetAllDependencies returns the full chain of dependencies, not only direct ones.
            string[] dependencies = manifest.GetAllDependencies(bundleName);

            if (dependencies.Length == 0)
            {
                return;
            }

            //Make sure that all dependencies use remapped variant names as well
            for (int i = 0; i < dependencies.Length; i++)
            {
                // Manifest names carry their own variant, so each is mapped to the preferred
                // active variant before being recorded and loaded.
                dependencies[i] = RemapVariantName(dependencies[i]);
            }

            //Record and load all dependencies.
            if (!bundleDependencies.ContainsKey(bundleName))
            {
                // Only the first list is recorded; later calls for the same bundle still load the
                // dependencies again, raising their reference counts.
                bundleDependencies.Add(bundleName, dependencies);
            }

            if (verboseLogging)
            {
                Debug.Log("AssetBundleLoader.LoadDependencies: Loading dependencies for: " + bundleName);
            }

            // Each dependency goes through LoadAssetBundleAsync, which in turn loads that
            // dependency's own dependencies.
            for (int i = 0; i < dependencies.Length; i++)
            {
                LoadAssetBundleAsync(dependencies[i], null, null);
            }
        }

        /// <summary>
        /// Unloads an AssetBundle along with any AssetBundles it depends on
        /// </summary>
        /// <param name="bundleName">Bundle name.</param>
        /// <param name="unloadAssets">If set to <c>true</c> unload assets.</param>
        public void UnloadBundleAndDependencies(string bundleName, bool unloadAssets = false)
        {
            // The bundle is released before its dependencies; both steps decrement reference
            // counts rather than unloading outright.
            UnloadAssetBundle(bundleName, unloadAssets);
            UnloadDependencies(bundleName, unloadAssets);
        }

        /// <summary>
        /// Unloads any AssetBundles this bundle depends on
        /// </summary>
        /// <param name="bundleName">The bundle in question</param>
        /// <param name="unloadAssets">If set to <c>true</c> unload assets.</param>
        protected void UnloadDependencies(string bundleName, bool unloadAssets = false)
        {
            // Normalized the same way as at load time, so the name matches the key
            // LoadDependencies recorded.
            bundleName = bundleName.ToLower();
            bundleName = RemapVariantName(bundleName);
            string[] dependencies;

            // Only bundles whose dependencies were recorded by LoadDependencies release anything;
            // the record is then removed, so a repeated call releases nothing more.
            if (bundleDependencies.TryGetValue(bundleName, out dependencies))
            {
                foreach (var item in dependencies)
                {
                    UnloadAssetBundle(item, unloadAssets);
                }
                bundleDependencies.Remove(bundleName);
            }
        }

        /// <summary>
        /// Unloads an assetBundle. Decrease references if multiple modules are using the bundle, for unloading the asset, we want to wait until no module are using the asset anymore.
        /// </summary>
        /// <param name="bundleName"></param>
        /// <param name="unloadAssets"></param>
        public void UnloadAssetBundle(string bundleName, bool unloadAssets = false)
        {
            // A name not in loadedBundles, after normalization, is ignored.
            bundleName = bundleName.ToLower();
            bundleName = RemapVariantName(bundleName);

            LoadedAssetBundle loadedBundle;
            if (loadedBundles.TryGetValue(bundleName, out loadedBundle))
            {
                // Example: a bundle loaded once and then found loaded by another call has 2
                // references; the first unload leaves 1, the second unloads it.
                if (--loadedBundle.references == 0)
                {
                    // AssetBundle.Unload(true) also destroys objects already loaded from the
                    // bundle; with false they stay in memory.
                    loadedBundle.assetBundle.Unload(unloadAssets);
                    loadedBundles.Remove(bundleName);
                    if (verboseLogging)
                    {
                        Debug.Log("AssetBundleLoader.UnloadAssetBundle \"" + bundleName + "\" successfully unloaded");
                    }
                }
                else
                {
                    if (verboseLogging)
                    {
                        Debug.Log("AssetBundleLoader.UnloadAssetBundle \"" + bundleName + "\" not unloaded, still has " + loadedBundle.references + " references");
                    }
                }
            }
        }

        /// <summary>
        /// Runs queued operations one after another until the queue is empty or an item leaves
        /// Status other than Idle, then clears isLoading so the next AddToQueue starts a new run.
        /// </summary>
        IEnumerator ProcessQueue()
        {
            if (verboseLogging)
            {
                Debug.Log("AssetBundleLoader processing queue...");
            }

            // Stops as soon as Status is not Idle after an item, for example while a scene waits
            // for sceneLoaded. OnSceneLoaded or the next AddToQueue call resumes processing.
            while (loadQueue.Count > 0 && Status == LoaderStatus.Idle)
            {
                // The operation stays queued while it runs, so IsLoading still sees it.
                LoadingOperation operation = loadQueue.Peek();
                // Waits for the nested coroutine to finish, so only one operation is in flight at
                // a time.
                yield return ProcessQueueItem(operation);
                // Dequeuing after completion keeps the running item visible to IsLoading and to
                // the Contains check in AddToQueue.
                loadQueue.Dequeue();
            }

            //No more operations left in the queue
            isLoading = false;

            if (verboseLogging)
            {
                Debug.Log("AssetBundleLoader finished processing queue");
            }
        }

        /// <summary>
        /// Starts the operation according to its type, sets Status, polls it each frame until
        /// IsDone, then works out success from Error and calls OnComplete. Bundle operations for
        /// bundles that are already loaded are completed at once as successes.
        /// </summary>
        IEnumerator ProcessQueueItem(LoadingOperation operation)
        {
            if (verboseLogging)
            {
                Debug.Log("AssetBundleLoader processing operation: " + operation.FullName);
            }

            if (operation is LoadingAssetOperation)
            {
                var assetOperation = operation as LoadingAssetOperation;

                LoadedAssetBundle loadedBundle;
                // Without the bundle no request is made, and the operation's Error then makes it
                // fail as soon as it is polled.
                if (loadedBundles.TryGetValue(assetOperation.bundleName, out loadedBundle))
                {
                    assetOperation.request = loadedBundle.assetBundle.LoadAssetAsync(assetOperation.assetName, assetOperation.type);
                }

                Status = LoaderStatus.ProcessingAsset;
            }
            else if (operation is LoadingLevelOperation)
            {
                var sceneOperation = operation as LoadingLevelOperation;
                // Stored before the scene starts loading, so OnSceneLoaded can hand over the Scene
                // whenever the sceneLoaded event fires.
                onSceneLoaded = sceneOperation.OnSceneComplete;

                // The scene is started only when its bundle is loaded; otherwise request stays
                // null and the operation fails.
                if (loadedBundles.ContainsKey(sceneOperation.bundleName))
                {
                    sceneOperation.request = SceneManager.LoadSceneAsync(sceneOperation.levelName, sceneOperation.mode);
                }

                Status = LoaderStatus.ProcessingScene;
            }
            else
            {
                // An already loaded bundle completes successfully without a new request; these
                // early exits leave Status unchanged, and it is still Idle here.
                if (operation is LoadingBundleOperation)
                {
                    if (loadedBundles.ContainsKey(operation.bundleName))
                    {
                        if (verboseLogging)
                        {
                            Debug.Log("AssetBundleLoader tried loading an already loaded bundle (" + operation.FullName + ")");
                        }

                        if (operation.OnComplete != null)
                        {
                            operation.OnComplete(true, operation);
                        }
                        yield break;
                    }

                    ((LoadingBundleOperation)operation).request.Send();
                }
                else if (operation is LoadingBundleOperationAndroid && loadedBundles.ContainsKey(operation.bundleName))
                {
                    if (verboseLogging)
                    {
                        Debug.Log("AssetBundleLoader tried loading an already loaded bundle (" + operation.FullName + ")");
                    }

                    if (operation.OnComplete != null)
                    {
                        operation.OnComplete(true, operation);
                    }
                    yield break;
                }

                // A WWW-based operation needs no start call here, since its download began when it
                // was constructed.
                Status = LoaderStatus.ProcessingBundle;
            }

            // Reports progress once per frame until the operation finishes or, lacking a request,
            // reports an error.
            while (!operation.IsDone)
            {
                if (verboseLogging)
                {
                    Debug.Log("AssetBundleLoader progress: " + operation.Progress + " (" + operation.FullName + ")");
                }

                if (operation.OnProgress != null)
                {
                    operation.OnProgress(operation.Progress);
                }

                yield return null;
            }

            // The operation is already done here, so MoveNext returns false and this adds no
            // further wait.
            yield return operation;

            // The final progress of 1 is sent whether or not the load succeeded.
            if (operation.OnProgress != null)
            {
                operation.OnProgress(1);
            }

            // Success means an empty Error; for asset operations that includes the asset having
            // been found.
            var success = string.IsNullOrEmpty(operation.Error);
            if (!success)
            {
                Debug.LogError("AssetBundleLoader error when loading " + operation.FullName + " (" + operation.GetType() + "): " + operation.Error);
                // Keyed by bundle name, so for asset and scene operations the bundle they were
                // read from is recorded, not the asset or level.
                if (!downloadErrors.ContainsKey(operation.bundleName))
                {
                    downloadErrors.Add(operation.bundleName, operation.Error);
                }

                success = false;
            }
            else
            {
                if (verboseLogging)
                {
                    Debug.Log("AssetBundleLoader completed: \"" + operation.FullName + "\"");
                }
            }

            // Runs before Status returns to Idle, so operations queued inside the callback wait
            // behind the current item.
            if (operation.OnComplete != null)
            {
                operation.OnComplete(success, operation);
            }

            // A scene operation leaves Status as ProcessingScene so that the queue stays paused
            // until OnSceneLoaded sets it to Idle. A failed one loads no scene, so it ends here.
            if (!(operation is LoadingLevelOperation))
            {
                Status = LoaderStatus.Idle;
            }
            else if (!success)
            {
                onSceneLoaded = null;
                Status = LoaderStatus.Idle;

                var sceneOperation = operation as LoadingLevelOperation;
                if (sceneOperation.OnSceneComplete != null)
                {
                    sceneOperation.OnSceneComplete(false, new Scene());
                }
            }
        }

        /// <summary>
        /// Enqueues an operation unless that same instance is already queued; the check compares
        /// references, so two operations for the same bundle are both accepted here. It starts the
        /// processing coroutine when none is running.
        /// </summary>
        protected void AddToQueue(LoadingOperation operation)
        {
            //check if the Queue already contains the operation
            if (!loadQueue.Contains(operation))
            {
                if (verboseLogging)
                {
                    Debug.Log("AssetBundleLoader added " + (!(operation is LoadingAssetOperation) ? "bundle" : "asset") + " \"" + operation.FullName + "\" to queue");
                }

                loadQueue.Enqueue(operation);
            }

            // Starts processing even for an operation that was not added, and even while Status is
            // not Idle; ProcessQueue then exits at once and OnSceneLoaded resumes later.
            if (!isLoading)
            {
                isLoading = true;
                StartCoroutine(ProcessQueue());
            }
        }

        /// <summary>
        /// Maps a bundle name to the variant bundle with the same base name whose suffix comes
        /// first in activeVariants. Example: "ui" with variants "ui.hd" and "ui.sd" and
        /// activeVariants {"sd", "hd"} gives "ui.sd"; a name with no variant bundle is returned
        /// unchanged.
        /// </summary>
        protected string RemapVariantName(string bundleName)
        {
            // Requires a loaded manifest, which is why the public load calls check HasManifest
            // before any remapping.
            var bundlesWithVariant = manifest.GetAllAssetBundlesWithVariant();

            // Get base bundle name
            string[] split = bundleName.Split('.');

            int bestFit = int.MaxValue;
            int bestFitIndex = -1;
            // Loop all the assetBundles with variant to find the one that matches.
            for (int i = 0; i < bundlesWithVariant.Length; i++)
            {
                // Names listed with variants contain a dot, so curSplit[1] is the variant suffix.
                string[] curSplit = bundlesWithVariant[i].Split('.');

                // Match the base bundle Name
                if (curSplit[0] != split[0])
                    continue;

                // The index in activeVariants is the priority: a lower index wins.
                int found = Array.IndexOf(activeVariants, curSplit[1]);

                // If there is no active variant found. We still want to use the first
                if (found == -1)
                    found = int.MaxValue - 1;

                // A strict comparison keeps the first candidate on ties, so among variants not in
                // activeVariants the first one listed wins.
                if (found < bestFit)
                {
                    bestFit = found;
                    bestFitIndex = i;
                }
            }

            // bestFit is left at int.MaxValue - 1 only when a base name matched but none of its
            // variants is active.
            if (bestFit == int.MaxValue - 1)
            {
                Debug.LogWarning("No matching variant found so we use the first one: " + bundlesWithVariant[bestFitIndex]);
            }

            if (bestFitIndex != -1)
            {
                return bundlesWithVariant[bestFitIndex];
            }

            // No variant shares the base name, so the input is returned unchanged.
            return bundleName;
        }

        /// <summary>
        /// Compares exact names, so callers pass the lowercased, remapped form used when the
        /// operations were queued.
        /// </summary>
        public bool IsLoading(string bundleName)
        {
            // Queued operations are checked, including the one being processed, which leaves the
            // queue only when it is done.
            foreach (var item in loadQueue)
            {
                if (item.bundleName == bundleName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Exact key lookup with no normalization.
        /// </summary>
        public bool IsLoaded(string bundleName)
        {
            return loadedBundles.ContainsKey(bundleName);
        }

        /// <summary>
        /// Returns the shared dictionary itself, so changes made through it change the loader's own
        /// bookkeeping.
        /// </summary>
        public Dictionary<string, LoadedAssetBundle> GetLoadedBundles()
        {
            return loadedBundles;
        }

        /// <summary>
        /// Returns the remapped dependency names recorded by LoadDependencies, or null when none
        /// were recorded, including for bundles with no dependencies.
        /// </summary>
        public string[] GetBundleDependencies(string bundle)
        {
            string[] dependencies = null;
            if (bundleDependencies.TryGetValue(bundle, out dependencies))
            {
                return dependencies;
            }

            return null;
        }

        /// <summary>
        /// Reading gives the shared static status; only this class can set it, and a change is
        /// logged only when the value actually differs.
        /// </summary>
        public LoaderStatus Status
        {
            get
            {
                return status;
            }
            private set
            {
                if (status != value)
                {
                    status = value;
                    if (verboseLogging)
                    {
                        Debug.Log("AssetBundleLoader Status: " + status);
                    }
                }
            }
        }

        /// <summary>
        /// True only once LoadManifest has extracted the AssetBundleManifest; every load call
        /// except LoadManifest fails early while this is false.
        /// </summary>
        public bool HasManifest
        {
            get
            {
                return manifest != null;
            }
        }

        public string BundleURL
        {
            get
            {
                // Bundles are read from StreamingAssets under assetBundleOutputPath, so they ship
                // with the build. WWW needs a URL: the path is one on Android ("jar:file://") and a
                // plain file path elsewhere.
                string streamingAssets = Application.streamingAssetsPath;
                return (streamingAssets.Contains("://") ? streamingAssets : "file://" + streamingAssets) + "/" + Defines.assetBundleOutputPath;
            }
        }

        /// <summary>
        /// Default manifest name for the one-argument LoadManifest; the desktop editors map to
        /// their player platforms, and any platform not listed gives null.
        /// </summary>
        public string PlatformName
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return "Android";

                    case RuntimePlatform.IPhonePlayer:
                        return "iOS";

                    case RuntimePlatform.WindowsPlayer:
                    case RuntimePlatform.WindowsEditor:
                        return "Windows";

                    case RuntimePlatform.OSXEditor:
                    case RuntimePlatform.OSXPlayer:
                        return "OSX";

                    case RuntimePlatform.LinuxEditor:
                    case RuntimePlatform.LinuxPlayer:
                        return "Linux";

                    case RuntimePlatform.WebGLPlayer:
                        return "WebGL";
                }

                return null;
            }
        }
    }
}
