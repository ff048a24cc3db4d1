/*
 * Builds an endless vertical level out of chunk scenes loaded additively from asset bundles. Each
 * frame, Update compares the player's height plus chunkLoadDistance with LevelHeight. When the
 * level is too short, LoadChunk asks the library for a chunk that fits the current exit, and only
 * one load runs at a time. Loaded chunks go into a fixed-size circular buffer, and the one pushed
 * out is unloaded. Past recenterDistance plus 100, everything shifts down by recenterDistance and
 * the shift is added to LevelOffset, so TotalLevelHeight still counts the real climb.
 */
using UnityEngine;
using System.Collections.Generic;
using Lorviro;
using UnityEngine.SceneManagement;
using Backend.Service;
using System;

namespace Lorviro.Procedural
{
    /// <summary>
    /// Class for setting up and maintaining a procedural level, by loading and unloading chunks at runtime and checking
    /// each frame if a new chunk should be loaded, this will instantiate a new Chunk from the source list 
    /// that is appropriate for use as well as check for current buffer state and destroy old chunks accordingly
    /// </summary>
    public class LevelGenerator : MonoBehaviour
    {
        public const string CHUNK_PATH = "levels/procedural/chunks/";

        // Singleton instance
        public static LevelGenerator instance;  

        [Header("Components")]
        [Tooltip("The chunk library to use when generating levels")]
        public ChunkLibrary library;

        [Tooltip("Transform of the target that will load new chunks, usually a camera (if empty the main camera will be used)")]
        public Transform chunkLoader;

        [Tooltip("LevelChaser object")]
        public LevelChaser chaser;

        [Header("Settings")]
        [Tooltip("Seed to use, if empty a random seed will be used")]
        public string seed = string.Empty;

        [Tooltip("How far ahead of the camera should new chunks be loaded")]
        public int chunkLoadDistance = 50;

        /// <summary>
        /// Capacity of the circular buffer of loaded chunks; it is read once, in Awake.
        /// </summary>
        [Tooltip("How many pieces should be kept alive at a time")]
        public int bufferSize = 5;

        /// <summary>
        /// Recentering fires once LevelHeight exceeds this plus 100; e.g. with 200, a height of 310
        /// is shifted down to 110 before the new chunk is added.
        /// </summary>
        [Tooltip("How far the level will reset")]
        public float recenterDistance = 200f;

        [Header("Difficulty")]
        public AnimationCurve difficultyCurve = null;
        public uint maxDifficultyDistance = 1000;

        public float reactModeDistance = 2f;
        public float reactModeTimeScale = 0.2f;

        /// <summary>
        /// Inspector switches that act as one-shot buttons: Update runs the action once and clears
        /// the flag.
        /// </summary>
        public bool debugAddChunks = false;
        public bool printDifficultySheet = false;

        // Use our own randomizer to better be able to track and set seeds, we do this to both keep track of the seed being used
        // (in case we need it for debugging and to share it between play sessions)
        public static System.Random randomizer;

        // Queue with next preselected chunk
        private Queue<ChunkLibrary.Chunk> chunkQueue = new Queue<ChunkLibrary.Chunk>();

        /// <summary>
        /// True while a chunk load is in flight; it blocks further loads until the callback clears
        /// it, whether the load succeeded or not.
        /// </summary>
        private bool isBuffering = false;

        private CircularBuffer<LoadedChunk> buffer = null;

        // Level height and level offset
        private float levelHeight = 0;
        private static double levelOffset = 0;

        // Debug helpers
        [Header("Debug helpers")]
        public bool verboseLogging = true;

        private bool finishTriggered = false;

        private string currentExit = "START";

        private void Awake()
        {
            instance = this;

            // An empty seed uses the tick count; otherwise the seed string's hash becomes the
            // seed, which is logged when verbose logging is on.
            int newSeed = string.IsNullOrEmpty(seed) ? System.Environment.TickCount : seed.GetHashCode();
            randomizer = new System.Random(newSeed);

            buffer = new CircularBuffer<LoadedChunk>(bufferSize);

            library.Generate();

            if (Defines.VerboseLogging && verboseLogging)
                DebugDraw.Log("Level seed: " + newSeed, "LevelGeneratorLog00");

            Reset();
        }

