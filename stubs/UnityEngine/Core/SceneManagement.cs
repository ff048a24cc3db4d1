// Engine stand-in: UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode); written from their callers in src.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        public readonly string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool isLoaded;

        public SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            // In this stub a scene that is valid but no longer loaded still returns its roots; the
            // engine throws an ArgumentException when GetRootGameObjects is called on a scene that
            // is not loaded.
            return data == null ? new GameObject[0] : data.roots.Where(g => !g.isDestroyed).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public bool Equals(Scene other)
        {
            return data == other.data;
        }

        public override bool Equals(object obj)
        {
            return obj is Scene other && Equals(other);
        }

        public override int GetHashCode()
        {
            return data == null ? 0 : data.GetHashCode();
        }
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void RaiseUnloaded(Scene scene)
        {
            sceneUnloaded?.Invoke(scene);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (root.sceneData == Engine.dontDestroyScene || root.isPrefabAsset)
            {
                return;
            }
            root.sceneData?.roots.Remove(root);
            root.sceneData = Engine.dontDestroyScene;
            Engine.dontDestroyScene.roots.Add(root);
        }

        public static int sceneCount
        {
            get { return Engine.loadedScenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded)
            {
                return false;
            }
            Engine.activeScene = scene.data;
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Engine.loadedScenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Engine.loadedScenes.FirstOrDefault(s => s.name == name));
        }

        /// <summary>As the engine does, the scene is loaded at the start of the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.QueueLoad(-1, sceneName, mode);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Engine.QueueLoad(sceneBuildIndex, null, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Engine.QueueLoad(-1, sceneName, mode);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded)
            {
                return null;
            }
            return Engine.QueueUnload(scene.data);
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene)
        {
            // In this stub UnloadScene only reports whether an unload was queued, so the scene
            // goes later, the way UnloadSceneAsync does it; the engine's obsolete UnloadScene
            // unloads the scene before it returns.
            return UnloadSceneAsync(scene) != null;
        }

    }
}
