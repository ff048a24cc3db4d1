using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using Backend.Service;

/// <summary>
/// Runs in edit mode too, so Awake and OnEnable also fire in the editor and set the static level
/// and game mode references there.
/// </summary>
[ExecuteInEditMode]
public class LevelData : MonoBehaviour
{
  [Header("Level settings")]
  public bool disableScore = false;
  public GameModeSettings gameModeSettings;

  [Header("Level modifiers")]
  public LevelModifierData[] levelModifiers = null;
  private LevelModifierData currentLevelModifier = null;

  #region Lifecycle

  [Header("Debug helpers")]
  public GameManager.GameModes debugGameMode = GameManager.GameModes.Career;

  #endregion

  #region MonoBehaviour

  void Awake()
  {
    // Registered in Awake so other objects can read LevelManager.CurrentLevelData from their
    // Start; a later LevelData replaces it.
    LevelManager.CurrentLevelData = this;

    // Set the level's main game mode settings
    GameMode.Current.Settings = gameModeSettings;
  }

  void Start()
  {
    // The stadium is shown only while the ticket balance is positive; zero or a negative balance
    // hides it.
    if (Backend.Services.UserService.User.GetBalance(Backend.Currency.Tickets) > 0)
    {
      StadiumHolder.SetActive(true);
    }
    else
    {
      StadiumHolder.SetActive(false);
    }

    Debug.Log("GameMode: " + GameManager.CurrentGameMode);

    // Apply level modifiers, if any
    currentLevelModifier = GetLevelModifier(GameMode.Current.Tier);

    // reset the tracking manager
    TrackingManager.Reset();

    // clear the score
    ScoreManager.ClearScore();

    // reset the simulation manager
    SimulationManager.Pause();
    // Paused before the reset so the simulation does not advance between the reset and the intro.
    SimulationManager.Reset();

    // reset the current camera
    Lorviro.IBCamera.ResetCurrent();

    // complete the loading event
    LevelManager.OnLevelActivated(LevelManager.LoadingLevelId);
  }

  void OnEnable()
  {
    // Every subscription here is removed in OnDisable, so a disabled or unloaded level stops
    // reacting to triggers and pipe events.
    LevelEvents.levelTriggerEvent += OnLevelTriggerEvent;

    GameEvents.loadingPipeEvent += OnLoadingPipeEvent;
    GameEvents.endOfRaceEvent += OnEndOfRaceEvent;
  }

  void OnDisable()
  {
    LevelEvents.levelTriggerEvent -= OnLevelTriggerEvent;

    GameEvents.loadingPipeEvent -= OnLoadingPipeEvent;
    GameEvents.endOfRaceEvent -= OnEndOfRaceEvent;
  }

  /// <summary>
  /// Trigger flow is Intro, then Countdown, then Start, then Finish; the tutorial goes from Intro
  /// straight to Start.
  /// </summary>
  void OnLevelTriggerEvent(LevelEvents.LevelTriggerType type)
  {
    switch (type)
    {
      case LevelEvents.LevelTriggerType.Intro: 
          StartIntro(); 
          break;
      case LevelEvents.LevelTriggerType.Countdown: 
          StartCountdown();
          break;
      case LevelEvents.LevelTriggerType.Start: 
          StartRace();
          break;
      case LevelEvents.LevelTriggerType.Finish: 
          FinishLevel();
          break;
    }
  }

