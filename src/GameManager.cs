/*
 * Acts as the game's central singleton, holding the global state machine and the active game mode,
 * with static helpers that other code calls without a reference. Awake lets the first instance run
 * Initialize. Initialize sets the frame rate and sleep timeout, resets the state and mode, starts
 * services, analytics and tracking, registers debug panel entries, and caps the resolution. Every
 * state change goes through the GameState setter, which records the previous state and raises
 * GameEvents.GameStateEvent. Pause, Resume and app suspension all use it. The static accessors
 * lazily find scene objects, and the coroutine helpers run on the shared instance, so Initialize
 * must have run before they are used.
 */
using System;
using System.Collections;
using System.IO;
using Backend;
using UnityEngine;

using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using Lorviro;
using DG.Tweening;
using Backend.Model;
using UnityEngine.Analytics;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class GameManager : MonoBehaviour
{
	
    /// <summary>
    /// Chooses which GameMode subclass the CurrentGameMode setter builds; None falls to the default
    /// branch and gets a plain GameMode.
    /// </summary>
    public enum GameModes
    {
        None,
        Career,
        Tutorial,
        League,
        Versus,
		Streak,
		Endless,
		Events
    };
    /// <summary>
    /// Suspended is set when the app is backgrounded and Paused by Pause(); IsPaused counts both as
    /// paused.
    /// </summary>
    public enum State
    {
        None,
        LockerRoom,
        Loading,
        Playing,
		Suspended,
        Paused,
        Cutscene,
        EndOfRound,
        CountDown
    }
    /// <summary>
    /// Assigned only in Initialize; the static helpers route through it, and Initialized reports
    /// whether it is set.
    /// </summary>
    static GameManager instance;
    public static bool isAdHocMode = false;

    [Header("Settings")]
    public int targetFramerate = 60;
	/// <summary>
	/// Applied only while overrideTimeScale is on; see Update.
	/// </summary>
	[Range(0, 1f)]
	public float customTimeScale = 1f;

    [Header("References")]
    public MIMPlayer player;
    public IBCamera mainCamera;

    public AudioManager audioManager;
    public EnvironmentManager environmentManager;
	
	[Header("Debugging")]
	public bool overrideTimeScale = false;
	/// <summary>
	/// Holds the Time.timeScale read each frame before it is compared with customTimeScale.
	/// </summary>
	private float timeScale;

	
	static GameMode gameMode;

    static GameModes currentGameMode;
    static State currentState;
    static State previousState;

    /// <summary>
    /// Only the first GameManager to wake initializes. Any later copy keeps running, but its Update
    /// and OnApplicationPause return early because instance points elsewhere.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {            
            Initialize();
        }
    }

    public void Initialize()
    {
		// Makes Initialize safe to call directly as well as from Awake; once instance is set,
		// later calls return here.
		if(Initialized)
			return;
		
        Debug.Log("GameManager.Initialize");
        instance = this;

        Application.targetFrameRate = targetFramerate;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // currentState already defaults to None on a fresh start, so the setter returns early and
        // no GameStateEvent is raised.
        GameState = State.None;
        // The mode setter always runs, so this replaces GameMode with a plain GameMode instance.
        CurrentGameMode = GameModes.None;

        // Initialize backend first
		Services.Initialize();
        AnalyticsManager.Initialize();
		TrackingManager.Initialize();
		
		// Debug Log
		DebugDraw.enableTextLog = Defines.DebugMode;
		DebugDraw.Log("Version: " + Defines.FullVersion, "BuildVersion");
		DebugDraw.FPS();
		
        // Add stealth mode setting to debug panel
		DebugTools.AddHeaderToDebugPanel("Debug settings","DebugSettings");
		DebugTools.AddPropertyToDebugPanel<Defines>(null, "stealthMode", "DebugSettings");
		
		// The button runs ResetSettings, which deletes every file returned for the settings
		// folder.
		DebugTools.AddButtonToDebugPanel("Clear custom presets", ResetSettings, "DebugSettings", "Clear");

		// This makes sure you're starting new session in analytic backend
		AnalyticsManager.GameStart ();


        LimitResolution();
        Debug.Log("GameManager ready");
    }


    /// <summary>
    /// Going to background moves to Suspended and saves the current state as previous. Returning
    /// restores it: Paused, then background, then return gives Paused again, not Playing.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (instance != this)
            return;

        Debug.Log("GameManager.OnApplicationPause: " + paused);

        if (paused)
        {
            GameState = State.Suspended;
        }
        else
        {
            GameState = previousState;
        }
    }

    /// <summary>
    /// Resume always goes to Playing, unlike the return from suspension, which restores whatever
    /// state was saved.
    /// </summary>
    public static void Pause()
    {
        GameState = State.Paused;
    }

    public static void Resume()
    {
        GameState = State.Playing;
    }
    


    // For downsampling hi-res screens
    public static void LimitResolution()
    {
        // Only width is capped, and height is scaled by the same ratio to keep the aspect. For
        // example, 1440x2560 gives a ratio of 0.75 and becomes 1080x1920 fullscreen at 60 Hz.
        // Screens 1080 wide or narrower are left alone.
        int maxWidth = 1080;
        int currentWidth = Screen.width;
        int currentHeight = Screen.height;

        Debug.Log("Resolution is: " + currentWidth + "x" + currentHeight);

        if (currentWidth > maxWidth)
        {
            float ratio = (float)maxWidth / (float)currentWidth;
            currentWidth = (int)(currentWidth * ratio);
            // The int casts truncate, so odd products lose their fraction.
            currentHeight = (int)(currentHeight * ratio);
            Debug.Log("Setting resolution: " + currentWidth + "x" + currentHeight);
            Screen.SetResolution(currentWidth, currentHeight, true, 60);
        }
    }

    /// <summary>
    /// A null or empty file list deletes nothing.
    /// </summary>
    static void ResetSettings()
    {
		Debug.Log("Deleting all settings data");
		
		string[] presetFiles = IOManager.GetFilesInFolder(Defines.SettingsFolder, true, "*");
		if(presetFiles != null && presetFiles.Length > 0)
		{
			foreach(string file in presetFiles)
			{
				File.Delete(file);
			}
		}
    }

    void Update()
    {
        if (instance != this)
            return;

        // The beat-driven material tinting runs only in Playing, Cutscene and CountDown.
        if (GameState == State.Playing || GameState == State.Cutscene || GameState == State.CountDown)
        {
            // Pulsating mine
            if (EnvironmentManager.MineMaterial != null)
            {
                if (AudioManager.MusicMuted)
                {
                    // With music muted, the mine pulses on its own clock: PingPong sweeps 0 to 1
                    // and back at minePulseSpeed, moving the tint between white and red.
                    float heartBeat = Mathf.PingPong(Time.time * Defines.minePulseSpeed, 1);
                    Color pulse = Color.Lerp(Color.white, new Color32(255, 86, 86, 255), heartBeat);

                    EnvironmentManager.MineMaterial.SetColor("_Tint", pulse);
                }
                else
                {
                    // With music on, the tint follows BeatTime in the opposite direction: red at
                    // 0, white at 1.
                    Color pulse = Color.Lerp(new Color32(255, 86, 86, 255), Color.white, AudioManager.BeatTime);
                    EnvironmentManager.MineMaterial.SetColor("_Tint", pulse);
                }
            }

            // Pulsating emission color
            if (EnvironmentManager.ForegroundObjectMaterial != null)
            {
                if (AudioManager.MusicMuted)
                {
                    // Muted music leaves the emission at its base colour, with no pulse.
                    EnvironmentManager.ForegroundObjectMaterial.SetColor("_EmissionColor", EnvironmentManager.ForegroundObjectEmissionColor);
                }
                else
                {
                    // The inner Lerp sets a peak 80% of the way to white, and the outer Lerp
                    // blends toward it by BeatTime. A BeatTime of 0.5 therefore gives a colour 40%
                    // of the way from base to white.
                    Color pulse = Color.Lerp(EnvironmentManager.ForegroundObjectEmissionColor,
                                             Color.Lerp(EnvironmentManager.ForegroundObjectEmissionColor, Color.white, 0.8f),
                                             AudioManager.BeatTime);

                    EnvironmentManager.ForegroundObjectMaterial.SetColor("_EmissionColor", pulse);
                }
            }
        }

        // Unity maps the Android back button to KeyCode.Escape, so both reach UIManager.OnEscape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UIManager.OnEscape();
        }
		
		timeScale = Time.timeScale;
		// The override is written every frame, so any other change to Time.timeScale is
		// overwritten while overrideTimeScale is set.
		if (timeScale != customTimeScale && overrideTimeScale)
		{
			Time.timeScale = customTimeScale;
		}
		
        #region DEBUGGER_SHORTCUTS
        // These keyboard shortcuts exist only when Defines.DebugMode is on.
        if (Defines.DebugMode)
        {
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.D))
            {
                Debug.Log("Force disconnection");
                Network.Disconnect(1000);
            }

            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.R))
            {
                Debug.Log("Reload level");
                LevelManager.ReloadLevel();
            }

            if (Input.GetKeyDown(KeyCode.C))
            {
                Debug.Log("Toggle cutscene");
                // Leaving a cutscene returns to PreviousGameState, which the setter recorded when
                // the cutscene was entered.
                if (GameState == State.Cutscene)
                {
                    GameState = PreviousGameState;
                }
                else
                {
                    GameState = State.Cutscene;
                }
            }
        }
        #endregion
    }





    /// <summary>
    /// Silently does nothing when no instance exists. It starts by name because the string overload
    /// takes one argument, which is the wrapped enumerator.
    /// </summary>
    public static void Coroutine(IEnumerator enumerator)
    {
        if (instance)
        {
            Debug.Log("Starting Coroutine");
            instance.StartCoroutine("CoroutineWorker", enumerator);
        }
    }

    IEnumerator CoroutineWorker(IEnumerator enumerator)
    {
        Debug.Log("CoroutineWorker starting");
        // Each yielded value is passed through, so Unity waits on it exactly as if the enumerator
        // had been started directly.
        while (enumerator.MoveNext())
        {
            yield return enumerator.Current;
        }
    }


    // HACK: For uploading gzipped recordings, because Unity POST requests doesn't allow GZIP compression
    public static void UploadFileHack(WWW www)
    {
        // Needs a live instance to host the coroutine.
        instance.StartCoroutine(instance.WaitForPOSTRequest(www));
    }

    IEnumerator WaitForPOSTRequest(WWW www)
    {
        if (Defines.VerboseLogging)
            Debug.Log("Uploading file to: " + www.url);

        // Yielding the WWW suspends until the request completes, after which error or text can be
        // read.
        yield return www;

        if (Defines.VerboseLogging)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Response body:" + www.text);
            }
            else
            {
                Debug.Log("Response error: " + www.error);
            }
        }
    }


    public static void CallWithDelay(Action action, float delay)
    {
        // A zero or negative delay calls the action right away, before this method returns, and
        // needs no instance.
        if (delay <= 0f)
        {
            action();
        }
        else
        {
            instance.StartCoroutine(instance.DelayRoutine(action, delay));            
        }
    }

    IEnumerator DelayRoutine(Action action, float delay)
    {
        // Realtime waiting ignores Time.timeScale, so the action still fires while the time scale
        // is 0.
        yield return new WaitForSecondsRealtime(delay);
        action();
    }

    public static MIMPlayer Player
    {
        get
        {
            // The lookup result is cached. If no MIMPlayer exists, the field stays null and the
            // search repeats on each access.
            if (!instance.player)
            {
                instance.player = FindObjectOfType<MIMPlayer>();
            }
            return instance.player;            
        }
    }

    public static IBCamera Camera
    {
        get
        {
            // Returns null when no GameManager has initialized; otherwise it lazily finds and
            // caches the camera.
            if (instance)
            {
                if (!instance.mainCamera)
                {
                    instance.mainCamera = FindObjectOfType<IBCamera>();
                }
                return instance.mainCamera;
            }
            return null;
            
        }
    }

    public static AudioManager AudioManager
    {
        get
        {
            // The AudioManager is found once and cached on the instance.
            if (!instance.audioManager)
            {
                instance.audioManager = FindObjectOfType<AudioManager>();
            }
            return instance.audioManager;
        }
    }

    public static Transform tr
    {
        get
        {
            // Exposes the manager's transform, or null when no instance exists.
            if (instance != null)
            {
                return instance.transform;
            }
            return null;
        }
    }

    public static State GameState
    {
        get
        {
            return currentState;
        }
        set
        {
            // Assigning the same value returns early, so previousState changes only on real
            // transitions and listeners never get duplicate events.
            if (value == currentState)
                return;

            // previousState is saved before currentState is set, so GameStateEvent handlers can
            // read PreviousGameState.
            previousState = currentState;
            currentState = value;

            DebugDraw.Log("GameState: " + GameState, "GameState");

            Debug.Log("GameManager.GameState: " + currentState + " (Previous: " + previousState + ")");
            GameEvents.GameStateEvent(currentState);
        }
    }

    public static State PreviousGameState
    {
        get
        {
            return previousState;
        }
    }

    public static GameModes CurrentGameMode
    {
        get
        {
            return currentGameMode;
        }
        set
        {
            // Always builds a new GameMode object, even when the value is unchanged, which
            // discards the previous mode object.
            currentGameMode = value;

            switch (currentGameMode)
            {
                case GameModes.Career:
                    GameMode = new CareerMode();
                    break;
                case GameModes.Tutorial:
                    GameMode = new TutorialMode();
                    break;
                case GameModes.League:
                    GameMode = new LeagueMode();
                    break;
                case GameModes.Versus:
                    GameMode = new VersusMode();
                    break;
                case GameModes.Streak:
                    GameMode = new StreakMode();
                    break;
                case GameModes.Endless:
                    GameMode = new EndlessMode();
                    break;
                case GameModes.Events:
                    GameMode = new EventsMode();
                    break;
                default:
                    GameMode = new GameMode();
                    break;
            }
        }
    }

    public static GameMode GameMode
    {
        get
        {
            // Lazily creates a plain GameMode if none has been assigned.
            if (gameMode == null)
            {
                gameMode = new GameMode();
            }
            return gameMode;
        }
        set
        {
            gameMode = value;
        }
    }

    public static bool IsPaused
    {
        get { return GameState == State.Paused || GameState == State.Suspended; }
    }

    public static bool Initialized
    {
        get { return instance != null;  }
    }
}
