/*
 * Base for every race mode. It holds the race state (Idle, then Running, then Finished or Failed),
 * the player position, the timer mode and limit, a lazily seeded random generator and a difficulty
 * level. Constructing any mode makes it the static Current through OnActivate. RaceFinish and
 * RaceFail act only while Running: they store the result in tracking data, notify scoring, game
 * events and the UI, start the end-of-race sequence, reset player overrides, and then run the hook
 * that sends analytics. Subclasses add their keys to the data dictionaries before calling the base
 * builders. The base builders add some keys only if they are missing and others unconditionally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Backend.Util;

public class GameMode
{
    /// <summary>
    /// Race lifecycle: RaceStart moves to Running, and Running ends in Finished or Failed.
    /// </summary>
    public enum GameModeState : int
    {
        Idle, Running, Failed, Finished
    }

    /// <summary>
    /// Countdown makes subclasses such as EventsMode count the timer down from the time limit.
    /// </summary>
    public enum TimerMode
    {
        None,
        Normal,
        Countdown
    }

    //------------------------------------------------------------------------
    #region Race start/end data keys

    public const string KEY_ARENA_ID = "ARENA_ID";
    /// <summary>
    /// Keys used in race start data; subclasses may set them before calling the base builder.
    /// </summary>
    public const string KEY_LEVEL_ID = "LEVEL_ID";
    public const string KEY_RACE_TYPE = "RACE_TYPE";
    public const string KEY_TIER_NAME = "LEAGUE_NAME";
    public const string KEY_BOSS_MODE = "BOSS_MODE";
    public const string KEY_OPPONENT_ID = "OPPONENT_ID";
    public const string KEY_TIMESTAMP = "SYS_USTAMP";

    #endregion


    #region Matchmaking data keys

    /// <summary>
    /// Keys used in matchmaking requests.
    /// </summary>
    public const string KEY_ARENA_SHORTCODE = "ARENA_SHORT_CODE";
    public const string KEY_LEVEL_SHORTCODE = "LEVEL_SHORT_CODE";
    public const string KEY_LEVEL_DIFFICULTY = "LEAGUE";
    public const string KEY_GAMEMODE = "GAME_MODE";
    public const string KEY_GHOST_LIMIT = "LIMIT";

    #endregion

    #region Current GameMode accessor

    /// <summary>
    /// Last mode constructed. OnActivate sets it, and nothing here clears it.
    /// </summary>
    private static GameMode current = null;
    public static GameMode Current { get { return current; } }

    #endregion

    protected GameModeState state = GameModeState.Idle;
    /// <summary>
    /// Created in the constructor when null.
    /// </summary>
    protected GameModeSettings settings;

    /// <summary>
    /// The generator is built from Seed on first access to Randomizer.
    /// </summary>
    protected System.Random randomizer;
    /// <summary>
    /// Zero means no seed has been chosen yet.
    /// </summary>
    protected int seed;

    /// <summary>
    /// Time limit in milliseconds; only used when the timer mode is Countdown.
    /// </summary>
    protected int timeLimit = 0;

    /// <summary>
    /// Starts at 1 and rises by one each time a ghost finishes ahead of the player.
    /// </summary>
    protected int playerPosition = 1;
    protected int difficultyLevel = 1;

    protected TimerMode timerMode = TimerMode.Normal;

    public GameMode()
    {
        if (settings == null)
        {
            // A fresh GameModeSettings asset is created in memory for each mode instance.
            settings = ScriptableObject.CreateInstance<GameModeSettings>();
        }
        randomizer = null; seed = 0;
        // OnActivate is virtual and runs here, before any subclass constructor body.
        OnActivate();
    }

    public virtual void RaceStart()
    {
        Debug.Log("RaceStart!");

        State = GameModeState.Running;

        // Position starts at 1; OnGhostFinish pushes it back one place for each ghost that crosses
        // first.
        PlayerPosition = 1;

        OnRaceStart();
    }

    public virtual void RaceFinish()
    {
        // The Running guard makes repeat calls do nothing, and a finish after a fail is ignored
        // too.
        if (State == GameModeState.Running)
        {
            Debug.Log("RACE FINISHED :: " + PlayerPosition);
            State = GameModeState.Finished;

            TrackingManager.CurrentTrackingData.FinishingPosition = PlayerPosition;
            // FinishTime is read through Current, which is this instance once its constructor has
            // run.
            TrackingManager.CurrentTrackingData.FinishTime = Current.LevelTimerMilliseconds;

            ScoreManager.SetFinishPosition(TrackingManager.CurrentTrackingData.FinishingPosition);

            GameEvents.LevelEvent(GameEvents.LevelEventType.Complete);
            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.FinishlineScreen, true);

            EndOfRaceSequence.Start(Defines.finishRaceDelay);

            // Powerups and overrides are reset before OnRaceFinished sends analytics.
            Reset();

            OnRaceFinished();
        }
    }

    public virtual void RaceFail()
    {
        if (State == GameModeState.Running)
        {
            Debug.Log("RACE FAILED");
            State = GameModeState.Failed;

            // A failed race records finishing position 0.
            PlayerPosition = 0;

            TrackingManager.CurrentTrackingData.FinishingPosition = PlayerPosition;
            TrackingManager.CurrentTrackingData.FinishTime = Current.LevelTimerMilliseconds;

            ScoreManager.SetFinishPosition(TrackingManager.CurrentTrackingData.FinishingPosition);

            GameEvents.LevelEvent(GameEvents.LevelEventType.Complete);
            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.FinishlineScreen, true);

            EndOfRaceSequence.Start(Defines.finishRaceDelay);

            Reset();

            OnRaceFailed();
        }
    }

    public virtual void RaceQuit()
    {
        OnRaceQuit();
    }

    /// <summary>
    /// Clears the player's powerups and settings overrides; both end-of-race paths call it.
    /// </summary>
    public virtual void Reset()
    {
        GameManager.Player.powerups.Reset();
        GameManager.Player.settings.ResetOverrides();
    }

    public virtual void OnActivate()
    {
        Debug.Log("Initialized GameMode: " + this.GetType());
        // Registers this instance as the mode used by static callers.
        current = this;
        State = GameModeState.Idle;
    }

    protected virtual void OnRaceStart()
    {

    }

    protected virtual void OnRaceFinished()
    {
        // Uses the most derived GetRaceEndAnalytics, so subclass fields are included.
        AnalyticsManager.LevelComplete(GameData.currLevelID, Current.GetRaceEndAnalytics(new Dictionary<string, object>()));

        AudioManager.PlaySFXClip("Goal", 1);
        AudioManager.PlayResultScreenMusic();
    }

    public virtual void OnRaceFailed()
    {
        AnalyticsManager.LevelFail(GameData.currLevelID, Current.GetRaceEndAnalytics(new Dictionary<string, object>()));

        AudioManager.PlayResultScreenMusic();
    }

    protected virtual void OnRaceQuit()
    {

    }

    public virtual int OnGhostFinish()
    {
        Debug.Log("GHOST FINISH! Position: " + PlayerPosition);
        // Post-increment returns the position before it changes. With the player in place 1, the
        // first ghost gets 1 and the player moves to 2.
        return PlayerPosition++;
    }

    public virtual void OnUpdate()
    {

    }

    public virtual void OnTrackingEvent (TrackingManager.Type type)
    {
        switch (type)
        {
            case TrackingManager.Type.Pickups:
            case TrackingManager.Type.DeluxePickups:
                // Each normal or deluxe pickup is also tracked as a coin pickup, with the amount
                // set by the user's coin multiplier.
                TrackingManager.Track(TrackingManager.Type.CoinPickups, Backend.Services.UserService.User.GetCoinMultiplier());
                break;
        }
    }

    #region Race Data API


    public virtual Dictionary<string, object> GetRaceStartData(Dictionary<string, object> data)
    {
        // Defaults are added only for keys a subclass has not already set.
        if (!data.ContainsKey(KEY_ARENA_ID))
            data.Add(KEY_ARENA_ID, string.Empty);

        if (!data.ContainsKey(KEY_TIER_NAME))
            data.Add(KEY_TIER_NAME, string.Empty);

        if (!data.ContainsKey(KEY_LEVEL_ID))
            data.Add(KEY_LEVEL_ID, string.Empty);

        if (!data.ContainsKey(KEY_BOSS_MODE))
            data.Add(KEY_BOSS_MODE, 0);

        if (!data.ContainsKey(KEY_TIMESTAMP))
            data.Add(KEY_TIMESTAMP, Common.EpochTimestamp());

        return data;
    }

    public virtual Dictionary<string, object> GetRaceEndData(Dictionary<string, object> data)
    {
        // Defines.FullVersion is parsed as a System.Version, and a malformed string makes this
        // throw. Version 2.0 or later sends SCORE and COUNT_COIN; earlier versions send TOTAL_*
        // keys and per-category scores. For example, "1.9.3" is below 2.0.
        System.Version cv = new System.Version(Defines.FullVersion);
        System.Version v2 = new System.Version(2, 0);

        // Defaults to true unless a subclass such as LeagueMode has already set it.
        if (!data.ContainsKey("GHOST_VALID"))
            data.Add("GHOST_VALID", true);

        // From here keys are added unconditionally, so a subclass must not pre-add them or Add
        // throws.
        data.Add("SESSION_KEY", GameData.session.id);
        data.Add("RACE_ENDTIME", Common.EpochTimestamp());
        // Finish time in milliseconds, narrowed from long to int.
        data.Add("FINISH_TIME", (int)TrackingManager.CurrentTrackingData.FinishTime);
        data.Add("FINISH_POS", TrackingManager.CurrentTrackingData.FinishingPosition);

        if (cv >= v2)
            data.Add("SCORE", TrackingManager.CurrentTrackingData.Score);
        else
        {
            data.Add("TOTAL_SCORE", (TrackingManager.CurrentTrackingData.Score));
            // XP is one hundredth of the score, rounded down: a score of 12345 gives 123 XP.
            data.Add("TOTAL_XP", Mathf.FloorToInt(TrackingManager.CurrentTrackingData.Score * 0.01f));
        }

        if (cv >= v2)
            data.Add("COUNT_COIN", TrackingManager.CurrentTrackingData.CoinPickups);
        else
            data.Add("TOTAL_COIN", TrackingManager.CurrentTrackingData.CoinPickups);

        data.Add("COUNT_PU", TrackingManager.CurrentTrackingData.Pickups);
        data.Add("COUNT_SPU", TrackingManager.CurrentTrackingData.DeluxePickups);
        data.Add("COUNT_LP", TrackingManager.CurrentTrackingData.SpecialPickupCollected);
        data.Add("COUNT_BL", TrackingManager.CurrentTrackingData.BoostLanes);
        data.Add("COUNT_PS", TrackingManager.CurrentTrackingData.PerfectStart);
        data.Add("COUNT_MCM", TrackingManager.CurrentTrackingData.MaxComboMultiplier);
        data.Add("COUNT_BB", TrackingManager.CurrentTrackingData.BarrierBreaks);
        data.Add("COUNT_PCS", TrackingManager.CurrentTrackingData.PerfectChargeShots);

        if (cv < v2)
        {
            data.Add("LETTER_PICKUPS", TrackingManager.CurrentTrackingData.SpecialPickupCollected);
            data.Add("SCORE_PUC", TrackingManager.CurrentTrackingData.Pickups);
            data.Add("SCORE_SPUC", TrackingManager.CurrentTrackingData.DeluxePickups);
            data.Add("SCORE_BFC", TrackingManager.CurrentTrackingData.BoostLanes);
            data.Add("SCORE_PSSC", TrackingManager.CurrentTrackingData.PerfectStart);
            data.Add("SCORE_MMC", TrackingManager.CurrentTrackingData.MaxComboMultiplier);
            data.Add("SCORE_CS", ScoreManager.currentScoringData.chargeShot.score);
            data.Add("SCORE_FCS", ScoreManager.currentScoringData.fullChargeShot.score);
            data.Add("SCORE_PCS", ScoreManager.currentScoringData.perfectChargeShot.score);
            data.Add("SCORE_SS", ScoreManager.currentScoringData.startShot.score);
            data.Add("SCORE_PSS", ScoreManager.currentScoringData.perfectStartShot.score);
            data.Add("SCORE_WB", ScoreManager.currentScoringData.wallBounce.score);
            data.Add("SCORE_DS", ScoreManager.currentScoringData.driftShots.score);
            data.Add("SCORE_BF", ScoreManager.currentScoringData.boostLane.score);
            data.Add("SCORE_PU", ScoreManager.currentScoringData.pickups.score);
            data.Add("SCORE_SPU", ScoreManager.currentScoringData.deluxPickups.score);
            data.Add("SCORE_MM", ScoreManager.currentScoringData.maxMultipliers.score);
            data.Add("SCORE_FP", ScoreManager.currentScoringData.position.score);
            data.Add("SCORE_FLF", 0);
        }

        return data;
    }

    public virtual Dictionary<string, object> GetMatchmakingData(Dictionary<string, object> data)
    {
        // Falls back to the offline mode id only when a subclass has not set one.
        if (!data.ContainsKey(KEY_GAMEMODE))
            data.Add(KEY_GAMEMODE, (int)EnumGameMode.offline);

        // Always added, so the caller's dictionary must not already contain it.
        data.Add("LEVEL_VERSION", 0);

        return data;
    }

    public virtual Dictionary<string, object> GetGhostMetaData(Dictionary<string, object> data)
    {
        // Same defaulting as GetMatchmakingData: offline mode unless already set, plus a level
        // version.
        if (!data.ContainsKey(KEY_GAMEMODE))
            data.Add(KEY_GAMEMODE, (int)EnumGameMode.offline);

        data.Add("LEVEL_VERSION", 0);

        return data;
    }

    #endregion

    #region Analytics

    public virtual Dictionary<string, object> GetRaceStartAnalytics(Dictionary<string, object> data)
    {
        // Keeps a gameMode value already supplied by the caller.
        if (!data.ContainsKey("gameMode"))
            data.Add("gameMode", GameManager.CurrentGameMode.ToString());

        return data;
    }

    public virtual Dictionary<string, object> GetRaceEndAnalytics(Dictionary<string, object> data)
    {
        if (!data.ContainsKey("gameMode"))
            data.Add("gameMode", GameManager.CurrentGameMode.ToString());

        return data;
    }

    #endregion

    /// <summary>
    /// Base value for any tracked event type; subclasses return per-type amounts.
    /// </summary>
    public virtual int GetEventValue(TrackingManager.Type type)
    {
        return 0;
    }

    public virtual double LevelTimerSeconds
    {
        get
        {
            // Floating-point division, so 1500 ms gives 1.5 s.
            return LevelTimerMilliseconds / 1000.0;
        }
    }

    public virtual long LevelTimerMilliseconds
    {
        get
        {
            // Base timer counts up with simulation time.
            return SimulationManager.SimulationTime;
        }
    }

    public virtual TimerMode GameModeTimer
    {
        get { return timerMode; }
    }

    public virtual string Environment
    {
        get
        {
            // Default environment path used when a subclass does not override it.
            return "environments/default/Default";
        }
    }

    public int TimeLimit
    {
        get { return timeLimit; }
    }

    public int PlayerPosition
    {
        get
        {
            return playerPosition;
        }
        protected set
        {
            playerPosition = value;
        }
    }

    public virtual bool LoadGhosts
    {
        get
        {
            // Base modes race without ghosts.
            return false;
        }
    }

    public virtual bool SaveGhosts
    {
        get
        {
            return true;
        }
    }

    public virtual bool AllowPowerups
    {
        get
        {
            return false;
        }
    }

    public virtual bool Failed
    {
        get
        {
            return State == GameModeState.Failed;
        }
    }

    public virtual Backend.Service.CareerService.Tier Tier
    {
        get
        {
            return Backend.Service.CareerService.Tier.Regular;
        }
    }

    public virtual GameModeState State
    {
        get { return state; }
        protected set { state = value; }
    }

    public virtual System.Random Randomizer
    {
        get
        {
            // Built once from Seed and reused, so all callers share one sequence. Assigning
            // Randomizer replaces it, and changing Seed later does not rebuild an existing
            // generator.
            if (randomizer == null)
            {
                randomizer = new System.Random(Seed);
                DebugDraw.Log("SEED: " + Seed, "GameModeSeed", true);
                Debug.Log("Current seed: " + Seed);
            }
            return randomizer;
        }

        set
        {
            randomizer = value;
        }
    }

    public virtual int Seed
    {
        get
        {
            // A zero seed is resolved on first read: Defines.seed if it is nonzero, otherwise the
            // system tick count. Setting Seed to 0 makes the next read choose again.
            if (seed == 0)
            {
                if (Defines.seed != 0)
                    seed = Defines.seed;
                else
                    seed = System.Environment.TickCount;
            }

            return seed;
        }

        set
        {
            seed = value;
        }
    }

    public virtual GameModeSettings Settings
    {
        get
        {
            return settings;
        }
        set
        {
            settings = value;
        }
    }

    public virtual int DifficultyLevel
    {
        get { return difficultyLevel; }
        set
        {
            // The difficulty event fires only when the value actually changes.
            if (value != difficultyLevel)
            {
                difficultyLevel = value;
                LevelEvents.DifficultyEvent(difficultyLevel);
            }
        }
    }

    public virtual string GameModeID
    {
        get
        {
            return "none";
        }
    }
}
