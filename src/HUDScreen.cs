/*
 * Main in-game HUD that shows the endless HUD, race position and an optional level timer, and
 * opens the pause or debug screen. Level events start and stop the timer, and a suspension during
 * play opens the pause menu. While shown and not paused, Update refreshes the timer text, vignette
 * fade and player position each frame. Init subscribes to level events and CleanUp removes that
 * subscription; the pickup and game-state handlers follow OnEnable and OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDScreen : ScreenBase {
  [Header("General")]
  public Image vignette;
  public GameObject pauseButton;
  public GameObject debugButtons;

  [Header("GameMode Specific")]
  public HUDEndlessMode endlessHud;
  public GameObject timerHolder;
  public Text timerLabel;
  public ScoreDisplay scoreDisplay;
  public PlayerPosDisplay playerPosDisplay;

  [Header("Colors")]
  public Color countDownTimerColor = Color.white;
  private Color vignetteColor = Color.white;

  public bool timerRunning = false;
  bool fadeVignette = false;
  float vignetteAlpha = 0;
  string timeFormat;

  Color timerStartColor;

  public override void Init() {
    endlessHud.Init();

    debugButtons.SetActive(Defines.DebugMode);
    // If localization is not ready, the format is read when the update event fires, and that
    // handler then unsubscribes itself.
    if (Localization.localizationReady) {
      timeFormat = Localization.GetLocalizedString("ID_TIME_M_S_MS");
    } else {
      LocalizationEvents.localizationUpdatedEvent += localizationReady;
    }

    scoreDisplay.Init();

    GameEvents.levelEvent += OnLevelEvent;

    timerStartColor = timerLabel.color;

    base.Init();
  }

  public override void Show(bool instant = false) {
    base.Show(instant);

    ShowEndlessHud = true;

    playerPosDisplay.Show(Backend.Services.RaceService.GetPlayerCount());
  }

  public override void Hide(bool instant = false) {
    base.Hide(instant);

    ShowEndlessHud = false;

    SetVignette(Color.clear, false);
  }

  void OnEnable() {
    UIEvents.OnSpecialPickupCollected += OnSpecialPickupCollected;
    GameEvents.gameStateEvent += OnGameStateChanged;
  }

  void OnDisable() {
    UIEvents.OnSpecialPickupCollected -= OnSpecialPickupCollected;
    GameEvents.gameStateEvent -= OnGameStateChanged;
  }

  void localizationReady() {
    LocalizationEvents.localizationUpdatedEvent -= localizationReady;
    timeFormat = Localization.GetLocalizedString("ID_TIME_M_S_MS");
  }

  void OnLevelEvent(GameEvents.LevelEventType type) {
    // Every level event stops the timer first; only Start turns it back on, and the pause button
    // is hidden on Activated and shown on Start.
    timerRunning = false;
    switch (type) {
      case GameEvents.LevelEventType.Activated:
        pauseButton.SetActive(false);
        break;
      case GameEvents.LevelEventType.Countdown:
        break;
      case GameEvents.LevelEventType.Start:
        timerRunning = true;
        pauseButton.SetActive(true);
        break;
      case GameEvents.LevelEventType.Restart:
        break;
      case GameEvents.LevelEventType.Checkpoint:
        break;
      case GameEvents.LevelEventType.Complete:
        break;
    }
  }

  void OnGameStateChanged(GameManager.State state) {
    switch (state) {
      case GameManager.State.Suspended:
        // Only a suspension that interrupts play opens the pause menu; OnShowPauseMenu sets the
        // state to Paused, so it is set back to Suspended right after.
        if (GameManager.PreviousGameState == GameManager.State.Playing) {
          OnShowPauseMenu();
          GameManager.GameState = GameManager.State.Suspended;
        }

        break;
    }
  }

  void OnSpecialPickupCollected(int index) {
    Debug.Log("SHOW SPECIAL PICKUP UI (index: " + index + ")");
  }

  public bool ShowTimer {
    get {
      return timerHolder.activeInHierarchy;
    }
    set {
      bool showTimer = value;

      // Endless mode never shows the timer, whatever value is passed.
      if (GameManager.CurrentGameMode == GameManager.GameModes.Endless) {
        showTimer = false;
      }

      if (showTimer) {
        // A positive time limit switches the label to countDownTimerColor; otherwise it uses the
        // color read in Init.
        bool showCountdownTimer = GameMode.Current.TimeLimit > 0;

        timerLabel.color = !showCountdownTimer ? timerStartColor : countDownTimerColor;
      }

      timerHolder.SetActive(showTimer);
    }
  }

  public bool ShowScoreDisplay {
    get {
      return scoreDisplay.gameObject.activeInHierarchy;
    }
    set {
      // Read before activation, so Show or Hide on the display runs only when visibility actually
      // changes.
      bool showing = ShowScoreDisplay;

      scoreDisplay.gameObject.SetActive(value);

      if (value && !showing) {
        scoreDisplay.Show();
      } else if (!value) {
        if (showing) {
          scoreDisplay.Hide();
        }
      }
    }
  }

  public bool ShowEndlessHud {
    get {
      return endlessHud.showing;
    }
    set {
      // Writes the endless HUD's flag directly rather than calling its Show or Hide.
      endlessHud.showing = value;
    }
  }

  public override void CleanUp() {
    GameEvents.levelEvent -= OnLevelEvent;
    GameEvents.gameStateEvent -= OnGameStateChanged;
    scoreDisplay.CleanUp();
    endlessHud.CleanUp();
    base.CleanUp();
  }

  public void Restart() {
    LevelManager.RestartLevel();
  }

  public void ShowDebugPanel() {
    if (Defines.DebugMode) {
      GameManager.GameState = GameManager.State.Paused;
      UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.DebugScreen);
    }
  }

  public void OnShowPauseMenu() {
    GameManager.GameState = GameManager.State.Paused;
    UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.PauseScreen);
  }

  private void Update() {
    if (!showing) return;

    if (!debugButtons.activeInHierarchy && Defines.DebugMode) {
      debugButtons.SetActive(true);
    } else if (debugButtons.activeInHierarchy && !Defines.DebugMode) {
      debugButtons.SetActive(false);
    }

    if (!GameManager.IsPaused) {
      if (ShowTimer) {
        // A running timer shows the live level time; otherwise the label shows the recorded finish
        // time.
        if (timerRunning && GameMode.Current != null) {
          timerLabel.text = TrackingManager.GetFormatedTime(GameMode.Current.LevelTimerMilliseconds, timeFormat);
        } else {
          timerLabel.text = TrackingManager.GetFormatedTime(TrackingManager.CurrentTrackingData.FinishTime, timeFormat);
        }
      }

      // Fades at 5 alpha per second, so a fully opaque vignette is gone after about 0.2 seconds
      // and is then disabled.
      if (fadeVignette && vignetteAlpha > 0) {
        vignetteColor.a = vignetteAlpha;
        vignette.color = vignetteColor;
        vignetteAlpha -= 5 * Time.deltaTime;

        if (vignetteAlpha <= 0) {
          vignette.enabled = false;
        }
      }

      playerPosDisplay.SetPlayerPos(Backend.Services.RaceService.GetPlayerPosition());
    }
  }

  //colour and fade
  public void SetVignette(Color color, bool fadeOut = false) {
    fadeVignette = fadeOut;
    vignetteColor = color;
    // This alpha is what Update counts down when fadeOut is set.
    vignetteAlpha = vignetteColor.a;

    // A fully transparent color disables the image instead of drawing it.
    if (vignetteAlpha == 0) {
      vignette.enabled = false;
      return;
    } else {
      vignette.enabled = true;
    }

    vignette.color = vignetteColor;
  }
}
