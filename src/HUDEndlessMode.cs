/*
 * Endless-mode HUD that copies game state into its widgets each frame: score, coins and multiplier
 * from tracking and user data, the shield button, and four power-up bars. Each bar follows one
 * power-up's enabled flag through a bool that remembers the previous frame, so Show and Hide run
 * only on changes, while the percentage tracks time over maximum time. Show fetches the player's
 * power-up model that Update reads, and hides itself outside endless mode. Hide resets every
 * widget to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDEndlessMode : ScreenBase {
  [Header("Endless Mode Hud")]
  public Text shieldAmountLabel;
  public ShieldButton shieldButton;
  public ScoreBox scoreHolder;
  public ScoreBox currencyHolder;
  public MultiplierScoreBox multipierHolder;
  public OpponentHighscoreHolder opponentHighscore;

  [Header("Power Up Bars")]
  public PowerUpProgressBar doubleCoinsBar;
  public PowerUpProgressBar magnetBar;
  public PowerUpProgressBar doubleScoreBar;
  public PowerUpProgressBar superKickBar;

  bool doubleCoinsActive;
  bool magnetActive;
  bool doubleScoreActive;
  bool superKickActive;

  Backend.Model.PowerUpModel powerUpModel;

  public override void Init() {
    base.Init();

    HideAllPowerUps();
    scoreHolder.Init();
    currencyHolder.Init();
    multipierHolder.Init();
    shieldButton.Init();
    opponentHighscore.Init();

    // Starts hidden; HUDScreen sets this flag through ShowEndlessHud.
    showing = false;
  }

  public override void Show(bool instant = false) {
    if (GameManager.CurrentGameMode == GameManager.GameModes.Endless) {

      base.Show(instant);

      HideAllPowerUps();
      // Update reads this model every frame for the four power-up bars.
      powerUpModel = GameManager.Player.powerups;

      shieldButton.Show();

      opponentHighscore.Show(false);
    } else {
      // In any other mode this routes to Hide, which also clears the widgets.
      Hide();
    }
  }

  public override void Hide(bool instant = false) {
    base.Hide(instant);
    Clear();
  }

  void HideAllPowerUps() {
    doubleCoinsBar.Hide(true);
    magnetBar.Hide(true);
    doubleScoreBar.Hide(true);
    superKickBar.Hide(true);
  }

  void Update() {
    UpdateShield();
    
    UpdateDoubleCoins();
    UpdateMagnet();
    UpdateDoubleScore();
    UpdateSuperKickScore();

    UpdateScore();
    UpdateCurrency();
    UpdateMultiplier();
  }

  void UpdateShield() {
    shieldButton.OnUpdate();
  }

  /// <summary>
  /// Comparing the flag with doubleCoinsActive makes the bar's Show run on the first enabled frame
  /// and Hide on the first disabled one, not every frame.
  /// </summary>
  void UpdateDoubleCoins() {
    if (powerUpModel.CoinMultiplierEnabled) {
      if (!doubleCoinsActive) {
        doubleCoinsBar.Show();
      }

      doubleCoinsActive = true;
    } else {
      if (doubleCoinsActive) {
        doubleCoinsBar.Hide();
      }

      doubleCoinsActive = false;
    }

    if (doubleCoinsActive) {
      // CoinMultiplierTime over CoinMultiplierMaxTime; for example 3 and 10 give 0.3.
      doubleCoinsBar.Percentage = powerUpModel.CoinMultiplierTime / powerUpModel.CoinMultiplierMaxTime;
    }
  }

  void UpdateMagnet() {
    if (powerUpModel.SuperMagnetEnabled) {
      if (!magnetActive) {
        magnetBar.Show();
      }

      magnetActive = true;
    } else {
      if (magnetActive) {
        magnetBar.Hide();
      }

      magnetActive = false;
    }

    if (magnetActive) {
      magnetBar.Percentage = powerUpModel.SuperMagnetTime / powerUpModel.SuperMagnetMaxTime;
    }
  }

  void UpdateDoubleScore() {
    if (powerUpModel.ScoreMultiplierEnabled) {
      if (!doubleScoreActive) {
        doubleScoreBar.Show();
        // Turning the score multiplier on also starts a glow on the multiplier box, and turning it
        // off plays the reset animation.
        multipierHolder.DoGlowAnimation();
      }

      doubleScoreActive = true;
    } else {
      if (doubleScoreActive) {
        doubleScoreBar.Hide();
        multipierHolder.DoGlowResetAnimation();
      }

      doubleScoreActive = false;
    }

    if (doubleScoreActive) {
      doubleScoreBar.Percentage = powerUpModel.ScoreMultiplierTime / powerUpModel.ScoreMultiplierMaxTime;
    }
  }

  void UpdateSuperKickScore() {
    if (powerUpModel.SuperKickEnabled) {
      if (!superKickActive) {
        superKickBar.Show();
      }

      superKickActive = true;
    } else {
      if (superKickActive) {
        superKickBar.Hide();
      }

      superKickActive = false;
    }

    if (superKickActive) {
      superKickBar.Percentage = powerUpModel.SuperKickTime / powerUpModel.SuperKickMaxTime;
    }
  }

  public void UpdateScore() {
    // The same tracked score also feeds the opponent highscore holder.
    scoreHolder.Score = TrackingManager.CurrentTrackingData.Score;
    opponentHighscore.SetScore(TrackingManager.CurrentTrackingData.Score);
  }

  public void UpdateCurrency() {
    currencyHolder.Score = TrackingManager.CurrentTrackingData.CoinPickups;
  }

  public void UpdateMultiplier() {
    multipierHolder.Score = Backend.Services.UserService.User.GetScoreMultiplier();
  }

  /// <summary>
  /// Resetting the active flags means a bar's Show runs again on the first frame its power-up is
  /// enabled after the next Show.
  /// </summary>
  void Clear() {
    shieldButton.Clear();

    doubleCoinsBar.Hide(false);
    doubleCoinsActive = false;
    doubleCoinsBar.Percentage = 0;

    magnetBar.Hide(false);
    magnetActive = false;
    magnetBar.Percentage = 0;

    doubleScoreBar.Hide(false);
    doubleScoreActive = false;
    doubleScoreBar.Percentage = 0;

    superKickBar.Hide(false);
    superKickActive = false;
    superKickBar.Percentage = 0;

    scoreHolder.Score = 0;
    opponentHighscore.Hide(false);
    currencyHolder.Score = 0;
    multipierHolder.Score = 0;
  }
}
