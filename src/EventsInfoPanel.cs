/*
 * Fills one event's info panel from the events service. EventChanged takes an index into the
 * metadata's event list, looks up that event's metadata and the player's progression for its id,
 * and then sets the glow, title, timer, progress bar, progression text and leaderboard labels.
 * Init must run first so the embedded progress bar records its full size, while Show and Hide only
 * toggle the panel's GameObject. Each call overwrites the label keys and parameters it uses, so
 * one panel serves whichever event is selected.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

using Backend;
using static Backend.Services;
using Backend.Model;

public class EventsInfoPanel : MonoBehaviour {
  public Image glow;
  public LocalizedText eventHeader;

  [Header("Timer Holder")]
  public LocalizedText timerHeader;
  public LocalizedTimer timer;
  public GameObject timerIcon;

  [Header("Progression")]
  public EventsProgressBar progressBar;
  public LocalizedText progressionInfoLabel;

  [Header("Leaderboards")]
  public LocalizedText leaderboardsValueLabel;
  public LocalizedText leaderboardsInfoLabel;

  public void Init() {
    progressBar.Init();
  }

  public void Show() {
    gameObject.SetActive(true);
  }

  public void Hide() {
    gameObject.SetActive(false);
  }

  public void EventChanged(int eventIndex) {
    EventsMetaDataModel.EventData metaData = EventsService.MetaData.events[eventIndex];
    EventsProgressionModel.EventProgression progression = EventsService.Progression.GetProgressData(metaData.id);

    // The glow is shown only when the metadata carries a color, and it is tinted with that color.
    if (metaData.containsColor) {
      glow.color = metaData.color;
      glow.gameObject.SetActive(true);
    } else {
      glow.gameObject.SetActive(false);
    }

    eventHeader.key = metaData.title;

    // Ended events hide the timer and its icon. Other events pick a header by whether they are
    // active, and bind the timer to an id built from the event id.
    if (!metaData.ended) {
      if (metaData.active) {
        timerHeader.key = "ID_EVENTS_END_IN";
      }
      else {
        timerHeader.key = "ID_EVENTS_STARTS_IN";
      }

      timer.gameObject.SetActive(true);
      timerIcon.SetActive(true);
      timer.timerID = "event_" + metaData.id;
    } else {
      timerHeader.key = "ID_EVENTS_EOR_EVENT_HAS_ENDED_HEADER";
      timer.gameObject.SetActive(false);
      timerIcon.SetActive(false);
    }

    // currentValue stays 0 in this method, so in the in-progress case the within-stage progress
    // equals progression.count.
    int currentValue = 0;
    // Params are cleared before the AddParam calls below so that values from a previously shown
    // event do not pile up.
    progressionInfoLabel.ClearParams();

    int targetProgression = 0;
    int progressionStage = 0;
    int progressionCurrentWithinStage = 0;

    // A stage of -1 is shown as the first tier with zero progress. A stage at or past numStages
    // shows the last stage, with current set equal to the target.
    if (progression.currentStage == -1) {
      targetProgression = metaData.progressionRewards.GetTier(0).target;
      progressionStage = 0;
      progressionCurrentWithinStage = 0;
    } else if (progression.currentStage >= progression.numStages) {
      targetProgression = metaData.progressionRewards.GetTier(progression.numStages).target;
      progressionStage = progression.numStages - 1;
      progressionCurrentWithinStage = targetProgression;
    } else {
      targetProgression = metaData.progressionRewards.GetTier(progression.currentStage).target;
      progressionStage = progression.currentStage;
      progressionCurrentWithinStage = (progression.count - currentValue);
    }

    progressBar.SetTarget(metaData.progressionRewards.GetTier(progressionStage).target);
    progressBar.SetCurrent(progressionCurrentWithinStage);

    object[] progressionSubArgs = new object[2] {
      targetProgression,
      Localization.GetLocalizedString("ID_EVENTS_GOAL_" + metaData.progressionRewards.key)
    };

    string progInfo = Localization.GetLocalizedString("ID_EVENTS_PROGRESSION_" + metaData.progressionRewards.descKey + "_DESC", progressionSubArgs);

    // The stage is shown 1-based, so stage 0 reads as 1. The key is set after both params, and
    // Refresh then redraws the label.
    progressionInfoLabel.AddParam(progressionStage + 1, false);
    progressionInfoLabel.AddParam(progInfo, false, false);
    progressionInfoLabel.silentKey = "ID_EVENTS_PROGRESSION_STAGE";
    progressionInfoLabel.Refresh();

    leaderboardsInfoLabel.ClearParams();

    object[] leaderboardSubArgs = new object[1] {
      Localization.GetLocalizedString("ID_EVENTS_GOAL_" + metaData.leaderboardRewards.key)
    };

    string lbInfo = Localization.GetLocalizedString("ID_EVENTS_LEADERBOARD_" + metaData.leaderboardRewards.descKey + "_DESC", leaderboardSubArgs);

    // Time leaderboards read progression.value as milliseconds. In both branches, a rank of 0 or
    // below takes the not-played key.
    if (metaData.leaderboardRewards.key == "TRACK_TIME") {
      if (progression.rank <= 0) {
        leaderboardsValueLabel.ClearParams();
        leaderboardsValueLabel.silentKey = "ID_TIME_NO_DATA";
        leaderboardsValueLabel.Refresh();
        leaderboardsInfoLabel.AddParam(lbInfo, false, false);
        leaderboardsInfoLabel.silentKey = "ID_EVENTS_LEADERBOARD_NOT_PLAYED";
      } else {
#pragma warning disable 618
        TimeSpan span = new TimeSpan();
        // For example, a value of 83456 gives 1 minute, 23 seconds and 456 milliseconds as the
        // three params.
        span = span.Add(TimeSpan.FromMilliseconds(progression.value));
          
        leaderboardsValueLabel.ClearParams();
        leaderboardsValueLabel.AddParam(span.Minutes, false);
        leaderboardsValueLabel.AddParam(span.Seconds, false);
        leaderboardsValueLabel.AddParam(span.Milliseconds, true);
        leaderboardsValueLabel.silentKey = "ID_TIME_M_S_MS";
        leaderboardsValueLabel.Refresh();
        leaderboardsInfoLabel.AddParam(progression.rank, false);
        leaderboardsInfoLabel.AddParam(lbInfo, false, false);
        leaderboardsInfoLabel.silentKey = "ID_EVENTS_LEADERBOARD_PLAYER_POS";
      }
    } else {
      if (progression.rank <= 0) {
        leaderboardsValueLabel.text = "-";
        leaderboardsInfoLabel.AddParam(lbInfo, false, false);
        leaderboardsInfoLabel.silentKey = "ID_EVENTS_LEADERBOARD_NOT_PLAYED";
      } else {
        // Scores get digit grouping and no decimals in the installed UI culture, for example
        // 1234567 shows as 1,234,567 under en-US.
        leaderboardsValueLabel.text = progression.value.ToString("N0", CultureInfo.InstalledUICulture);
        leaderboardsInfoLabel.AddParam(progression.rank, false);
        leaderboardsInfoLabel.AddParam(lbInfo, false, false);
        leaderboardsInfoLabel.silentKey = "ID_EVENTS_LEADERBOARD_PLAYER_POS";
      }
    }

    // A single Refresh covers all four leaderboard branches, once each branch has set its params
    // and key.
    leaderboardsInfoLabel.Refresh();
  }
}