        private void OnDestroy()
        {
            for (int i = 0; i < buffer.Count; i++)
                UnloadChunk(buffer[i]);
        }

        private void Reset()
        {
            currentExit = "START";
            levelHeight = 0;
            levelOffset = 0;
            finishTriggered = false;
        }

        private void Update()
        {
            if (debugAddChunks)
            {
                LoadChunk();
                debugAddChunks = false;
            }

            if (printDifficultySheet)
            {
                PrintDifficultySheet();
                printDifficultySheet = false;
            }

            UpdateChaser();
            UpdateChunks();

            if (Defines.VerboseLogging && verboseLogging)
            {
                DebugDraw.Log("Level height: " + LevelHeight + "(Total: " + TotalLevelHeight + ")", "LevelGeneratorLog01");
                DebugDraw.Log("Level progress: " + LevelProgress + " (Max: " + maxDifficultyDistance + ")", "LevelGeneratorLog02");
                DebugDraw.Log("Difficulty rating: " + difficultyCurve.Evaluate(LevelProgress), "LevelGeneratorLog03");
            }
        }

        /// <summary>
        /// E.g. with chunkLoadDistance 50, a player at 120 and LevelHeight 160 cause a load because
        /// 170 &gt; 160; a player at 100 does not.
        /// </summary>
        private void UpdateChunks()
        {
            // Load more chunks ahead of the player
            if (CurrentVerticalPosition + chunkLoadDistance > LevelHeight)
                LoadChunk();
        }

        private void UpdateChaser()
        {
            if (GameManager.GameState != GameManager.State.Playing)
                return;
        }

        private void LoadChunk()
        {
            if (isBuffering)
                return;

            // The next chunk is picked by the current exit, which each placed chunk moves on to its
            // own exit.
            ChunkLibrary.Chunk tile = library.GetChunk(currentExit);

            // When there is no chunk for the current exit, nothing is requested and isBuffering
            // stays false, so the next frame asks again.
            if (tile != null)
            {
                isBuffering = true;

                AssetBundleService.Loader.LoadLevelAsync(CHUNK_PATH + tile.filename, tile.filename, LoadSceneMode.Additive, null, (success, scene) =>
                {
                    if (success)
                    {
                        List<GameObject> sceneObjects = new List<GameObject>();
                        scene.GetRootGameObjects(sceneObjects);

                        for (int i = 0; i < sceneObjects.Count; i++)
                        {
                            // The first root object that carries ChunkData defines the chunk; the
                            // remaining roots are not checked.
                            ChunkData data = sceneObjects[i].GetComponent<ChunkData>();

                            if (data != null)
                            {
                                LoadedChunk loadedChunk = new LoadedChunk(scene, data);
                                // A non-null result is taken as the chunk pushed out of the full
                                // buffer and is unloaded at once.
                                LoadedChunk oldChunk = buffer.Add(loadedChunk);
                                if (oldChunk != null)
                                    UnloadChunk(oldChunk);

                                // Recentering runs before the new height is added, so the check
                                // uses the height from before this chunk.
                                if (LevelHeight > recenterDistance + 100f)
                                    OffsetLevel(recenterDistance);

                                LevelHeight += loadedChunk.data.height;
                                // The exit advances only after a successful placement, so a failed
                                // load retries the same exit.
                                currentExit = tile.exit;

                                if (Defines.VerboseLogging && verboseLogging)
                                    Debug.Log("Chunk placed, new level height is: " + LevelHeight + " (Offset: " + LevelOffset + ")");

                                isBuffering = false;

                                return;
                            }
                        }
                    }

                    // Reached on failure or when no root has ChunkData, which lets the next frame
                    // try again.
                    isBuffering = false;
                });
            }
        }

        private void UnloadChunk(LoadedChunk loadedChunk)
        {
            AssetBundleService.Loader.UnloadBundleAndDependencies(CHUNK_PATH + loadedChunk.scene.name, true);
            SceneManager.UnloadSceneAsync(loadedChunk.scene);
        }

