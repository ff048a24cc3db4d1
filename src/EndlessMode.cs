/*
 * Runs the endless game mode: difficulty and speed start at zero, and each checkpoint raises both
 * by one. Once the endless tutorial is done, a crash or chaser hit does not finish the run at once
 * but pauses the game and opens a timed continue offer. The offer has a paid continue and, on the
 * first continue only, an ad-funded one. Continuing resumes play and fires a Continue level event
 * plus a super kick, while cancelling finishes the race through the base class. Coin and pickup
 * events are scaled by the user's coin multiplier, and speed changes are pushed to the player's
 * upgrades.
 */
using Backend;
using Backend.Model;
using static Backend.Services;
using GameSparks.Core;
using Lorviro.Procedural;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EndlessMode : GameMode
{
    /// <summary>
    /// Backing field for SpeedLevel; only assignment through the property reaches the player.
    /// </summary>
    int speedLevel;

    public EndlessMode()
    {
        DifficultyLevel = 0;
        SpeedLevel = 0;

        DebugDraw.Log("SPEED: " + SpeedLevel, "EndlessModeSpeedLevel");
        DebugDraw.Log("DIFFICULTY: " + DifficultyLevel, "EndlessModeDifficultyLevel");
    }

    public override void RaceFinish()
    {
        // Only a running race can open the offer; after the first call the state is Idle, so
        // further hits do nothing until the player continues or cancels.
        if (State == GameModeState.Running)
        {
            // Before the endless tutorial is completed, a crash or chaser hit does not end the
            // run.
            if (!UserService.User.tutorialModel.endlessTutorial)
            {
                return;
            }

            State = GameModeState.Idle;
            GameManager.GameState = GameManager.State.Paused;

            GameManager.CallWithDelay(ShowContinuePopup, 1f); //NOTE: HACK so we can plow/karateKick
        }
    }

    protected override void OnRaceQuit()
    {
        // RaceFinish may have left the state Idle, so it is set back to Running before the base
        // finish runs.
        State = GameModeState.Running;
        base.RaceFinish();
    }

    private void OnContinue()
    {
        GameEvents.LevelEvent(GameEvents.LevelEventType.Continue);
        GameManager.GameState = GameManager.State.Playing;
        State = GameModeState.Running;
        // The Continue level event lets listeners such as the chaser reposition themselves before
        // play resumes.
        GameManager.Player.powerups.TriggerSuperKick(0);

        TrackingManager.Track(TrackingManager.Type.Continue);
    }

    public override void OnTrackingEvent(TrackingManager.Type type)
    {
        base.OnTrackingEvent(type);

        switch (type)
        {
            case TrackingManager.Type.ChaserHit:
            case TrackingManager.Type.Crashes:
                RaceFinish();
                break;

            case TrackingManager.Type.Checkpoint:
                // Each checkpoint raises difficulty and speed together; the SpeedLevel setter
                // reapplies the player speed immediately.
                DifficultyLevel += 1;
                SpeedLevel += 1;

                DebugDraw.Log("SPEED: " + SpeedLevel, "EndlessModeSpeedLevel");
                DebugDraw.Log("DIFFICULTY: " + DifficultyLevel, "EndlessModeDifficultyLevel");
                break;
        }
    }

    public override int GetEventValue(TrackingManager.Type type)
    {
        switch (type)
        {
            case TrackingManager.Type.Pickups:
            case TrackingManager.Type.CoinPickups:
                // Each coin or pickup is worth the user's coin multiplier instead of the base
                // value.
                return UserService.User.GetCoinMultiplier();
        }

        return base.GetEventValue(type);
    }

    public override Dictionary<string, object> GetRaceStartData(Dictionary<string, object> data)
    {
        data.Add(KEY_RACE_TYPE, "endless");
        data.Add(KEY_LEVEL_ID, "endless");
        return base.GetRaceStartData(data);
    }

    public override Dictionary<string, object> GetRaceEndData(Dictionary<string, object> data)
    {
        return base.GetRaceEndData(data);
    }

    /// <summary>
    /// Shows each hazard tutorial at most once: the flag is set before the popup, and the game
    /// stays paused until OnTutorialPopupDismissed resumes it.
    /// </summary>
    private void TriggerTutorial(TrackingManager.Type type)
    {
        switch (type)
        {
            default:
                break;

            case TrackingManager.Type.MinesHit:
                if (!UserService.User.tutorialModel.mineTutorial)
                {
                    UserService.User.tutorialModel.SetFlag("mineTutorial", true);

                    PopupManager.PopupOptions options = new PopupManager.PopupOptions
                    {
                        imageId = "mines"
                    };

                    PopupManager.Show(
                        "ID_POPUP_TUTORIAL_MINES_HEADER",
                        "ID_POPUP_TUTORIAL_MINES_DESCRIPTION",
                        "ID_POPUP_OK",
                        OnTutorialPopupDismissed,
                        PopupManager.PopupTypes.Information,
                        710,
                        options);

                    GameManager.Pause();
                }
                break;

            case TrackingManager.Type.LasersHitPlayer:
            case TrackingManager.Type.LasersHitProjectile:
                if (!UserService.User.tutorialModel.laserTutorial)
                {
                    UserService.User.tutorialModel.SetFlag("laserTutorial", true);

                    PopupManager.PopupOptions options = new PopupManager.PopupOptions
                    {
                        imageId = "lasers"
                    };

                    PopupManager.Show(
                        "ID_POPUP_TUTORIAL_LASERS_HEADER",
                        "ID_POPUP_TUTORIAL_LASERS_DESCRIPTION",
                        "ID_POPUP_OK",
                        OnTutorialPopupDismissed,
                        PopupManager.PopupTypes.Information,
                        710,
                        options);

                    GameManager.Pause();
                }
                break;

            case TrackingManager.Type.BarrierBounces:
                if (!UserService.User.tutorialModel.barrierTutorial)
                {
                    UserService.User.tutorialModel.SetFlag("barrierTutorial", true);

                    PopupManager.PopupOptions options = new PopupManager.PopupOptions
                    {
                        imageId = "breakableBarriers"
                    };

                    PopupManager.Show(
                        "ID_POPUP_TUTORIAL_BARRIERS_HEADER",
                        "ID_POPUP_TUTORIAL_BARRIERS_DESCRIPTION",
                        "ID_POPUP_OK",
                        OnTutorialPopupDismissed,
                        PopupManager.PopupTypes.Information,
                        710,
                        options);

                    GameManager.Pause();
                }
                break;
        }
    }

    private void OnTutorialPopupDismissed()
    {
        GameManager.Resume();
    }

    private void ShowContinuePopup()
    {
        ShowContinuePopup(false);
    }

    private void ShowContinuePopup(bool hideAdsButton)
    {
        List<GSData> costs = SettingsService.Settings.endlessContinueCosts;

        // Clamps the continue count into the cost table, so later continues reuse the last price;
        // with three entries and five continues the index is 2. The table must hold at least one
        // entry.
        int index = Mathf.Min(Mathf.Max(TrackingManager.CurrentTrackingData.Continues, 0), costs.Count - 1);
        int cost = costs[index].GetInt("cost").Value;

        // The popup counts down five seconds, and ContinueEndlessCanceled is its cancel callback.
        int totalSeconds = 5;
        Currency costType = ServiceHelper.GetCurrency(SettingsService.Settings.endlessContinueCosts[index].GetString("currencyType"));

        List<PopupManager.PopupButtonData> buttonDataArray = new List<PopupManager.PopupButtonData>();

        // The ad option is offered only for the first continue and is left out after an ad was
        // skipped or failed.
        if (index == 0 && !hideAdsButton)
        {
            buttonDataArray.Add(new PopupManager.PopupButtonData(
                 "ID_POPUP_ENDLESS_CONTINUE_AD_BUTTON",
                 ContinueEndlessWatchAd)
            {
                iconId = "adIcon",
            });
        }

        // The paid button shows the localized cost with the currency's icon and is disabled when
        // the user's balance of that currency is below the cost.
        buttonDataArray.Add(new PopupManager.PopupButtonData(
            Localization.GetLocalizedString(
                "ID_POPUP_YES_COST",
                cost
                ),
            ContinueEndless)
        {
            iconCollection = IconData.UiIconCollections.Currencies,
            iconId = ServiceHelper.GetCurrencyIconId(costType),
            disabled = cost > UserService.User.GetBalance(costType),
        });

        PopupManager.ShowContinueEndlessPopup(totalSeconds, buttonDataArray.ToArray(), ContinueEndlessCanceled);
    }

    private void ContinueEndlessWatchAd()
    {
        Debug.Log("ContinueEndlessWatchAd");
        AdManager.ShowVideo("continueEndlessVideo", AdWatched);
    }

    private void AdWatched(AdManager.AdResult result)
    {
        // A finished ad counts toward the endlessContinue mission and continues; a skipped or
        // failed ad reopens the popup without the ad button, leaving only the paid option.
        switch (result)
        {
            case AdManager.AdResult.Finished:
                Debug.Log("AdWatched :: Everlything ok");
                MissionService.MissionModel.Track("endlessContinue", "buy", 1);
                OnContinue();
                break;
            case AdManager.AdResult.Skipped:
                Debug.Log("AdWatched :: Skipped");
                ShowContinuePopup(true);
                break;
            case AdManager.AdResult.Failed:
                Debug.Log("AdWatched :: Failed");
                ShowContinuePopup(true);
                break;
        }
    }

    private void ContinueEndless()
    {
        Debug.Log("ContinueEndlessPaid");
        // Reports the current continue count to the race service with no callback and resumes at
        // once without waiting for a reply.
        RaceService.ContinueEndless(TrackingManager.CurrentTrackingData.Continues, null);
        OnContinue();
    }

    private void ContinueEndlessCanceled()
    {
        Debug.Log("ContinueEndlessCanceled");
        // Sets the state back from Idle to Running before the base finish, as OnRaceQuit does.
        State = GameModeState.Running;
        base.RaceFinish();
    }

    public override TimerMode GameModeTimer
    {
        // Endless runs have no race timer.
        get { return TimerMode.None; }
    }

    public override string Environment
    {
        get { return "environments/endless/Endless"; }
    }

    public override Backend.Service.CareerService.Tier Tier
    {
        get { return Backend.Service.CareerService.Tier.None; }
    }

    public int SpeedLevel
    {
        get { return speedLevel; }
        set
        {
            speedLevel = value;
            // Each change is pushed to the player's upgrades using the speed curve from the
            // current settings.
            GameManager.Player.Upgrades.SetSpeedLevel(speedLevel, settings.speedCurve);
        }
    }

    public override bool SaveGhosts
    {
        // Endless runs never save ghosts.
        get { return false; }
    }

    public override bool AllowPowerups
    {
        get { return true; }
    }

    public override string GameModeID
    {
        get { return "endless"; }
    }

    public override GameModeSettings Settings
    {
        get { return settings; }
        set
        {
            settings = value;
            SpeedLevel = SpeedLevel; //NOTE: HACK, Refreshes the speed level with new settings
        }
    }
}