  void OnLoadingPipeEvent(GameEvents.LoadingPipeStatus status)
  {
    switch (status)
    {
      case GameEvents.LoadingPipeStatus.Entering: break;
      case GameEvents.LoadingPipeStatus.Entered: break;
      case GameEvents.LoadingPipeStatus.PrepareExit: break;
      // The intro begins while the platform is still leaving the pipe, not after it has fully
      // exited.
      case GameEvents.LoadingPipeStatus.Exiting: LevelEvents.LevelTriggerEvent(LevelEvents.LevelTriggerType.Intro); break;
      case GameEvents.LoadingPipeStatus.Exited: UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.HudScreen, true); break;
    }
  }

  void OnEndOfRaceEvent(GameEvents.EndOfRaceStatus status)
  {
    switch (status)
    {
      case GameEvents.EndOfRaceStatus.Entering: break;
      // The result screen opens only once the end-of-race sequence is fully entered.
      case GameEvents.EndOfRaceStatus.Entered: UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.ResultScreen, true); break;
      case GameEvents.EndOfRaceStatus.Exiting: break;
      case GameEvents.EndOfRaceStatus.Exited: break;
    }
  }

  void Update()
  {
    // The game mode is updated only while playing, so it gets no updates during the intro,
    // countdown or results.
    if (GameManager.GameState == GameManager.State.Playing)
    {
      GameMode.Current.OnUpdate();
    }
  }

  #endregion

  #region Gameplay

  void StartIntro()
  {
    Debug.Log("LevelData.StartIntro");

    // reset the current camera
    Lorviro.IBCamera.ResetCurrent();

    // hide the timer and score display
    UIManager.HUDScreen.ShowTimer = false;
    UIManager.HUDScreen.ShowScoreDisplay = false;

    // get the UI up and running while we do the intro camera
    UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.HudScreen, true);

    // Cutscene state keeps Update from ticking the game mode during the intro camera move.
    GameManager.GameState = GameManager.State.Cutscene;

    // trigger any asset changes that need to take place for the intro
    GameEvents.LevelEvent(GameEvents.LevelEventType.Intro);

    // invoke a callback after the camera has finished introducing the level
    Invoke("OnIntroComplete", 3.2f);
  }

  void OnIntroComplete()
  {
    Debug.Log("LevelData.OnIntroComplete");

    // The tutorial resets and starts the simulation here and raises Start directly, because it
    // never goes through StartCountdown.
    if (GameManager.CurrentGameMode == GameManager.GameModes.Tutorial)
    {
      // reset and start the simulation manager
      SimulationManager.Reset();
      SimulationManager.Start();

      // change over to playing immediately without going through the countdown screens
      GameManager.GameState = GameManager.State.Playing;

      // trigger the level start event
      LevelEvents.LevelTriggerEvent(LevelEvents.LevelTriggerType.Start);
    }
    else
    {
      // trigger the level countdown event
      LevelEvents.LevelTriggerEvent(LevelEvents.LevelTriggerType.Countdown);
    }
  }

  void StartCountdown()
  {
    Debug.Log("LevelData.StartCountdown");

    // change the game state
    GameManager.GameState = GameManager.State.CountDown;

    // show the hud UI
    UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.HudScreen, true);

    // Show the scoreboard, etc
    if (UIManager.HUDScreen)
    {
      UIManager.HUDScreen.ShowTimer = true;
      // The score display is shown only when the level has not disabled scoring; the timer is
      // always shown.
      UIManager.HUDScreen.ShowScoreDisplay = !disableScore;
      UIManager.HUDScreen.ShowEndlessHud = true;
    }

    // reset the tracking manager
    TrackingManager.Reset();

    // clear the score
    ScoreManager.ClearScore();

    // reset and start the simulation manager
    SimulationManager.Reset();
    // The simulation starts during the countdown, before the state becomes Playing at race start.
    SimulationManager.Start();

    // trigger the countdown level event for scene assets
    GameEvents.LevelEvent(GameEvents.LevelEventType.Countdown);

    // we skip the countdown in test mode
    if (GameManager.isAdHocMode)
    {
      Debug.Log("Starting level in test mode");
      OnCountdownComplete();
    }
  }

  public void OnCountdownComplete()
  {
    Debug.Log("LevelData.OnCountdownComplete");

    // trigger the start level event
    LevelEvents.LevelTriggerEvent(LevelEvents.LevelTriggerType.Start);
  }

  void StartRace()
  {
    Debug.Log("LevelData.StartRace");

    // change the game state
    AudioManager.PlayMusicTrack(EnvironmentManager.MusicIndex, AudioManager.MusicChannel.Primary);
    GameManager.GameState = GameManager.State.Playing;

    GameEvents.LevelEvent(GameEvents.LevelEventType.Start);
    GameMode.Current.RaceStart();

    // send analytics if we're in standard gameplay mode
    if (GameManager.isAdHocMode)
    {
      // nothing to do...
    }
    else
    {
      if (GameManager.CurrentGameMode == GameManager.GameModes.Tutorial)
      {
        // nothing to do...
      }
      else
      {
        AnalyticsManager.LevelStart(GameData.currLevelID, GameMode.Current.GetRaceStartAnalytics(new Dictionary<string, object>()));
      }
    }
  }

  void FinishLevel()
  {
    Debug.Log("LevelData.FinishLevel");

    // In ad hoc mode finishing loops straight back into a reset and intro, so no results flow
    // runs.
    if (GameManager.isAdHocMode)
    {
      ResetLevel();
    }
    else
    {
      GameMode.Current.RaceFinish();
    }
  }

  private void OnLockerRoomActiveEvent(bool active)
  {
    UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen, true);
    UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.CareerScreen, true);
    // Unsubscribes itself so the locker room and career screens open only once per subscription.
    LevelEvents.lockerRoomActiveEvent -= OnLockerRoomActiveEvent;
  }

  public void ResetLevel()
  {
    Debug.Log("Level reset");

    // reset the tracking manager
    TrackingManager.Reset();

    // pause the simulation
    SimulationManager.Pause();

    // reset the simulation manager
    SimulationManager.Reset();

    // reset the score for the current run
    ScoreManager.ClearScore();

    // trigger the reset event
    GameEvents.LevelEvent(GameEvents.LevelEventType.Restart);

    // trigger the intro event through the level data as some of our levels need to complete cutscenes
    LevelEvents.LevelTriggerEvent(LevelEvents.LevelTriggerType.Intro);
  }

  public void ReloadLevel()
  {
    // Fades primary music to zero over 1 second while the reload begins.
    AudioManager.SetChannelVolume(AudioManager.MusicChannel.Primary, 0f, 1f);
    LevelManager.ReloadLevel();
  }

  #endregion

  #region Level Modifiers

  [System.Serializable]
  public class LevelModifierData
  {
    [Header("Level tier")]
    public CareerService.Tier tier;

    [Header("Tier specific settings")]
    public GameObject[] setObjects;
  }

  private LevelModifierData GetLevelModifier(string tierId)
  {
    return GetLevelModifier(CareerService.GetTier(tierId));
  }

  /// <summary>
  /// The first non-null entry whose tier matches wins and its set objects are switched on; later
  /// duplicates for the same tier are ignored.
  /// </summary>
  private LevelModifierData GetLevelModifier(CareerService.Tier tier)
  {
    // see if this tier has any level modifiers
    if (levelModifiers != null && levelModifiers.Length > 0)
    {
      for (int index = 0; index < levelModifiers.Length; index++)
      {
        // ignore if a empty slot
        if (levelModifiers[index] == null)
          continue;

        LevelModifierData setter = levelModifiers[index];
        if (setter.tier == tier)
        {
          Debug.Log("LevelData.SetLevelModifiers for: " + tier);
          if (setter.setObjects != null && setter.setObjects.Length > 0)
          {
            for (int objIndex = 0; objIndex < setter.setObjects.Length; objIndex++)
            {
              Debug.Log("- Activating set: " + setter.setObjects[objIndex].name);
              setter.setObjects[objIndex].SetActive(true);
            }
          }

          return setter;
        }
      }
    }

    return null;
  }

  public LevelModifierData LevelModifier { get { return currentLevelModifier; } }
  #endregion

  #region Level Checkpoints
  public void RegisterCheckpoint(Transform checkpoint)
  {
    Debug.LogWarning("Register checkpoint: " + checkpoint.name);
  }

  public Vector3 GetCheckpoint(bool reset = false)
  {
    // return the default start position
    return new Vector3(7.5f, 3f, 1f);
  }

  #endregion
}
