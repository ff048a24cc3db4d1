/*
 * Runs a special-event race on top of the base game mode. ParseEventSettings turns backend event
 * settings into opponent count, player skill levels, aiming and charge overrides, a crash limit, a
 * countdown and pickup values. OnUpdate and OnTrackingEvent then check those values each frame and
 * on each tracked event, and fail the race with a reason code that FailId exposes. Pickups are
 * also reported as mission progress, but only after Environment has been read, because reading it
 * is what caches the environment key that picks the mission counters. The data and analytics
 * builders add event and arena identifiers before handing the dictionary to the base class.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventsMode : GameMode
{
    /// <summary>
    /// Key under which the current event id is added to race start data and matchmaking data.
    /// </summary>
    public const string KEY_EVENT_ID = "EVENT_ID";

    /// <summary>
    /// Reason code of the last fail raised here: "TIME", "BOUNCE" or "CRASH". It stays empty until
    /// a fail happens.
    /// </summary>
    private string failId = string.Empty;
    /// <summary>
    /// Zero means no crash limit. OneCrashModifierSettings sets it to 1, so the first crash fails
    /// the race.
    /// </summary>
    private int maxAllowedCrashes;
    /// <summary>
    /// Zero means no bounce limit; any positive value fails the race once the bounce count reaches
    /// it.
    /// </summary>
    private int maxAllowedBounces;

    /// <summary>
    /// Amount returned by GetEventValue for Pickups and DeluxePickups, and passed as the mission
    /// progress for each pickup. Both stay 0 until a PickupModifierSettings is parsed.
    /// </summary>
    private int standardPickupValue;
    private int specialPickupValue;

    /// <summary>
    /// Sent to matchmaking as the ghost limit; a value of 0 also makes LoadGhosts false.
    /// </summary>
    private int opponents = 4;

    /// <summary>
    /// Filled only as a side effect of reading Environment. It chooses which token mission counters
    /// pickups feed.
    /// </summary>
    private string environmentKey = string.Empty;

    // -----------------------------------------------------------------------------

    public EventsMode() : base()
    {
        // The base constructor has already run OnActivate, so this mode is Current and Idle before
        // these defaults are applied.
        ResetSettings();
    }

    /// <summary>
    /// Restores this class's own fields only; the inherited timeLimit and timerMode set by a
    /// countdown setting are left as they are.
    /// </summary>
    public void ResetSettings()
    {
        opponents = 4;
        failId = string.Empty;
        standardPickupValue = 0;
        specialPickupValue = 0;
        maxAllowedCrashes = 0;
        maxAllowedBounces = 0;
        environmentKey = string.Empty;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Only a running race in countdown mode can time out.
        if (State == GameModeState.Running && GameModeTimer == TimerMode.Countdown)
        {
            // In countdown mode the timer is clamped at zero, so zero means time is up. For
            // example, with a 60000 ms limit and 60010 ms elapsed the timer reads 0 and the race
            // fails. RaceFail leaves the Running state, so later frames skip this check.
            if (LevelTimerMilliseconds <= 0)
            {
                failId = "TIME";
                RaceFail();
            }
        }
    }

    public override void OnTrackingEvent(TrackingManager.Type type)
    {
        // The base call first turns pickups into coin pickups; the checks below only add fail and
        // mission logic.
        base.OnTrackingEvent(type);

        switch (type)
        {
            case TrackingManager.Type.Bounces:
                // Only a positive limit is checked, and reaching it counts as a fail: with a limit
                // of 3, the third bounce fails the race.
                if (maxAllowedBounces > 0)
                {
                    if (TrackingManager.CurrentTrackingData.Bounces >= maxAllowedBounces)
                    {
                        // Fail Event
                        failId = "BOUNCE";
                        RaceFail();
                    }
                }
                break;

            case TrackingManager.Type.Crashes:
                // With the one-crash modifier the limit is 1, so a crash count of 1 already meets
                // it.
                if (maxAllowedCrashes > 0)
                {
                    if (TrackingManager.CurrentTrackingData.Crashes >= maxAllowedCrashes)
                    {
                        // Fail Event
                        failId = "CRASH";
                        RaceFail();
                    }
                }
                break;

            case TrackingManager.Type.Pickups:
            case TrackingManager.Type.DeluxePickups:
                // The key is empty until Environment has been read for an event with environment
                // data; until then pickups feed no missions.
                if (!string.IsNullOrEmpty(environmentKey))
                {
                    // Each token event adds to the shared "crewTokens" counter and to its own
                    // token counter. The amount is the standard or special pickup value for the
                    // pickup kind. Any other key tracks nothing.
                    switch (environmentKey)
                    {
                        case "BoostTokenEvent":
                            Backend.Services.MissionService.MissionModel.Track("crewTokens", "collect", GetEventValue(type));
                            Backend.Services.MissionService.MissionModel.Track("boostTokens", "collect", GetEventValue(type));
                            break;
                        case "TrainerTokenEvent":
                            Backend.Services.MissionService.MissionModel.Track("crewTokens", "collect", GetEventValue(type));
                            Backend.Services.MissionService.MissionModel.Track("trainerTokens", "collect", GetEventValue(type));
                            break;
                        case "LootTokenEvent":
                            Backend.Services.MissionService.MissionModel.Track("crewTokens", "collect", GetEventValue(type));
                            Backend.Services.MissionService.MissionModel.Track("lootTokens", "collect", GetEventValue(type));
                            break;
                        case "VanityTokenEvent":
                            Backend.Services.MissionService.MissionModel.Track("crewTokens", "collect", GetEventValue(type));
                            Backend.Services.MissionService.MissionModel.Track("vanityTokens", "collect", GetEventValue(type));
                            break;
                    }
                }
                break;
        }
    }

    public override Dictionary<string, object> GetRaceStartData(Dictionary<string, object> data)
    {
        // Dictionary.Add throws on a duplicate key, so the caller's dictionary must not already
        // hold these keys. The base class then fills only the start keys that are still missing.
        data.Add(KEY_RACE_TYPE, "special-event");
        data.Add(KEY_EVENT_ID, Backend.Services.EventsService.CurrentEventId);

        return base.GetRaceStartData(data);
    }

    public override Dictionary<string, object> GetRaceEndData(Dictionary<string, object> data)
    {
        return base.GetRaceEndData(data);
    }

    public override Dictionary<string, object> GetMatchmakingData(Dictionary<string, object> data)
    {
        // Because KEY_GAMEMODE is set here, the base GetMatchmakingData keeps eventsMode instead
        // of adding the offline default.
        data.Add(KEY_ARENA_SHORTCODE, Backend.Services.EventsService.CurrentArenaId);
        data.Add(KEY_LEVEL_SHORTCODE, Backend.Services.EventsService.CurrentLevelId);
        data.Add(KEY_LEVEL_DIFFICULTY, (int)Backend.Services.EventsService.CurrentLevelTier);
        data.Add(KEY_GAMEMODE, (int)EnumGameMode.eventsMode);
        data.Add(KEY_GHOST_LIMIT, opponents);
        data.Add(KEY_EVENT_ID, Backend.Services.EventsService.CurrentEventId);

        return base.GetMatchmakingData(data);
    }

    public override Dictionary<string, object> GetRaceStartAnalytics(Dictionary<string, object> data)
    {
        data.Add("eventId", Backend.Services.EventsService.CurrentEventId);

        return base.GetRaceStartAnalytics(data);
    }

    public override Dictionary<string, object> GetRaceEndAnalytics(Dictionary<string, object> data)
    {
        data.Add("eventId", Backend.Services.EventsService.CurrentEventId);
        // These values were written by RaceFinish or RaceFail just before their hooks asked for
        // end analytics.
        data.Add("time", TrackingManager.CurrentTrackingData.FinishTime);
        data.Add("position", TrackingManager.CurrentTrackingData.FinishingPosition);
        data.Add("crashes", TrackingManager.CurrentTrackingData.Crashes);
        data.Add("minesHit", TrackingManager.CurrentTrackingData.MinesHit);
        data.Add("pickups", TrackingManager.CurrentTrackingData.Pickups);
        data.Add("deluxePickups", TrackingManager.CurrentTrackingData.DeluxePickups);

        return base.GetRaceEndAnalytics(data);
    }

    /// <summary>
    /// Pickup kinds get the values from PickupModifierSettings; every other type falls through to
    /// the base class, which returns 0.
    /// </summary>
    public override int GetEventValue(TrackingManager.Type type)
    {
        switch (type)
        {
            case TrackingManager.Type.Pickups:
                return standardPickupValue;

            case TrackingManager.Type.DeluxePickups:
                return specialPickupValue;
        }

        return base.GetEventValue(type);
    }

    /*
        GameMode Overrides
    */

    public override long LevelTimerMilliseconds
    {
        get
        {
            if (GameModeTimer == TimerMode.Countdown)
            {
                // Remaining time is the limit minus elapsed time, clamped at zero. For example,
                // 90000 - 30500 = 59500. A race failed by timeout therefore records a FinishTime
                // of 0.
                var timeLeft = timeLimit - SimulationManager.SimulationTime;
                return timeLeft >= 0 ? timeLeft : 0;
            }
            return SimulationManager.SimulationTime;
        }
    }

    public override string Environment
    {
        get
        {
            // Event environment data takes priority over the arena path below.
            var evt = Backend.Services.EventsService.MetaData.GetEventById(Backend.Services.EventsService.CurrentEventId);
            if (evt.environmentData != null)
            {
                // Caching the key here is what enables mission tracking for pickups in
                // OnTrackingEvent.
                environmentKey = evt.environmentData.key;

                if (!string.IsNullOrEmpty(environmentKey))
                    return "environments/events/" + environmentKey + "/" + environmentKey;
            }

            // Fallback arena path built from the arena id and the tier name. For arena id X and
            // Tier.Regular it gives "environments/arenas/X/Regular/XRegular".
            var id = Backend.Services.EventsService.CurrentArenaId;
            var diff = Backend.Services.EventsService.CurrentLevelTier.ToString();
            return "environments/arenas/" + id + "/" + diff + "/" + (id + diff);
        }
    }

    public override bool LoadGhosts
    {
        get
        {
            // Ghosts are loaded only when the event asks for at least one opponent.
            return opponents > 0;
        }
    }

    public override bool Failed
    {
        get
        {
            return State == GameModeState.Failed;
        }
    }

    /// <summary>
    /// Reason code of the most recent fail, read after the race ends.
    /// </summary>
    public string FailId
    {
        get
        {
            return failId;
        }
    }

    public override Backend.Service.CareerService.Tier Tier
    {
        get
        {
            // Tier comes from the event's current level tier rather than the base Regular default.
            return Backend.Services.EventsService.CurrentLevelTier;
        }
    }

    public override string GameModeID
    {
        get
        {
            return "events";
        }
    }

    /*
        EventsMetaDataModel.EventData.settings parsing
    */

    public void ParseEventSettings(List<Backend.Model.EventsMetaDataModel.GamePlaySettings> settings)
    {
        // Settings are applied in list order, so a later setting of the same kind overwrites an
        // earlier one.
        for (int i = 0; i < settings.Count; i++)
        {
            ParseEventSettings(settings[i]);
        }
    }

    public void ParseEventSettings(Backend.Model.EventsMetaDataModel.GamePlaySettings settings)
    {
        // Each setting is matched by its runtime type, and only the first matching branch runs.
        if (settings is Backend.Model.EventsMetaDataModel.OpponentSettings)
        {
            var os = (Backend.Model.EventsMetaDataModel.OpponentSettings)settings;
            opponents = os.opponentCount;

            if (Defines.VerboseLogging)
                Debug.Log("EventsMode.ParseEventSettings: opponents: " + opponents);
        }
        else if (settings is Backend.Model.EventsMetaDataModel.SkillSettings)
        {
            var ss = (Backend.Model.EventsMetaDataModel.SkillSettings)settings;

            switch (ss.skillType)
            {
                case Backend.Model.EventsMetaDataModel.SkillSettings.SkillType.None:
                    break;
                case Backend.Model.EventsMetaDataModel.SkillSettings.SkillType.KickForce:
                    // Skill values are written straight into the player's upgrades. Reset only
                    // resets powerups and settings overrides.
                    GameManager.Player.Upgrades.SetSpeedLevel(ss.skillValue);
                    break;
                case Backend.Model.EventsMetaDataModel.SkillSettings.SkillType.RecoverySpeed:
                    GameManager.Player.Upgrades.SetCrashRecoveryDuration(ss.skillValue);
                    break;
                case Backend.Model.EventsMetaDataModel.SkillSettings.SkillType.PickupMagnet:
                    GameManager.Player.Upgrades.SetPickupMagnetRadius(ss.skillValue);
                    break;
            }

            if (Defines.VerboseLogging)
                Debug.Log("EventsMode.ParseEventSettings: SkillSettings: " + ss.skillType + ": " + ss.skillValue);
        }
        else if (settings is Backend.Model.EventsMetaDataModel.ControllSettings)
        {
            var cs = (Backend.Model.EventsMetaDataModel.ControllSettings)settings;
            // Free aim on means snap aiming off.
            GameManager.Player.settings.snapAiming = !cs.freeAim;
            if (Defines.VerboseLogging)
                Debug.Log("EventsMode.ParseEventSettings: Free aim: " + !GameManager.Player.settings.snapAiming);
        }
        else if (settings is Backend.Model.EventsMetaDataModel.InstantChargeModifierSettings)
        {
            var ics = (Backend.Model.EventsMetaDataModel.InstantChargeModifierSettings)settings;
            GameManager.Player.settings.instantCharge = ics.value;
            if (Defines.VerboseLogging)
                Debug.Log("EventsMode.ParseEventSettings: Instant charge: " + GameManager.Player.settings.instantCharge);
        }
        else if (settings is Backend.Model.EventsMetaDataModel.OneCrashModifierSettings)
        {
            var ocs = (Backend.Model.EventsMetaDataModel.OneCrashModifierSettings)settings;
            // The flag becomes a limit of 1 or 0, and 0 disables the crash check.
            maxAllowedCrashes = ocs.value ? 1 : 0;
            if (Defines.VerboseLogging)
                Debug.Log("EventsMode.ParseEventSettings: Max allowed crashes: " + maxAllowedCrashes);
        }
        else if (settings is Backend.Model.EventsMetaDataModel.CountdownModifierSettings)
        {
            var cds = (Backend.Model.EventsMetaDataModel.CountdownModifierSettings)settings;
            // Converts seconds to milliseconds: a value of 45 gives a limit of 45000 ms.
            timeLimit = cds.value * 1000;
            // A value of zero or less turns the countdown off, so a limit of 0 never fails the race.
            if (timeLimit > 0)
            {
                timerMode = TimerMode.Countdown;
            }
            else
            {
                timerMode = TimerMode.Normal;
            }
            if (Defines.VerboseLogging)
                Debug.Log("EventsMode.ParseEventSettings: Time limit: " + timeLimit);
        }
        else if (settings is Backend.Model.EventsMetaDataModel.PickupModifierSettings)
        {
            var pms = (Backend.Model.EventsMetaDataModel.PickupModifierSettings)settings;

            // The small modifier applies to standard pickups and the large one to deluxe pickups.
            standardPickupValue = pms.smallModifier;
            specialPickupValue = pms.largeModifier;

            if (Defines.VerboseLogging)
                Debug.Log("EventsMode.ParseEventSettings: Pickup type: " + pms.pickupType);
        }
        else
        {
            // Unrecognised setting types only log a warning and change nothing.
            Debug.LogWarning("EventMode got unsupported setting: " + settings.GetType());
        }
    }

    public void ParseEnvironmentSettings()
    {

    }
}
