/*
 * Drives the level lifecycle as additively loaded Unity scenes beside the persistent Main and
 * MainUI scenes. A load runs as a chain of callbacks: the environment is loaded, the scene loads
 * asynchronously, ghosts are fetched, a race is started, and only then is the level reported
 * Ready. On Ready, OnLevelLoadEvent unloads the previously active level and promotes the loading
 * id to the active one. Load progress is tracked in shared static fields (loading, active, current
 * and queued ids, plus the pending AsyncOperation). Many static members go through the single
 * instance kept by Awake, so a LevelManager must exist before they are used.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    public const string LEVEL_PATH = "levels/";
    public const string MAIN_SCENE = "Main";
    public const string UI_SCENE = "MainUI";
    public const string INTRO_SCENE = "Intro";
    public const string LOCKER_ROOM = "LockerRoom";
    public const string PROCEDURAL = "Endless";
    public const string TUTORIAL_BASIC_GAMEPLAY = "BasicGameplayTutorial";
    /// <summary>
    /// Set by the first LevelManager to wake; the static load methods and property accessors use
    /// it.
    /// </summary>
    static private LevelManager instance = null;
    static private Scene currentScene;
    private LevelData currentLevelData = null;
    static private string currentLevelId = null;
    static private string activeLevelId = null;
    static private string loadingLevelId = null;
    /// <summary>
    /// Level waiting to be loaded once the current one has finished unloading; ReloadLevel uses it
    /// to unload and then load the same scene again.
    /// </summary>
    static private string queuedLevelId = null;
    static private AsyncOperation loadingOperation;
    public bool loadSpecificGhost = false;
    public string ghostId;

    /// <summary>
    /// Only the first instance becomes the static instance, but every instance still runs
    /// Initialize.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }

        Initialize();
    }

    void Initialize()
    {
        LoadUI();

        Scene scene = SceneManager.GetActiveScene();
        // Any active scene other than Main or MainUI puts the game into ad hoc mode, and the
        // locker room is not loaded.
        if(scene.name != MAIN_SCENE && SceneManager.GetActiveScene().name != UI_SCENE)
        {
            Debug.Log("Ad hoc mode, skip lockerroom");
            GameManager.isAdHocMode = true;
        }
        else
        {
            Debug.Log("Normal mode, Load lockerroom");
            GameManager.isAdHocMode = false;
            LoadLockerRoom();
        }
    }

    /// <summary>
    /// Subscriptions are paired with the removals in OnDisable so a disabled manager stops reacting
    /// to load, scene and race events.
    /// </summary>
    void OnEnable()
    {
        GameEvents.levelLoadEvent += OnLevelLoadEvent;
        GameEvents.loadingPipeEvent += OnLoadingPipeEvent;
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded+= OnSceneUnloaded;
        Backend.Service.RaceService.raceStartedEvent += OnRaceStarted;
    }

    void OnDisable()
    {
        GameEvents.levelLoadEvent -= OnLevelLoadEvent;
        GameEvents.loadingPipeEvent -= OnLoadingPipeEvent;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= OnSceneUnloaded;
        Backend.Service.RaceService.raceStartedEvent -= OnRaceStarted;
    }

    void OnLevelLoadEvent(string levelId, GameEvents.LevelLoadStatus type)
    {
        Debug.Log("<color=yellow>LevelManager.OnLevelLoadEvent</color> id \"" + levelId + "\" type: " + type);
        switch (type)
        {
            case GameEvents.LevelLoadStatus.Loading:
                break;

            case GameEvents.LevelLoadStatus.Loaded:
                break;
            case GameEvents.LevelLoadStatus.Unload:
                GameEvents.LevelEvent(GameEvents.LevelEventType.Unload);
                break;
            case GameEvents.LevelLoadStatus.Unloaded:
                // Second half of ReloadLevel: once the old scene reports Unloaded, the queued id
                // is loaded again and the queue is cleared.
                if (!string.IsNullOrEmpty(queuedLevelId))
                {
                    LevelManager.LoadLevel(queuedLevelId);
                    queuedLevelId = null;
                }
                break;
            case GameEvents.LevelLoadStatus.Reloading:
                UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LoadingScreen, true);
                break;
            case GameEvents.LevelLoadStatus.Ready:
                // The previous level is unloaded only now, after the new one is fully ready, so
                // something stays loaded during the switch. Reloading the same id skips this
                // unload.
                if (!string.IsNullOrEmpty(activeLevelId)
                    && activeLevelId != LevelManager.LoadingLevelId)
                {
                    LevelManager.UnloadLevel(activeLevelId);
                }

                ActiveLevelId = LoadingLevelId;
                Debug.Log("LevelManager.OnLevelLoadEvent: activeLevelId = " + ActiveLevelId);
                GameEvents.LevelEvent(GameEvents.LevelEventType.Activated);

                LoadingSequence.Stop();
                break;
            // A failed load (ghosts or race) removes the half-loaded scene and falls back to the
            // locker room.
            case GameEvents.LevelLoadStatus.Aborted:
                LevelManager.UnloadLevel(LevelManager.LoadingLevelId);
                LevelManager.LoadLockerRoom();
                break;
        }
    }

    void OnLoadingPipeEvent(GameEvents.LoadingPipeStatus status)
    {
        Debug.Log("<color=cyan>LevelManager.OnLoadingPipeEvent</color> status: " + status);
    }


    /// <summary>
    /// Starts a load without waiting: the id is recorded, the game mode's environment is loaded,
    /// and the scene coroutine starts in the environment callback. The callback runs whether or not
    /// the environment loaded successfully.
    /// </summary>
    public static void LoadLevel(string levelId)
    {
        // A null or empty id is only warned about here; LoaderCoroutine then stops without loading
        // anything.
        if (string.IsNullOrEmpty(levelId))
        {
            Debug.LogWarning("LevelManager.LoadLevel is trying to load a level with null id");
        }

        if(loadingOperation != null)
        {
            Debug.LogWarning("LevelManager.LoadLevel is trying to load a scene while a scene is in limbo: " + loadingOperation);
        }

        LoadingLevelId = levelId;
        Debug.Log("LevelManager.LoadLevel is loading level with Id: " + LoadingLevelId);

        EnvironmentManager.LoadEnvironment(GameMode.Current.Environment, null, (bool environmentSuccess, EnvironmentData environmentData) =>
        {
            // LoadingLevelId is read when the callback runs, not when LoadLevel was called. If
            // LoadLevel("A") and then LoadLevel("B") are called before the environment callback
            // fires, the coroutine loads "B".
            instance.StartCoroutine(instance.LoaderCoroutine(LoadingLevelId));
        });
    }

    /// <summary>
    /// Reports Loading, loads the scene additively while showing progress each frame, then moves on
    /// to the ghost step through OnSceneLoaded(string, float).
    /// </summary>
    IEnumerator LoaderCoroutine(string scene)
    {
        if (string.IsNullOrEmpty(scene))
        {
            Debug.LogWarning("LevelManager.LoadLevel is trying to load a scene without specifying a name");
            yield break;
        }
        GameEvents.LevelLoadEvent(scene, GameEvents.LevelLoadStatus.Loading);

        loadingOperation = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        loadingOperation.allowSceneActivation = true;

        while(!loadingOperation.isDone)
        {
            DebugDraw.Log("Loading \"" + scene + "\" " + Mathf.RoundToInt(loadingOperation.progress * 100) + "%", "LevelManagerProgress");
            yield return null;
        }
        DebugDraw.Log("Loading \"" + scene + "\" " + "100%", 5, "LevelManagerProgress");
        float version = 0.1f;

        // Clearing the operation before continuing makes IsLoading false and stops the next
        // LoadLevel from warning about a scene that is still loading.
        loadingOperation = null;
        OnSceneLoaded(scene, version);
    }

    /// <summary>
    /// Unloads a scene asynchronously and frees unused assets when it is done; unlike UnloadLevel,
    /// it raises no load events.
    /// </summary>
    IEnumerator UnloaderCoroutine(string scene)
    {
        if (string.IsNullOrEmpty(scene))
        {
            Debug.LogWarning("LevelManager.UnloadLevel is trying to unload a scene without specifying a name");
            yield break;
        }

        AsyncOperation operation = SceneManager.UnloadSceneAsync(scene);
        while (!operation.isDone)
        {
            Debug.Log("Unloading scene " + scene + ", progress: " + operation.progress * 100);
            yield return null;
        }
        Debug.Log("LevelManager.UnloadLevel completed");
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Reload runs as unload-then-load: the active id is queued, the level is unloaded, and the
    /// Unloaded status loads it again. For example, active "L1" sets queuedLevelId to "L1",
    /// unloading raises Unloaded, and OnLevelLoadEvent calls LoadLevel("L1").
    /// </summary>
    public static void ReloadLevel()
    {
        if (string.IsNullOrEmpty(ActiveLevelId))
        {
            Debug.LogWarning("LevelManager.ReloadLevel was trying to reload level but no level was loaded");
            return;
        }

        Debug.Log("LevelManager.ReloadLevel triggered");
        GameEvents.LevelEvent(GameEvents.LevelEventType.Restart);
        GameEvents.LevelLoadEvent(ActiveLevelId, GameEvents.LevelLoadStatus.Reloading);
        queuedLevelId = ActiveLevelId;
        UnloadLevel(ActiveLevelId);
    }

    /// <summary>
    /// Resets the current level in place through its LevelData without any scene unload or load.
    /// </summary>
    public static void RestartLevel()
    {
        if (CurrentLevelData == null)
        {
            Debug.LogWarning("LevelManager.RestartLevel was trying to restart level but no levelData exists");
            return;
        }

        CurrentLevelData.ResetLevel();
    }

    public static void UnloadLevel()
    {
        UnloadLevel(ActiveLevelId);
    }

    public static void UnloadLevel(string sceneName)
    {
        Debug.Log("LevelManager.UnloadLevel: " + sceneName);
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("LevelManager.UnloadLevel was trying to unload a level with null or empty name");
            return;
        }

        // The persistent Main and MainUI scenes can never be unloaded through this method.
        if (sceneName == MAIN_SCENE || sceneName == UI_SCENE)
        {
            Debug.LogWarning("LevelManager.UnloadLevel was trying to unload " + sceneName + " this is not supported");
            return;
        }

        Scene scene = SceneManager.GetSceneByName(sceneName);

        if (scene.isLoaded)
        {
// The locker room is unloaded without the Unload/Unloaded statuses, so leaving it does not trigger
// level teardown or a queued load.
if (sceneName != LOCKER_ROOM) {
            GameEvents.LevelLoadEvent(sceneName, GameEvents.LevelLoadStatus.Unload);
}
            // Unloaded is not raised here; it comes later from OnSceneUnloaded once Unity
            // finishes.
            SceneManager.UnloadSceneAsync(sceneName);
        }
        else
        {
            Debug.LogWarning("LevelManager.UnloadLevel was unable to find level with name : \"" + sceneName + "\", it might already be unloaded");
if (scene.name != LOCKER_ROOM) {
            // If the scene is not loaded, Unloaded is raised right away, so a queued reload still
            // goes ahead.
            GameEvents.LevelLoadEvent(sceneName, GameEvents.LevelLoadStatus.Unloaded);
}
        }
    }


    /// <summary>
    /// In Career mode, moves to the next level index in the current arena, or returns to the locker
    /// room when no such level exists. For example, with CurrentLevelIndex 2 it looks up index 3
    /// and, if found, records arena, tier and index 3 before loading it. Other modes do nothing.
    /// </summary>
    public static void LoadNextLevel()
    {
        if (GameManager.CurrentGameMode == GameManager.GameModes.Career)
        {
            if (string.IsNullOrEmpty(Backend.Services.CareerService.CurrentArenaId))
            {
                Debug.LogError("LevelManager.LoadNextLevel was unable to move to next level, arena shortcode is null");
                return;
            }
            Debug.Log("LevelManager.LoadNextLevel in arena: " + Backend.Services.CareerService.CurrentArenaIndex);
            var data = Backend.Services.CareerService.GetLevelByIndex(
                Backend.Services.CareerService.CurrentArenaIndex, Backend.Services.CareerService.CurrentLevelIndex + 1);
            if (data != null)
            {
                Backend.Services.CareerService.SetCurrentLevel(Backend.Services.CareerService.CurrentArenaIndex,
                    Backend.Services.CareerService.GetTierIndexById(Backend.Services.CareerService.CurrentArenaIndex, data.tierId), Backend.Services.CareerService.CurrentLevelIndex + 1);
                LoadLevel(data.id);
            }
            else
            {
                LoadLockerRoom();
            }
        }
    }

    /// <summary>
    /// Handles Unity's sceneLoaded event: whenever another scene loads additively, Main is set back
    /// as the active scene.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("LevelManager.OnSceneLoaded: " + scene.name);
        if (SceneManager.GetActiveScene().name != MAIN_SCENE && scene.name != MAIN_SCENE)
        {
            Debug.Log("Setting active scene to MAIN");
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(MAIN_SCENE));
        }
    }

    void OnSceneUnloaded(Scene scene)
    {
        // While the procedural level is current, scene unloads neither free unused assets nor
        // raise Unloaded.
        if( CurrentLevelId == PROCEDURAL )
        {
            return;
        }
        Resources.UnloadUnusedAssets();
if (scene.name != LOCKER_ROOM) {
        GameEvents.LevelLoadEvent(scene.name, GameEvents.LevelLoadStatus.Unloaded);
}
    }

    /// <summary>
    /// Continues a load after the scene is in memory. The current id comes from LoadingLevelId, not
    /// from the argument. The locker room needs no ghosts; other levels pick a ghost source in this
    /// order: a specific ghost, local disk, or the level's own ghosts.
    /// </summary>
    void OnSceneLoaded(string levelId, float levelVersion)
    {
        Debug.Log("LevelManager.OnSceneLoaded: " + levelId);
        currentLevelId = LoadingLevelId;

        if (levelId == LOCKER_ROOM)
        {
            OnGhostLoadComplete(true);
        }
        else
        {
            if (loadSpecificGhost)
            {
                GhostManager.LoadGhost(ghostId, instance.OnGhostLoadComplete);
            }
            else if (Defines.localGhosts)
            {
                GhostManager.LoadGhostsFromDisk(instance.OnGhostLoadComplete);
            }
            else
            {
                GhostManager.LoadGhostsForLevel(instance.OnGhostLoadComplete);
            }
        }
    }

    private void OnGhostLoadComplete(bool success)
    {
        // Failed ghost loading aborts the load only when Defines.requireGhosts is set; otherwise
        // the load goes on without them.
        if (!success && Defines.requireGhosts)
        {
            Debug.LogError("LevelManager.OnGhostLoadComplete: Failed to load ghosts, aborting (Defines.requireGhosts is true)");
            GameEvents.LevelLoadEvent( LoadingLevelId, GameEvents.LevelLoadStatus.Aborted );
        }
        else
        {
            Debug.Log("LevelManager.OnGhostLoadComplete");
            OnLoadComplete();
        }
    }

    void OnLoadComplete()
    {
        Debug.Log("LevelManager.OnLoadComplete (" + LoadingLevelId + ")");
        // The result arrives later through the race-started event handled by OnRaceStarted, which
        // decides between Ready and Aborted.
        Backend.Services.RaceService.StartRace(currentLevelId);
    }

    void OnRaceStarted(bool success, GameData.SessionData session)
    {
        if(success)
        {
            Debug.Log("LevelManager.OnRaceStarted was successful, session id: \"" + session.id + "\"");
            // Even after a successful race start, a level that requires ghosts is aborted if none
            // were loaded.
            if (!GhostManager.HasGhosts && Defines.requireGhosts)
            {
                Debug.Log("LevelManager.OnRaceStarted was successful, but no challengers were found");
                GameEvents.LevelLoadEvent(LoadingLevelId, GameEvents.LevelLoadStatus.Aborted);
            }
            else
            {
                GameEvents.LevelLoadEvent( LoadingLevelId, GameEvents.LevelLoadStatus.Ready );
            }
        }
        else
        {
            Debug.Log("LevelManager.OnRaceStarted failed to start race on " + LoadingLevelId + ")");
            GameEvents.LevelLoadEvent(LoadingLevelId, GameEvents.LevelLoadStatus.Aborted);
        }
    }

    /// <summary>
    /// Reports Loaded for the level currently being loaded; the id argument is only logged.
    /// </summary>
    public static void OnLevelActivated(string id)
    {
        Debug.Log("LevelManager.OnLevelActivated level \"" + id + "\" was activated");
        GameEvents.LevelLoadEvent(LoadingLevelId, GameEvents.LevelLoadStatus.Loaded);
    }

    public static string ActiveLevelId
    {
        get
        {
            return activeLevelId;
        }

        private set
        {
            activeLevelId = value;
        }
    }

    public static string LoadingLevelId
    {
        get
        {
            return loadingLevelId;
        }

        private set
        {
            loadingLevelId = value;
        }
    }

    /// <summary>
    /// Only null counts as "no level"; an empty string would still report an active level.
    /// </summary>
    public static bool HasActiveLevel
    {
        get
        {
            return (ActiveLevelId != null);
        }
    }

    public static bool IsLoading
    {
        get
        {
            // True only while a LoaderCoroutine load is in progress, since the coroutine clears
            // the operation when it is done.
            return (loadingOperation != null && !loadingOperation.isDone);
        }
    }

    public static string CurrentLevelId
    {
        get
        {
            return currentLevelId;
        }
    }

    /// <summary>
    /// Reads and writes through the static instance, so this throws NullReferenceException if no
    /// LevelManager has woken yet.
    /// </summary>
    public static LevelData CurrentLevelData
    {
        get
        {
            return instance.currentLevelData;
        }
        internal set
        {
            instance.currentLevelData = value;
        }
    }

    public static bool exists
    {
        get
        {
            return instance != null;
        }
    }

    public static string SpecificGhostId
    {
        // Setting a non-empty id makes the next level load that single ghost; null or empty goes
        // back to the other ghost sources.
        set
        {
            instance.ghostId = value;
            instance.loadSpecificGhost = !string.IsNullOrEmpty(value);
        }
        get
        {
            return instance.ghostId;
        }
    }

    ///////////////
    //LevelVariables
    public static Vector3 GetCheckpoint()
    {
        if (CurrentLevelData == null)
            return Vector3.zero;

        return CurrentLevelData.GetCheckpoint();
    }

    /// <summary>
    /// Loads MainUI synchronously and additively, only if it is not already loaded.
    /// </summary>
    public static void LoadUI()
    {
        if (IsLoaded(UI_SCENE))
        {
            Debug.Log("LevelManager: Trying to load already loaded scene: MainUI");
            return;
        }

        Debug.Log("LevelManager: Loading scene MainUI");
        SceneManager.LoadScene(UI_SCENE, LoadSceneMode.Additive);
    }

    public static void LoadLockerRoom()
    {
        // When the locker room is already loaded, it is not loaded again; the platform ghost is
        // hidden and the locker-room-active event is raised instead.
        if (IsLoaded(LOCKER_ROOM))
        {
            Debug.Log("LevelManager: Trying to load already loaded scene: LockerRoom");
            LoadingSequence.HidePlatformGhost();
            LevelEvents.InvokeLockerRoomActiveEvent(true);

            return;
        }

        Debug.Log("LevelManager: Loading scene LockerRoom");
        SceneManager.LoadScene(LOCKER_ROOM, LoadSceneMode.Additive);
    }

    public static void LoadIntro()
    {
        if (IsLoaded(INTRO_SCENE))
        {
            Debug.Log("LevelManager: Trying to load already loaded scene: Intro");
            return;
        }

        Debug.Log("LevelManager: Loading scene Intro");
        SceneManager.LoadScene(INTRO_SCENE, LoadSceneMode.Additive);
    }

    /// <summary>
    /// GetSceneByName gives an invalid scene for names that are not loaded, so this is false for
    /// unknown or unloaded names.
    /// </summary>
    public static bool IsLoaded(string scene)
    {
        return SceneManager.GetSceneByName(scene).isLoaded;
    }

}