        /// <summary>
        /// Moves every tracked object down by value and moves the same amount from LevelHeight into
        /// LevelOffset, so TotalLevelHeight and all relative positions stay unchanged.
        /// </summary>
        private void OffsetLevel(float value)
        {
            LevelOffset += value;
            LevelHeight -= value;

            Vector3 offset = new Vector3(0, -value, 0);

            for (int i = 0; i < buffer.Count; i++)
                buffer[i].data.OffsetPosition(offset);

            // The player, its projectile, the camera and the chaser all move with the chunks;
            // anything left out would seem to jump up by value.
            GameManager.Player.OffsetPosition(offset);
            GameManager.Player.Projectile.OffsetPosition(offset);

            GameManager.Camera.OffsetPosition(offset);
            chaser.OffsetPosition(offset);
        }

        public double CurrentVerticalPosition
        {
            get
            {
                return GameManager.Player.Projectile.Active ? GameManager.Player.Projectile.Position.y : GameManager.Player.Position.y;
            }
        }

        public double HighestVerticalPosition
        {
            get
            {
                return Mathf.Max(GameManager.Player.Position.y, GameManager.Player.Projectile.Position.y);
            }
        }

        public float LevelHeight
        {
            get { return levelHeight; }
            private set { levelHeight = value; }
        }

        public static double LevelOffset
        {
            get { return levelOffset; }
            private set { levelOffset = value; }
        }

        // Combined level height, that is the level height and level offset (which is the level distance the level has been reset)
        public double TotalLevelHeight
        {
            // E.g. a LevelHeight of 110 after one recenter of 200 gives 310.
            get { return LevelHeight + LevelOffset; }
        }

        public float LevelProgress
        {
            get
            {
                // E.g. a TotalLevelHeight of 500 with maxDifficultyDistance 1000 gives 0.5;
                // anything past 1000 gives 1.
                return Mathf.Clamp01((float)TotalLevelHeight / maxDifficultyDistance);
            }
        }

        public Transform ChunkLoader
        {
            get
            {
                // Unity's null check also catches a destroyed transform; in either case it falls
                // back to the current camera and keeps that.
                if (!chunkLoader)
                    chunkLoader = IBCamera.current.transform;

                return chunkLoader;
            }
        }

        /// <summary>
        /// Logs a simulated run of 100 steps: each step reads the difficulty curve at i/100 and
        /// activates a random number of five test objects.
        /// </summary>
        private void PrintDifficultySheet()
        {
            int iter = 100;
            int numberObst = 5;

            GameObject[] obst = new GameObject[numberObst];
            for (int i = 0; i < numberObst; i++)
                obst[i] = new GameObject("TestObject" + i);

            Debug.Log("Difficulty sheet, iterations " + iter + ", obstacles per chunk: " + obst.Length);

            for (int i =0; i < iter; i++)
            {
                Debug.Log("- Progress: " + i + "/" + iter);

                float diff = difficultyCurve.Evaluate(((float)i) / iter);
                // Next excludes its upper bound: a rating of 0.5 gives RoundToInt(3.5) = 4, so 0
                // to 3 objects, and a rating of 1 allows 0 to 5.
                int num = randomizer.Next(0, Mathf.RoundToInt(diff * obst.Length + 1));
                Debug.Log("- Rating: " + diff);
                Debug.Log("- Obstacles: " + num + "/" + obst.Length);
                obst.Shuffle(randomizer);

                for (int j = 0; j < num; j++)
                    Debug.Log("-- Obstacle " + obst[j].name + " activated");
            }
        }
    }

    /// <summary>
    /// Pairs a loaded scene with its ChunkData, so OffsetLevel can move the chunk and UnloadChunk
    /// can find its scene.
    /// </summary>
    public class LoadedChunk
    {
        public ChunkData data;

        public Scene scene;

        public LoadedChunk(Scene scene, ChunkData data)
        {
            this.scene = scene;
            this.data = data;
        }
    }
}
