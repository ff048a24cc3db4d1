/*
 * Collects per-run gameplay counts in one static TrackingData and passes each tracked event on to
 * other systems. Track adds the given amount to the counter for the type. For many types it also
 * reports the amount to MissionService.MissionModel under a category and action pair and shows a
 * coloured HUD callout. It then always tells GameMode.Current about the event. The counters live
 * in a lazily created instance, which Reset clears and the setter can replace. Two helpers turn a
 * millisecond count or a TimeSpan into text through one shared static StringBuilder.
 */
using System;

using UnityEngine;
using System.Text;
using static Backend.Services;

public class TrackingManager : MonoBehaviour
{
    /// <summary>
    /// The main tracking types.
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// Every member has a matching case in Track. A member added without one would update no
        /// counter in TrackingData but would still reach GameMode.Current.OnTrackingEvent.
        /// </summary>
        Teleports,
        Shots,
        FlickShots,
        ChargeShots,
        PerfectChargeShots,
        DriftShots,
        Catches,
        Bounces,
        Crashes,
        BarrierBreaks,
        BarrierBounces,
        BoostLanes,
        Pickups,
        DeluxePickups,
        CoinPickups,
        ShieldPickups,
        ShieldActivations,
        SuperKickPickups,
        SuperMagnetPickups,
        CoinMultiplierPickups,
        ScoreMultiplierPickups,
        LetterPickups,
        LasersHitPlayer,
        LasersHitProjectile,
        MinesHit,
        SpecialPickupCollected,
        PerfectStart,
        Checkpoint,
        Continue,
        ChaserHit,
        Score
    }

    /// <summary>
    /// Only sets the initialized flag; the guard makes any later call return straight away.
    /// </summary>
    static public void Initialize()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;
    }

    public static void Reset()
    {
        // Goes through the property getter, so a TrackingData is created first if none exists, and
        // then its own Reset runs.
        TrackingManager.CurrentTrackingData.Reset();
    }

    public static void Track(Type type)
    {
        // Shorthand that adds exactly 1 to the counter for the type.
        TrackingManager.Track(type, 1);
    }

    /// <summary>
    /// The value is added as given, but side effects such as callouts and letter awards run once
    /// per call whatever its size. A call with value 5 raises the counter by 5 yet shows one
    /// callout.
    /// </summary>
    public static void Track(Type type, int value)
    {
        switch (type)
        {
            case Type.Teleports:
                {
                    CurrentTrackingData.Teleports += value;
                    break;
                }

            case Type.Shots:
                {
                    CurrentTrackingData.Shots += value;
                    break;
                }

            case Type.FlickShots:
                {
                    CurrentTrackingData.FlickShots += value;
                    break;
                }

            case Type.ChargeShots:
                {
                    CurrentTrackingData.ChargeShots += value;
                    break;
                }

            case Type.PerfectChargeShots:
                {
                    CurrentTrackingData.PerfectChargeShots += value;
                    // The callout takes a text key, a colour as RGBA bytes and an offset, which is
                    // 0 here as in most cases.
                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_PERFECT_CHARGE_SHOT", new Color32(178, 0, 255, 255), 0f);
                    break;
                }

            case Type.DriftShots:
                {
                    CurrentTrackingData.DriftShots += value;
                    break;
                }

            case Type.Catches:
                {
                    CurrentTrackingData.Catches += value;
                    break;
                }

            case Type.Bounces:
                {
                    CurrentTrackingData.Bounces += value;

                    // Mission progress is reported as a category and action string pair, plus the
                    // same amount that went into the local counter.
                    MissionService.MissionModel.Track("yellowWalls", "bounce", value);

                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_WALL_BOUNCE", new Color32(255, 185, 0, 255), 0f);
                    break;
                }

            case Type.Crashes:
                {
                    CurrentTrackingData.Crashes += value;
                    break;
                }

            case Type.BarrierBreaks:
                {
                    CurrentTrackingData.BarrierBreaks += value;


                    MissionService.MissionModel.Track("barriers", "break", value);

                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_BARRIER_BREAK", new Color32(91, 234, 243, 255), 0f);
                    break;
                }

            case Type.BarrierBounces:
                {
                    CurrentTrackingData.BarrierBounces += value;
                    break;
                }

            case Type.BoostLanes:
                {
                    CurrentTrackingData.BoostLanes += value;

                    MissionService.MissionModel.Track("boostlanes", "use", value);
                    
                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_BOOST_LANE", new Color32(255, 185, 0, 255), 0f);
                    break;
                }

            case Type.Pickups:
                {
                    CurrentTrackingData.Pickups += value;
                    break;
                }

            case Type.DeluxePickups:
                {
                    CurrentTrackingData.DeluxePickups += value;
                    break;
                }

            case Type.CoinPickups:
                {
                    CurrentTrackingData.CoinPickups += value;

                    MissionService.MissionModel.Track("coins", "collect", value);

                    break;
                }

            case Type.ShieldPickups:
                {
                    CurrentTrackingData.ShieldPickups += value;

                    // Each powerup pickup counts twice for missions: once under the shared
                    // powerups category and once under its own category.
                    MissionService.MissionModel.Track("powerups", "collect", value);
                    MissionService.MissionModel.Track("shieldPowerups", "collect", value);

                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_SHIELD", new Color32(8, 180, 24, 255), 0f);
                    break;
                }

            case Type.ShieldActivations:
                {
                    CurrentTrackingData.ShieldActivations += value;

                    MissionService.MissionModel.Track("shieldPowerups", "use", value);

                    break;
                }

            case Type.SuperKickPickups:
                {
                    CurrentTrackingData.SuperKickPickups += value;

                    MissionService.MissionModel.Track("powerups", "collect", value);
                    MissionService.MissionModel.Track("zKickPowerups", "collect", value);

                    // This is the only callout given a nonzero third argument.
                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_SUPER_KICK", new Color32(255, 250, 7, 255), -120f);
                    break;
                }

            case Type.SuperMagnetPickups:
                {
                    CurrentTrackingData.SuperMagnetPickups += value;

                    MissionService.MissionModel.Track("powerups", "collect", value);
                    MissionService.MissionModel.Track("superMagnetPowerups", "collect", value);

                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_SUPER_MAGNET", new Color32(255, 82, 78, 255), 0f);
                    break;
                }

            case Type.CoinMultiplierPickups:
                {
                    CurrentTrackingData.CoinMultiplierPickups += value;

                    MissionService.MissionModel.Track("powerups", "collect", value);
                    MissionService.MissionModel.Track("coinMultiplierPowerups", "collect", value);

                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_COIN_MULTIPLIER", new Color32(255, 218, 84, 255), 0f);
                    break;
                }

            case Type.ScoreMultiplierPickups:
                {
                    // The enum member maps to the field spelled ScoreMutliplierPickups.
                    CurrentTrackingData.ScoreMutliplierPickups += value;

                    MissionService.MissionModel.Track("powerups", "collect", value);
                    MissionService.MissionModel.Track("scoreMultiplierPowerups", "collect", value);

                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_SCORE_MULTIPLIER", new Color32(29, 119, 233, 255), 0f);

                    break;
                }

            case Type.LetterPickups:
                {
                    CurrentTrackingData.LetterPickups += value;

                    MissionService.MissionModel.Track("zLetters", "collect", value);
                    // AddLetter is called once per call, not once per unit of value.
                    MissionService.DailyLettersModel.AddLetter(true);
                    break;
                }

            case Type.LasersHitPlayer:
                {
                    CurrentTrackingData.LasersHitPlayer += value;

                    MissionService.MissionModel.Track("disruptorFields", "trigger", value);
                    break;
                }
            
            case Type.LasersHitProjectile:
                {
                    CurrentTrackingData.LasersHitProjectile += value;

                    // Player hits and projectile hits feed the same disruptorFields trigger
                    // mission while keeping separate local counters.
                    MissionService.MissionModel.Track("disruptorFields", "trigger", value);
                    break;
                }
            
            case Type.MinesHit:
                {
                    CurrentTrackingData.MinesHit += value;

                    MissionService.MissionModel.Track("mines", "trigger", value);
                    break;
                }

			case Type.SpecialPickupCollected:
				{
					CurrentTrackingData.SpecialPickupCollected += value;
					break;
				}

            case Type.PerfectStart:
                {
                    CurrentTrackingData.PerfectStart += value;
                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_PERFECT_START_SHOT", new Color32(255, 160, 255, 255), 0f);
                    break;
                }

            case Type.Checkpoint:
                {
                    CurrentTrackingData.Checkpoint += value;

                    MissionService.MissionModel.Track("checkpoints", "reach", value);

                    UIManager.instance.hudScreen.scoreDisplay.TriggerCallOut("ID_CALLOUT_CHECKPOINT", new Color32(233, 189, 12, 255), 0f);
                    break;
                }

            case Type.Continue:
                {
                    // The Continue type maps to the Continues field.
                    CurrentTrackingData.Continues += value;
                    break;
                }

            case Type.ChaserHit:
                {
                    CurrentTrackingData.ChaserHit += value;
                    break;
                }

            case Type.Score:
                {
                    CurrentTrackingData.Score += value;

                    MissionService.MissionModel.Track("score", "get", value);
                  break;
                }
        }

        // Runs after the switch on every call, including integer values outside the enum, so the
        // game mode sees counters that already include this event.
        GameMode.Current.OnTrackingEvent(type);
    }

    /// <summary>
    /// For 83456 ms the TimeSpan has Minutes 1, Seconds 23 and Milliseconds 456, so a formatter of
    /// {0}:{1:00}.{2:000} yields 1:23.456.
    /// </summary>
    public static string GetFormatedTime(long milliseconds, string formatter)
    {
        TimeSpan timeSpan = TimeSpan.FromMilliseconds(milliseconds);
        return GetFormatedTime(timeSpan, formatter);
    }

    /// <summary>
    /// The formatter receives minutes, seconds and milliseconds as arguments 0, 1 and 2. These are
    /// components, not totals, so hours are dropped: 3,723,000 ms (1 h 2 min 3 s) formats with 2
    /// minutes.
    /// </summary>
    public static string GetFormatedTime(TimeSpan timeSpan, string formatter)
    {
        // Clears the shared buffer so text from the previous call does not remain. ToString then
        // returns a new string, so callers may keep the result after the next call.
        formattedTime.Length = 0;

        formattedTime.AppendFormat(formatter, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);

        return formattedTime.ToString();
    }

    /// <summary>
    /// Never returns null. If the field is null, at start-up or because null was assigned, a new
    /// TrackingData is created on read.
    /// </summary>
    public static TrackingData CurrentTrackingData
    {
        get
        {
            if (currentTrackingData == null)
            {
                currentTrackingData = new TrackingData();
            }

            return currentTrackingData;
        }
        set
        {
            currentTrackingData = value;
        }
    }

    /// <summary>
    /// Stored as-is with no clamping; Track and Reset leave it unchanged.
    /// </summary>
    public static double LevelOffset
    {
        get { return levelOffset; }
        set { levelOffset = value; }
    }

    /// <summary>
    /// Set once by Initialize and never cleared in this class.
    /// </summary>
    private static bool initialized = false;
    private static TrackingData currentTrackingData;

    //the tracking time offest is to keep track of total gemplay timing. This is
    //meed if the gameplay doesn't start at the same match time as the the main
    //UpdateManager Loop
    private static double levelOffset = 0;
    /// <summary>
    /// Shared by both GetFormatedTime overloads. The 16 is only its starting capacity, and the
    /// buffer grows for longer output.
    /// </summary>
    private static StringBuilder formattedTime = new StringBuilder(16);
}
