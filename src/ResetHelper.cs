/*
 * Unloads every loaded scene except MainUI one at a time, then additively loads the Main scene and
 * removes itself. Awake copies the loaded scenes into a queue and unloads the first one. Each
 * sceneUnloaded event then calls ProcessQueue for the next scene, and the sceneLoaded event for
 * Main ends the run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This script will unload the loaded scenes, except MainUI, and then load the main scene.
/// </summary>
public class ResetHelper : MonoBehaviour
{
    public const string MAIN_SCENE = "Main";

    private Queue<Scene> sceneQueue;

    private void Awake()
    {
        Debug.Log("ResetHelper has awoken, <color=red>THE RESETTENING HAS BEGUN!!</color>");

        // The helper has to outlive its own scene, which is unloaded along the way.
        DontDestroyOnLoad(gameObject);

        // Register scene events
        SceneManager.sceneLoaded += OnSceneLoaded;
        // The handlers are attached before the first unload starts so that its unloaded event is
        // not missed.
        SceneManager.sceneUnloaded += OnSceneUnloaded;

        Debug.Log("ResetHelper: Unloading " + SceneManager.sceneCount + " scenes");

        PrepareSceneQueue();

        ProcessQueue();
    }

    private void OnResetComplete()
    {
        Debug.Log("<color=red>The resettening has ended, I'm out!</color>");

        // Remove Listeners
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Unhooking stops the static scene events from calling into a destroyed object.
        SceneManager.sceneUnloaded -= OnSceneUnloaded;

        // Destroy self
        Destroy(gameObject);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == MAIN_SCENE)
        {
            OnResetComplete();
        }
    }

    void OnSceneUnloaded(Scene scene)
    {
        Debug.Log("ResetHelper unloaded: " + scene.name);

        // Free up memory, for good measure
        Resources.UnloadUnusedAssets();

        ProcessQueue();
    }

    private void PrepareSceneQueue()
    {
        sceneQueue = new Queue<Scene>();

        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Debug.Log("Adding scene for deletion: " + SceneManager.GetSceneAt(i).name);
            sceneQueue.Enqueue(SceneManager.GetSceneAt(i));
        }
    }

    private void ProcessQueue()
    {
        if (sceneQueue != null && sceneQueue.Count > 0)
        {
            Scene sceneToUnload = sceneQueue.Dequeue();
            Debug.Log("Processing queue item: " + sceneToUnload.name);

            if (sceneToUnload.name != "MainUI")
            {
                Debug.Log("- Unload!");
                SceneManager.UnloadScene(sceneToUnload);
            }
            else
            {
                // MainUI stays loaded and raises no unload event, so the next item is processed
                // directly.
                ProcessQueue();
            }
        }
        else
        {
            SceneManager.LoadScene(MAIN_SCENE, LoadSceneMode.Additive);
        }
    }
}
