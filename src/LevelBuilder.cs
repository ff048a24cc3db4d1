/*
 * Streams the endless level as a stack of fixed-height scene chunks, loaded additively above the
 * player. Each frame, Update checks whether the player is within bufferDistance of the top.
 * LoadChunk then picks, in order, a chunk queued by a super kick, a checkpoint, a bonus chunk or a
 * regular chunk matching the current exit, and loads one at a time. Loaded chunks sit in a
 * circular buffer whose overwritten entry is unloaded. Once the stack is high enough, everything
 * shifts down and the shift is added to levelOffset, keeping distances correct.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Lorviro.Procedural;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.Events;
using static Backend.Services;

public class LevelBuilder : MonoBehaviour
{
    public const string CHUNK_PATH = "levels/procedural/chunks/";
    static LevelBuilder instance;

    [Header("Level generation")]
    [SerializeField]
    ChunkLibrary library;

    /// <summary>
    /// currentExit is the exit of the last placed chunk; loadingExit is the exit of the chunk still
    /// loading, used when a super kick has to continue the chain.
    /// </summary>
    string currentExit;
    string loadingExit;
    float levelHeight;
    double levelOffset; //NOTE: levelOffset + LevelHeight = durationInDistance
    int chunksLoaded;
    int chunkHeight = 50;
    [SerializeField] float levelOffsetDistance = 200;
    Queue<ChunkLibrary.Chunk> chunkQueue;

    [Header("Chunk buffer")]
    [SerializeField]
    int bufferSize = 5;
    public float bufferDistance = 50f;
    CircularBuffer<LoadedChunk> buffer;

    /// <summary>
    /// True while an asynchronous chunk load is running; both LoadChunk overloads return early, so
    /// only one load is in flight.
    /// </summary>
    bool buffering;
    EndlessModeSettings settings;
    WaitForEndOfFrame offsetDelay = new WaitForEndOfFrame();

    public void Start()
    {
        library.Generate();
        buffer = new CircularBuffer<LoadedChunk>(bufferSize);
        Reset();
    }

    /// <summary>
    /// Reset the level to its starting state
    /// </summary>
    public void Reset()
    {
        // Until the endless tutorial is done, generation starts from the TUTORIAL exit instead of
        // START.
        if (!UserService.User.tutorialModel.endlessTutorial)
        {
            currentExit = "TUTORIAL";
        }
        else
        {
            currentExit = "START";
        }

        levelHeight = 0;
        levelOffset = 0;
        chunksLoaded = 0;

        TrackingManager.LevelOffset = levelOffset;
    }

    void OnEnable()
    {
        LevelEvents.OnSuperKickEvent += OnSuperKickEvent;
    }

    void OnDisable()
    {
        LevelEvents.OnSuperKickEvent -= OnSuperKickEvent;
    }

    /// <summary>
    /// Unload loaded chunks
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < buffer.Count; i++)
        {
            UnloadChunk(buffer[i]);
        }
    }

    void OnSuperKickEvent(float distance)
    {
        // For a 420 m kick, floor(420 / 50) - 1 = 7 regular chunks are queued, plus one landing
        // chunk; kicks under 100 m queue only the landing chunk.
        int chunks = Mathf.FloorToInt(distance / chunkHeight) - 1;
        // Continues from the last queued chunk, else from the chunk still loading, else from the
        // last placed one, so each chunk's entry matches the previous exit.
        string exit = (chunkQueue != null && chunkQueue.Count > 0) ? chunkQueue.Last().exit : (buffering ? loadingExit : currentExit);
        Debug.Log($"SuperKickEvent, distance: {distance}, chunks: {chunks}");
        if (chunkQueue == null)
        {
            chunkQueue = new Queue<ChunkLibrary.Chunk>();
        }
        for (int i = 0; i < chunks; i++)
        {
            ChunkLibrary.Chunk chunk = library.GetChunk(exit);

            chunkQueue.Enqueue(chunk);
            exit = chunk.exit;

            Debug.Log("Adding chunk: " + chunk.filename + " to queue");
        }
        ChunkLibrary.Chunk landing = library.GetLandingChunk(exit);
        chunkQueue.Enqueue(landing);
        Debug.Log("Adding chunk: " + landing.filename + " to queue");
    }

    /// <summary>
    /// Load a new chunk when we've reached the end of the buffer
    /// </summary>
    void Update()
    {
        if (GameManager.Player.CurrentVerticalPosition + bufferDistance > LevelHeight)
        {
            LoadChunk();
        }
    }

    /// <summary>
    /// Loads a new chunk and prepares it for use
    /// </summary>
    void LoadChunk()
    {
        if (buffering)
            return;

        // Super-kick chunks take priority; a checkpoint is tested before a bonus, so when both
        // fall on the same count, such as 80 chunks, the checkpoint wins.
        if (chunkQueue != null && chunkQueue.Count > 0)
        {
            Debug.Log("Loading chunk from queue");
            LoadChunk(chunkQueue.Dequeue());
        }
        else if (NeedCheckpoint)
        {
            Debug.Log("NEED CHECKPOINT!");
            LoadChunk(library.GetCheckpointChunk(currentExit));
        }
        else if (NeedBonusChunk)
        {
            Debug.Log("NEED BONUS!");
            LoadChunk(library.GetBonusChunk(currentExit));
        }
        else
        {
            LoadChunk(library.GetChunk(currentExit));
        }
    }

    void LoadChunk(ChunkLibrary.Chunk chunk)
    {
        if (buffering)
            return;

        if (chunk == null)
        {
            throw new ArgumentNullException("chunk", "can't be null");
        }

        Debug.Log("Loading chunk: " + chunk.filename);
        buffering = true;
        loadingExit = chunk.exit;
        Backend.Service.AssetBundleService.Loader.LoadLevelAsync(CHUNK_PATH + chunk.filename, chunk.filename, LoadSceneMode.Additive, null, (bool success, Scene scene) =>
        {
            buffering = false;
            if (success)
            {
                foreach (GameObject root in scene.GetRootGameObjects())
                {
                    ChunkData data = root.GetComponent<ChunkData>();
                    if (data != null)
                    {
                        LoadedChunk loadedChunk = new LoadedChunk(scene, data);

                        LoadedChunk unloadChunk = buffer.Add(loadedChunk);

                        //Unload the overwritten chunk
                        UnloadChunk(unloadChunk);

                        // The new chunk is placed at the current top, and the top is then raised
                        // by its height.
                        loadedChunk.data.SetPosition(new Vector3(0, LevelHeight, 0));
                        loadedChunk.data.SetDifficulty(DifficultyRating);
                        LevelHeight += loadedChunk.data.height;

                        currentExit = chunk.exit;

                        // With the default levelOffsetDistance of 200, a top above 500 triggers a
                        // shift of 200 downward.
                        if (LevelHeight > levelOffsetDistance + 300)
                        {
                            StartCoroutine(OffsetLevel(levelOffsetDistance));
                        }
                        break;
                    }
                }
                // Counts every successful load, which drives the bonus and checkpoint spacing.
                ChunksLoaded += 1;
            }
        });
    }

    void UnloadChunk(LoadedChunk chunk)
    {
        if (chunk == null)
        {
            return;
        }
        Backend.Service.AssetBundleService.Loader.UnloadBundleAndDependencies(CHUNK_PATH+chunk.scene.name, true);
        SceneManager.UnloadSceneAsync(chunk.scene);
    }

    IEnumerator OffsetLevel(float offset)
    {
        yield return offsetDelay;

        // Moving 200 from levelHeight to levelOffset leaves TotalLevelHeight unchanged, for
        // example 520 + 0 becomes 320 + 200.
        levelOffset += offset;
        levelHeight -= offset;

        TrackingManager.LevelOffset = levelOffset;

        Vector3 v = new Vector3(0, -offset, 0);

        for (int i = 0; i < buffer.Count; i++)
        {
            buffer[i].data.OffsetPosition(v);
        }

        // Broadcasts the shift so other objects, such as the chaser, move with the chunks.
        LevelEvents.OffsetEvent(v);
    }

    public float LevelHeight
    {
        get { return levelHeight; }
        private set { levelHeight = value; }
    }

    public double LevelOffset
    {
        get { return levelOffset; }
        private set { levelOffset = value; }
    }

    public double TotalLevelHeight
    {
        get { return LevelHeight + levelOffset;  }
    }

    public int ChunksLoaded
    {
        get { return chunksLoaded; }
        private set { chunksLoaded = value; }
    }

    /// <summary>
    /// Returns the current difficulty rating
    /// </summary>
    public float DifficultyRating
    {
        // Maps the mode's difficulty level onto the curve; level 3 of a maximum of 10 evaluates at
        // 0.3, which the default linear curve returns unchanged.
        get { return Settings.difficultyCurve.Evaluate((float)GameMode.Current.DifficultyLevel / (float) Settings.maxDifficultyLevel); }
    }

    /// <summary>
    /// The difficulty settings that holds the values used for generating the difficulty
    /// </summary>
    public EndlessModeSettings Settings
    {
        get
        {
            if (settings == null)
            {
                // Cached on first use; the as cast leaves it null if the current mode's settings
                // are not EndlessModeSettings, and the lookup is then retried on the next access.
                settings = GameMode.Current.Settings as EndlessModeSettings;
            }

            return settings;
        }
    }

    public bool NeedBonusChunk
    {
        get
        {
            if (ChunksLoaded == 0)
                return false;

            // The default bonusFrequency gives 800 / 50 = 16, so a bonus comes every 16th chunk;
            // the integer division needs a frequency of at least 50 to avoid dividing by zero.
            return (ChunksLoaded % (Settings.bonusFrequency / chunkHeight) == 0);
        }
    }

    public bool NeedCheckpoint
    {
        get
        {
            if (ChunksLoaded == 0)
                return false;

            // The default checkpointFrequency gives 1000 / 50 = 20, so a checkpoint comes every
            // 20th chunk.
            return (ChunksLoaded % (Settings.checkpointFrequency / chunkHeight) == 0);
        }
    }
}
