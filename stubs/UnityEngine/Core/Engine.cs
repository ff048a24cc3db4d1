// Engine stand-in: the engine's own part (frame loop, object lifetimes, scene loading) that the Player and tests drive.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Host
{
    /// <summary>
    /// The frame loop of the engine stand-in. Time advances by <see cref="FrameStep"/> each frame, so runs repeat.
    /// Scenes have no files: the host registers, by name and build index, what creates the root objects of each.
    /// </summary>
    public static class Engine
    {
        private sealed class SceneDefinition
        {
            public string name;
            public Action build;
        }

        private sealed class SceneLoad
        {
            public SceneDefinition definition;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        private static readonly List<SceneDefinition> sceneDefinitions = new List<SceneDefinition>();
        private static readonly List<SceneLoad> pendingLoads = new List<SceneLoad>();
        private static readonly List<(SceneData scene, AsyncOperation operation)> pendingUnloads = new List<(SceneData, AsyncOperation)>();
        private static readonly List<AsyncOperation> completeNextFrame = new List<AsyncOperation>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static SceneData dontDestroyScene = new SceneData("DontDestroyOnLoad");
        internal static SceneData activeScene;
        private static SceneData buildingScene;
        private static int deferDepth;
        private static float fixedAccumulator;

        /// <summary>Real seconds one frame stands for (unscaled).</summary>
        public static float FrameStep = 1f / 60f;

        /// <summary>Builds a scene asked for by a name that no registered scene has (level scenes named by the server), or null.</summary>
        public static Func<string, Action> UnknownScene;

        /// <summary>Raised each frame after the scripts' Update, for stand-ins that tick (tweens, SDK callbacks, web requests).</summary>
        public static event Action FrameUpdate;

        /// <summary>Raised by <see cref="Reset"/>, for stand-ins that keep state of their own.</summary>
        public static event Action Resetting;

        public static int FrameCount { get; private set; }

        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions logged by scripts since the last reset.</summary>
        public static int ExceptionCount { get; internal set; }

        internal static bool CreatingPrefab { get; set; }

        internal static bool InFixedUpdate { get; private set; }

        /// <summary>Registers a scene: its build index is the order of registration.</summary>
        public static void AddScene(string name, Action build)
        {
            sceneDefinitions.Add(new SceneDefinition { name = name, build = build });
        }

        /// <summary>
        /// Builds a prefab asset (never woken; Instantiate clones it): build adds its components and children,
        /// then its unset references are wired as a prefab file would have them (see SceneFill.FillBuiltPrefab).
        /// </summary>
        public static GameObject MakePrefab(string name, Action<GameObject> build)
        {
            GameObject root = Resources.MakePrefab(name);
            bool was = CreatingPrefab;
            CreatingPrefab = true;
            try
            {
                build(root);
            }
            finally
            {
                CreatingPrefab = was;
            }
            SceneFill.FillBuiltPrefab(root);
            return root;
        }

        /// <summary>Loads build index 0, as the engine does when the program starts.</summary>
        public static void Boot()
        {
            SceneLoad load = MakeLoad(0, null, LoadSceneMode.Single);
            Load(load);
        }

        /// <summary>Forgets every object, scene, time and queued work, so a test starts from nothing.</summary>
        public static void Reset()
        {
            foreach (GameObject go in AllSceneObjects().Where(g => g.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            sceneDefinitions.Clear();
            pendingLoads.Clear();
            pendingUnloads.Clear();
            completeNextFrame.Clear();
            pendingDestroy.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            loadedScenes.Clear();
            Coroutines.running.Clear();
            Invokes.Clear();
            dontDestroyScene = new SceneData("DontDestroyOnLoad");
            activeScene = null;
            buildingScene = null;
            deferDepth = 0;
            fixedAccumulator = 0f;
            FrameCount = 0;
            QuitRequested = false;
            ExceptionCount = 0;
            UnknownScene = null;
            Time.ResetClock();
            SceneManager.ClearEvents();
            Application.ResetState();
            Resetting?.Invoke();
        }

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step();
            }
            return condition();
        }

        /// <summary>One frame: scene loads, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step()
        {
            FrameCount++;
            Time.Advance(FrameStep);
            ProcessUnloads();
            ProcessLoads();
            foreach (AsyncOperation operation in completeNextFrame.ToArray())
            {
                completeNextFrame.Remove(operation);
                operation.Complete();
            }
            RunPendingStarts();

            fixedAccumulator += Time.deltaTime;
            int steps = 0;
            // At most eight fixed steps run in one frame, and any surplus stays in the accumulator
            // for later frames. Unity has no such step count; it limits catch-up by clamping the
            // frame's delta to Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && steps < 8)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                steps++;
                InFixedUpdate = true;
                Time.AdvanceFixed();
                Broadcast("FixedUpdate");
                InFixedUpdate = false;
                Coroutines.Run(Coroutines.Phase.FixedUpdate);
            }

            RunPendingStarts();
            Broadcast("Update");
            FrameUpdate?.Invoke();
            Invokes.Run();
            Coroutines.Run(Coroutines.Phase.Update);
            Broadcast("LateUpdate");
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            ProcessDestroys();
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled && Messages.Has(mb, message))
                {
                    Messages.Call(mb, message);
                }
            }
        }

        /// <summary>Calls a message with an argument on every live script (OnApplicationPause, OnApplicationQuit ...).</summary>
        public static void SendToAll(string message, object argument = null)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!Object.IsNull(mb) && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, message, argument);
                }
            }
        }

        private static void RunPendingStarts()
        {
            foreach (MonoBehaviour mb in pendingStart.ToArray())
            {
                if (Object.IsNull(mb))
                {
                    pendingStart.Remove(mb);
                    continue;
                }
                if (!mb.isActiveAndEnabled || mb.started)
                {
                    continue;
                }
                pendingStart.Remove(mb);
                mb.started = true;
                Messages.CallStart(mb);
            }
        }

        // ----- objects -----

        internal static bool RequiresComponent(Type type, Type required)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (r.Types.Any(t => t != null && required.IsAssignableFrom(t)))
                {
                    return true;
                }
            }
            return false;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in r.Types)
                {
                    if (t != null && go.GetComponent(t) == null)
                    {
                        AddComponent(go, t);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform))
                {
                    MakeRectTransform(go);
                }
                return go.transform;
            }
            if (typeof(RectTransform).IsAssignableFrom(type) || RequiresComponent(type, typeof(RectTransform)))
            {
                MakeRectTransform(go);
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (Exception e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.gameObject = go;
            go.components.Add(c);
            SceneFill.ApplyDefaults(c);
            if (deferDepth == 0 && go.activeInHierarchy)
            {
                WakeComponent(c);
            }
            return c;
        }

        /// <summary>The blank component a blank placeholder gives when asked for one, with blanks in its references.</summary>
        internal static Component AddBlankComponent(GameObject go, Type type)
        {
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                {
                    MakeRectTransform(go);
                }
                return go.transform as Component;
            }
            Component c = null;
            Deferred(() =>
            {
                c = AddComponent(go, type);
                if (c != null)
                {
                    SceneFill.FillBlank(c);
                }
            });
            Activate(go);
            return c;
        }

        private static void MakeRectTransform(GameObject go)
        {
            if (go.transform is RectTransform)
            {
                return;
            }
            Transform old = go.transform;
            var rect = new RectTransform();
            rect.gameObject = go;
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            rect.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                int index = old.parentTransform.children.IndexOf(old);
                old.parentTransform.children[index] = rect;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = rect;
                rect.children.Add(child);
            }
            go.components[go.components.IndexOf(old)] = rect;
            go.transformComponent = rect;
        }

        private static void WakeComponent(Component c)
        {
            if (c is Behaviour b && !b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour mb)
                {
                    behaviours.Add(mb);
                    Messages.Call(mb, "Awake");
                    if (!Object.IsNull(mb) && mb.enabled && mb.gameObject.activeInHierarchy)
                    {
                        mb.enabledMessageSent = true;
                        Messages.Call(mb, "OnEnable");
                    }
                    QueueStart(mb);
                }
            }
        }

        /// <summary>Gives Awake and OnEnable to every script of the object and its children that became active.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || deferDepth > 0)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (c is Behaviour b && !Object.IsNull(b))
                {
                    if (!b.awoken)
                    {
                        WakeComponent(b);
                    }
                    else if (b is MonoBehaviour mb && mb.enabled && !mb.enabledMessageSent)
                    {
                        SendEnable(mb);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && mb.enabledMessageSent)
                {
                    mb.enabledMessageSent = false;
                    Messages.Call(mb, "OnDisable");
                    Coroutines.StopAll(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || deferDepth > 0)
            {
                return;
            }
            if (now)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled && !mb.enabledMessageSent)
            {
                SendEnable(mb);
            }
            else if (!mb.enabled && mb.enabledMessageSent)
            {
                mb.enabledMessageSent = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        /// <summary>OnEnable to an awake script that was disabled or inactive; it starts next if it has not yet.</summary>
        private static void SendEnable(MonoBehaviour mb)
        {
            mb.enabledMessageSent = true;
            Messages.Call(mb, "OnEnable");
            QueueStart(mb);
        }

        private static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !pendingStart.Contains(mb))
            {
                pendingStart.Add(mb);
            }
        }

        /// <summary>Runs the creation of objects without waking them; they wake together afterwards.</summary>
        internal static void Deferred(Action create)
        {
            deferDepth++;
            try
            {
                create();
            }
            finally
            {
                deferDepth--;
            }
        }

        internal static void MarkPrefabAsset(GameObject go, bool asset)
        {
            go.isPrefabAsset = asset;
            foreach (Transform child in go.transform.children)
            {
                MarkPrefabAsset(child.gameObject, asset);
            }
        }

        /// <summary>Finishes an operation at the start of the next frame.</summary>
        internal static void CompleteNextFrame(AsyncOperation operation)
        {
            completeNextFrame.Add(operation);
        }

        /// <summary>Object.Destroy: the object goes at the end of the frame.</summary>
        internal static void ScheduleDestroy(Object obj)
        {
            pendingDestroy.Add(obj);
        }

        private static void ProcessDestroys()
        {
            Object[] due = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object target in due)
            {
                DestroyNow(target);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken)
                        {
                            Messages.Call(mb, "OnDestroy");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components)
                    {
                        Forget(c);
                    }
                    g.isDestroyed = true;
                }
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                else
                {
                    go.sceneData?.roots.Remove(go);
                }
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (obj is Component component)
            {
                if (component is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabledMessageSent)
                    {
                        mb.enabledMessageSent = false;
                        Messages.Call(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                }
                Forget(component);
                component.gameObject?.components.Remove(component);
                return;
            }
            if (obj is ScriptableObject so)
            {
                Messages.Call(so, "OnDisable");
                Messages.Call(so, "OnDestroy");
            }
            obj.isDestroyed = true;
        }

        private static void Forget(Component c)
        {
            c.isDestroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                pendingStart.Remove(mb);
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, into);
            }
        }

        /// <summary>Every GameObject of the loaded scenes and DontDestroyOnLoad, parents before children.</summary>
        internal static List<GameObject> AllSceneObjects()
        {
            var all = new List<GameObject>();
            foreach (SceneData scene in loadedScenes.Concat(new[] { dontDestroyScene }))
            {
                foreach (GameObject root in scene.roots.ToArray())
                {
                    if (!root.isDestroyed)
                    {
                        Collect(root, all);
                    }
                }
            }
            return all;
        }

        // ----- scenes -----

        internal static SceneData SceneForNewObjects()
        {
            if (buildingScene != null)
            {
                return buildingScene;
            }
            if (activeScene == null)
            {
                activeScene = new SceneData("Untitled") { isLoaded = true };
                loadedScenes.Add(activeScene);
            }
            return activeScene;
        }

        internal static AsyncOperation QueueLoad(int buildIndex, string name, LoadSceneMode mode)
        {
            SceneLoad load = MakeLoad(buildIndex, name, mode);
            if (load == null)
            {
                return null;
            }
            pendingLoads.Add(load);
            return load.operation;
        }

        private static SceneLoad MakeLoad(int buildIndex, string name, LoadSceneMode mode)
        {
            SceneDefinition definition = null;
            if (name != null)
            {
                string shortName = name.Contains("/") ? name.Substring(name.LastIndexOf('/') + 1) : name;
                if (shortName.EndsWith(".unity"))
                {
                    shortName = shortName.Substring(0, shortName.Length - 6);
                }
                buildIndex = sceneDefinitions.FindIndex(d => d.name == shortName);
                if (buildIndex >= 0)
                {
                    definition = sceneDefinitions[buildIndex];
                }
                else if (UnknownScene?.Invoke(shortName) is Action build)
                {
                    definition = new SceneDefinition { name = shortName, build = build };
                }
            }
            else if (buildIndex >= 0 && buildIndex < sceneDefinitions.Count)
            {
                definition = sceneDefinitions[buildIndex];
            }
            if (definition == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            return new SceneLoad { definition = definition, mode = mode, operation = new AsyncOperation() };
        }

        /// <summary>SceneManager.UnloadSceneAsync: the scene's objects stay until the next frame, as the engine unloads in the background.</summary>
        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            if (pendingUnloads.Exists(p => p.scene == scene))
            {
                return null;
            }
            var operation = new AsyncOperation();
            pendingUnloads.Add((scene, operation));
            return operation;
        }

        private static void ProcessUnloads()
        {
            foreach (var (scene, operation) in pendingUnloads.ToList())
            {
                pendingUnloads.Remove((scene, operation));
                if (scene.isLoaded)
                {
                    Unload(scene);
                }
                operation.Complete();
            }
        }

        private static void ProcessLoads()
        {
            foreach (SceneLoad load in pendingLoads.ToList())
            {
                if (!load.operation.allowSceneActivation)
                {
                    load.operation.progress = 0.9f;
                    continue;
                }
                pendingLoads.Remove(load);
                Load(load);
            }
        }

        private static void Load(SceneLoad load)
        {
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in loadedScenes.ToList())
                {
                    Unload(old);
                }
            }
            var scene = new SceneData(load.definition.name);
            loadedScenes.Add(scene);
            if (load.mode == LoadSceneMode.Single || activeScene == null)
            {
                activeScene = scene;
            }
            SceneData previous = buildingScene;
            buildingScene = scene;
            try
            {
                Deferred(() =>
                {
                    try
                    {
                        load.definition.build?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    SceneFill.Fill(scene);
                });
            }
            finally
            {
                buildingScene = previous;
            }
            scene.isLoaded = true;
            foreach (GameObject root in scene.roots.ToArray())
            {
                Activate(root);
            }
            load.operation.Complete();
            SceneManager.RaiseLoaded(new Scene(scene), load.mode);
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToArray())
            {
                DestroyNow(root);
            }
            scene.isLoaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene)
            {
                activeScene = loadedScenes.FirstOrDefault();
            }
            SceneManager.RaiseUnloaded(new Scene(scene));
        }
    }
}
