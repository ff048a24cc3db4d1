/*
 * Keeps the running score of a race in static state and turns server results into display data.
 * AddScore(ScoreType) asks the private GetScoreValue for four things: a base value, a chain bonus
 * for back-to-back repeats of one type, the combo multiplier, and the ScoringData record the type
 * belongs to. It then adds the product to that record and to the total and raises a UI event. A
 * history of recent types, sized 14, caps how often some types pay out. ClearScore resets the
 * shared static state, SetFinishPosition scores the placing, and ResultScoreData reads GameSparks
 * GSData results into properties.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;


public class ScoreManager {
    /// <summary>
    /// Pairs a tracking type with a float time; the constructor only copies both arguments.
    /// </summary>
    public struct TrackedScore {
        public TrackingManager.Type type;
        public float time;

        public TrackedScore(TrackingManager.Type type, float time) {
            this.type = type;
            this.time = time;
        }
    }

    /// <summary>
    /// Per-race breakdown: one ScoreTrackingData record per scoring category plus the summed
    /// totalScore, filled by AddScore through GetScoreValue.
    /// </summary>
    public class ScoringData {

        /// <summary>
        /// Raised by AddScore(ScoreType) by each score it returns; the maxMultipliers record
        /// written by SetFinishPosition is not added here.
        /// </summary>
        public int totalScore;

        /// <summary>
        /// Receives every type GetScoreValue has no record for, such as None, Catches, Crashes and
        /// Debug; this record and finishLine are the only ones built with show set to false.
        /// </summary>
        public ScoreTrackingData undefined = new ScoreTrackingData("ID_PLACEHOLDER", false);
        /// <summary>
        /// Shared by Position0 to Position5; GetScoreValue writes the placing into identifier
        /// before the score is added.
        /// </summary>
        public ScoreTrackingData position = new ScoreTrackingData("ID_RS_POSITION");
        public ScoreTrackingData startShot = new ScoreTrackingData("ID_RS_START_SHOT");
        public ScoreTrackingData perfectStartShot = new ScoreTrackingData("ID_RS_PERFECT_START_SHOT");
        public ScoreTrackingData chargeShot = new ScoreTrackingData("ID_RS_CHARGE_SHOT");
        public ScoreTrackingData fullChargeShot = new ScoreTrackingData("ID_RS_FULL_CHARGE_SHOT");
        public ScoreTrackingData perfectChargeShot = new ScoreTrackingData("ID_RS_PERFECT_CHARGE_SHOT");
        public ScoreTrackingData teleports = new ScoreTrackingData("ID_RS_TELEPORTS");
        public ScoreTrackingData wallBounce = new ScoreTrackingData("ID_RS_WALL_BOUNCE");
        public ScoreTrackingData boostLane = new ScoreTrackingData("ID_RS_BOOST_LANE");
        public ScoreTrackingData pickups = new ScoreTrackingData("ID_RS_PICKUPS");
        public ScoreTrackingData deluxPickups = new ScoreTrackingData("ID_RS_SUPER_PICKUPS");
        /// <summary>
        /// Shared by the three finish-line zones; its identifier holds the zone scored last (0, 1
        /// or 2).
        /// </summary>
        public ScoreTrackingData finishLine = new ScoreTrackingData("ID_PLACEHOLDER", false);
        public ScoreTrackingData driftShots = new ScoreTrackingData("ID_RS_DRIFT_SHOTS");
        /// <summary>
        /// Filled only by SetFinishPosition, with the race's maximum combo multiplier as its count.
        /// </summary>
        public ScoreTrackingData maxMultipliers = new ScoreTrackingData("ID_RS_MAX_MULTIPLIERS");

        /// <summary>
        /// Accumulates one category: score and count add up across calls, haveValue marks that any
        /// call happened, and identifier stays -1 until something sets it.
        /// </summary>
        public class ScoreTrackingData {

            public bool haveValue;
            public int count;
            public int score;
            public int identifier = -1;
            public bool show = true;

            public ScoreTrackingData(string sid) {
                this.sid = sid;
            }
            /// <summary>
            /// Used by undefined and finishLine to turn show off; every other record in ScoringData
            /// keeps the default true.
            /// </summary>
            public ScoreTrackingData(string sid, bool show) {
                this.sid = sid;
                this.show = show;
            }

            public string sid { get; protected set; }

            /// <summary>
            /// Counts one occurrence and leaves identifier alone, so a value written directly
            /// beforehand, as GetScoreValue does, survives.
            /// </summary>
            public void AddScore(int score) {
                this.score += score;
                this.count++;
                this.haveValue = true;
            }

            public void AddScore(int score, int count) {
                this.score += score;
                this.count += count;
                this.haveValue = true;
            }

            /// <summary>
            /// Overwrites identifier instead of adding to it, while score and count still
            /// accumulate.
            /// </summary>
            public void AddScore(int score, int count, int identifier) {
                this.score += score;
                this.count += count;
                this.identifier = identifier;
                this.haveValue = true;
            }

            /// <summary>
            /// Returns the record to its freshly built state except that sid and show are kept.
            /// </summary>
            public void Clear() {
                haveValue = false;
                count = 0;
                score = 0;
                identifier = -1;
            }

            public string GetLog() {
                return "haveValue : " + haveValue + " :: count : " + count + " :: score : " + score + " :: identifier : " + identifier;
            }
        }

        /// <summary>
        /// Clears each of the fifteen records; totalScore is not reset here.
        /// </summary>
        public void Clear() {
            this.undefined.Clear();
            this.position.Clear();
            this.startShot.Clear();
            this.chargeShot.Clear();
            this.fullChargeShot.Clear();
            this.perfectChargeShot.Clear();
            this.teleports.Clear();
            this.wallBounce.Clear();
            this.boostLane.Clear();
            this.pickups.Clear();
            this.deluxPickups.Clear();
            this.finishLine.Clear();
            this.perfectStartShot.Clear();
            this.driftShots.Clear();
            this.maxMultipliers.Clear();
        }

        /// <summary>
        /// Builds a multi-line debug dump, prefixing every line with extra so it can be indented.
        /// </summary>
        public string GetLog(string extra) {
            string text = extra + "Scoring data :";
            text += "\n" + extra + "undefined :         " + this.undefined.GetLog();
            text += "\n" + extra + "position :          " + this.position.GetLog();
            text += "\n" + extra + "startShot :         " + this.startShot.GetLog();
            text += "\n" + extra + "chargeShot :        " + this.chargeShot.GetLog();
            text += "\n" + extra + "fullChargeShot :    " + this.fullChargeShot.GetLog();
            text += "\n" + extra + "perfectChargeShot : " + this.perfectChargeShot.GetLog();
            text += "\n" + extra + "teleports :         " + this.teleports.GetLog();
            text += "\n" + extra + "wallBounce :        " + this.wallBounce.GetLog();
            text += "\n" + extra + "boostLane :         " + this.boostLane.GetLog();
            text += "\n" + extra + "pickups :           " + this.pickups.GetLog();
            text += "\n" + extra + "deluxPickups :      " + this.deluxPickups.GetLog();
            text += "\n" + extra + "finishLine :        " + this.finishLine.GetLog();
            text += "\n" + extra + "perfectStartShot :  " + this.perfectStartShot.GetLog();
            text += "\n" + extra + "driftShots :        " + this.driftShots.GetLog();
            text += "\n" + extra + "maxMultipliers :    " + this.maxMultipliers.GetLog();

            return text;
        }
    }

    /// <summary>
    /// End-of-race results received from the server; the properties change only through the two
    /// SetData overloads.
    /// </summary>
    public class ResultScoreData {
        public int totalScore { get; protected set; }
        public bool levelUp { get; protected set; }
        public bool playerProgressSaved { get; protected set; }
        public bool bossMode { get; protected set; }
        public int totalSc { get; protected set; }
        public int scRecieved { get; protected set; }
        public int fameRecieved { get; protected set; }
        public int positionCoinsRecieved { get; protected set; }
        public float fameModifier { get; protected set; }
        public float scModifier { get; protected set; }

        /// <summary>
        /// One entry per element of the server's XpData list; the list is replaced only when that
        /// key is present.
        /// </summary>
        public List<XpData> xpData;

        /// <summary>
        /// One bonus line: CreateBonusData fills it from a single server entry,
        /// CreateArenaTierBonusData merges two entries into one already-localized line.
        /// </summary>
        public class BonusData {
            public string shortCode;
            public string sid;
            public float value;
            public Color color;
            public bool alreadyTranslated;
            /// <summary>
            /// -1 when the server entry has no optionalValue.
            /// </summary>
            public int optionalValue = -1;

            public string GetLog(string extra) {
                return extra + "sid : " + sid + " :: value : " + value + " :: Color : " + color;
            }
        }

        /// <summary>
        /// Experience state for one element of the server's XpData list.
        /// </summary>
        public class XpData {
            public int level;
            public long XP;
            public long currentXPLimit;
            public long nextXPLimit;
            public bool levelUp;
            public List<GSData> rewards;

            public XpData() { }
            public XpData(GSData data) {
                if (data.ContainsKey("xp")) this.XP = data.GetLong("xp").Value;
                // Stored one higher than the received value, so a received 0 gives level 1.
                if (data.ContainsKey("level")) this.level = data.GetInt("level").Value + 1;
                if (data.ContainsKey("curr_level_limit")) this.currentXPLimit = data.GetLong("curr_level_limit").Value;
                if (data.ContainsKey("next_level_limit")) this.nextXPLimit = data.GetLong("next_level_limit").Value;
                // A missing levelUp counts as false, and rewards are read only when levelUp is
                // true, so otherwise rewards stays null.
                if (data.ContainsKey("levelUp")) {
                    this.levelUp = data.GetBoolean("levelUp").Value;
                } else {
                    this.levelUp = false;
                }
                if (this.levelUp && data.ContainsKey("rewards")) {
                    rewards = data.GetGSDataList("rewards");
                }
            }
        }

        /// <summary>
        /// Copies the fields the GSData holds; a missing key leaves that property at its earlier
        /// value, except levelUp and bossMode, which fall back to false.
        /// </summary>
        public void SetData(ScoringData scoreData, GSData data) {
            levelUp = false;
            if (data.ContainsKey("total_score")) totalScore = data.GetInt("total_score").Value;
            // Long values are cast to int; under the default unchecked context anything outside
            // int range wraps around.
            if (data.ContainsKey("coin_received")) scRecieved = (int)data.GetLong("coin_received").Value;
            if (data.ContainsKey("fame_received")) fameRecieved = (int)data.GetLong("fame_received").Value;
            if (data.ContainsKey("position_coins_recieved")) positionCoinsRecieved = data.GetInt("position_coins_recieved").Value;
            if (data.ContainsKey("playerProgressSaved")) playerProgressSaved = data.GetBoolean("playerProgressSaved").Value;
            if (data.ContainsKey("XpData")) {
                xpData = new List<XpData>();
                List<GSData> XPData_list = data.GetGSDataList("XpData");

                // levelUp ends true if any entry reports a level up, e.g. entries with false then
                // true give true.
                for (int i = 0, n = XPData_list.Count; i < n; i++) {

                    XpData xpData = new XpData(XPData_list[i]);
                    this.xpData.Add(xpData);
                    if (xpData.levelUp) {
                        levelUp = true;
                    }
                }
            }

            if (data.ContainsKey("bossMode")) {
                bossMode = data.GetBoolean("bossMode").Value;
            } else {
                bossMode = false;
            }
            // Tested through a null result from GetLong instead of ContainsKey; a null result
            // leaves totalSc unchanged.
            if (data.GetLong("coin") != null) totalSc = (int)data.GetLong("coin").Value;

            // fame_modifier wins when both keys exist; xp_modifier is only a fallback, and with
            // neither key the old value stays.
            if (data.ContainsKey("fame_modifier")) {
                fameModifier = data.GetFloat("fame_modifier").Value;
            } else if (data.ContainsKey("xp_modifier")) {
                fameModifier = data.GetFloat("xp_modifier").Value;
            }
            if (data.ContainsKey("sc_modifier")) scModifier = data.GetFloat("sc_modifier").Value;
        }

        /// <summary>
        /// Both sids are localized and joined with a space, and the two multipliers are summed,
        /// e.g. 0.1 and 0.25 give 0.35; alreadyTranslated is true since sid now holds localized
        /// text.
        /// </summary>
        private BonusData CreateArenaTierBonusData(GSData arenaBonus, GSData tierBonus) {
            BonusData bonus = new BonusData();
            bonus.sid = Localization.GetLocalizedString(arenaBonus.GetString("sid")) + " " + Localization.GetLocalizedString(tierBonus.GetString("sid"));
            bonus.value = arenaBonus.GetFloat("multiplier").Value + tierBonus.GetFloat("multiplier").Value;
            bonus.color = Color.white;
            bonus.alreadyTranslated = true;
            return bonus;
        }

        /// <summary>
        /// Keeps sid as the raw server key and marks alreadyTranslated false, unlike the merged
        /// arena and tier line.
        /// </summary>
        private BonusData CreateBonusData(GSData bonusData) {
            BonusData bonus = new BonusData();
            bonus.shortCode = bonusData.GetString("shortCode");
            bonus.sid = bonusData.GetString("sid");
            bonus.value = 0f;
            // A missing multiplier leaves value at 0.
            if (bonusData.GetFloat("multiplier") != null) bonus.value = bonusData.GetFloat("multiplier").Value;

            // A color string containing '#' is parsed as hex, any other string is looked up as a
            // ColorSettings key, and no color key gives white.
            if (bonusData.ContainsKey("color")) {
                if (bonusData.GetString("color").IndexOf("#") > -1) {
                    bonus.color = ColorUtil.HexToColor(bonusData.GetString("color"));
                } else {
                    bonus.color = ColorSettings.GetColorForKey(bonusData.GetString("color"));
                }
            } else {
                bonus.color = Color.white;
            }
            // A zero value replaces whatever color was picked above with this fixed color, which
            // also happens when multiplier was absent.
            if (bonus.value == 0f) {
                bonus.color = new Color(0.4667f, 0.5961f, 0.7373f, 1f);
            }
            if (bonusData.ContainsKey("optionalValue")) {
                bonus.optionalValue = bonusData.GetInt("optionalValue").Value;
            } else {
                bonus.optionalValue = -1;
            }
            bonus.alreadyTranslated = false;
            return bonus;
        }

        /// <summary>
        /// Sets the scalar results directly; levelUp, bossMode and xpData are left untouched.
        /// </summary>
        public void SetData(int totalScore, int totalSc, int scRecieved, int fameRecieved, int positionCoinsRecieved, float fameModifier, float scModifier, bool playerProgressSaved) {
            this.totalScore = totalScore;
            this.totalSc = totalSc;
            this.scRecieved = scRecieved;
            this.fameRecieved = fameRecieved;
            this.positionCoinsRecieved = positionCoinsRecieved;
            this.fameModifier = fameModifier;
            this.scModifier = scModifier;
            this.playerProgressSaved = playerProgressSaved;
        }

        public string GetLog() {
            string log = "Result data :";
            log += "\ntotalScore :        " + this.totalScore;
            log += "\ntotalSc :           " + this.totalSc;
            log += "\nscRecieved :        " + this.scRecieved;
            log += "\nFameRecieved :      " + this.fameRecieved;
            log += "\nxpModifier :        " + this.fameModifier;
            log += "\nscModifier :        " + this.scModifier;
            return log;
        }
    }

    public const float XP_MULTIPLIER = 0.01f;
    public const float COIN_MULTIPLIER = 0.001f;

    /// <summary>
    /// Kinds of scored action; GetScoreValue gives each its points and record, and
    /// SetFinishPosition chooses among Position0 to Position5.
    /// </summary>
    public enum ScoreType {
        None,
        PerfectStartShot,
        StartShot,
        Teleports,
        FlickShots,
        ChargeShots,
        FullChargeShot,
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
        FinishLineZone1,
        FinishLineZone2,
        FinishLineZone3,
        Position0,
        Position1,
        Position2,
        Position3,
        Position4,
        Position5,
        Debug,
    }

    /// <summary>
    /// Type of the previous GetScoreValue call; a repeat of it lengthens the chain.
    /// </summary>
    private static ScoreType _lastType;

    /// <summary>
    /// Combo multiplier applied by GetScoreValue to each type that does not switch it off;
    /// ClearScore sets it back to 1.
    /// </summary>
    public static int _multiplier = 1;
    
    private static int _totalScore = 0;
    
    /// <summary>
    /// Number of back-to-back repeats of _lastType; 0 on the first occurrence.
    /// </summary>
    private static int _chainCnt = 0;

    /// <summary>
    /// When true, AddScore(ScoreType) returns 0 at once, leaving history, chain and records
    /// untouched; ClearScore turns it off.
    /// </summary>
    public static bool disableScoring = false;

    private static ScoringData _currentScoringData;

    public static int totalScore { get { return currentScoringData.totalScore; } }
    public static int multiplier { get { return _multiplier; } set { _multiplier = value; } }
    /// <summary>
    /// Created on first read, and again after null is assigned, so readers never get null.
    /// </summary>
    public static ScoringData currentScoringData { get { if (_currentScoringData == null) _currentScoringData = new ScoringData(); return _currentScoringData; } set { _currentScoringData = value; } }

    /// <summary>
    /// Types passed to AddScore(ScoreType), built with a limit of 14; ValidateScoreType counts
    /// matches over whatever entries it holds.
    /// </summary>
    private static LimitedQueue<ScoreType> scoreHistory = new LimitedQueue<ScoreType>(14);
    public static  ScoreType[] ScoreHistory { get { return scoreHistory.ToArray(); } }
    /// <summary>
    /// Repeat limit for types missing from typeRepeats; 0 or less means unlimited.
    /// </summary>
    private static int defaultRepeats = 0;
    /// <summary>
    /// Most entries a type may have in the history before its base value drops to 0; Pickups and
    /// DeluxePickups are listed with 0, which is unlimited like the default.
    /// </summary>
    private static Dictionary<ScoreType, int> typeRepeats = new Dictionary<ScoreType, int>()
    {
        { ScoreType.Bounces, 6 },			
        { ScoreType.ChargeShots, 6 },		
        { ScoreType.FullChargeShot, 6 },
        { ScoreType.PerfectChargeShots, 6 },
        { ScoreType.DriftShots, 6 },
        { ScoreType.Pickups, 0 },
        { ScoreType.DeluxePickups, 0 },
    };

    public static int AddScore(TrackingManager.Type type) {

        return AddScore(type, Backend.Services.UserService.User.GetScoreMultiplier());

    }
    /// <summary>
    /// Adds to TrackingManager's current tracking data, not to currentScoringData, so totalScore
    /// does not include it.
    /// </summary>
    public static int AddScore(TrackingManager.Type type, int multiplier) {
        int newScore = 0;
        if (IsScoreValid(type)) {
            newScore = GetScoreValue(type) * multiplier;

             }
        TrackingManager.CurrentTrackingData.Score += newScore;
        return newScore;
    }

    public static int GetScoreValue(TrackingManager.Type type) {
        return 0;
    }

    /// <summary>
    /// Scores an action: its value with the chain bonus plus additionalScore, times the combo multiplier for
    /// the types that use it, goes to the type's record and the total, and the type to the history.
    /// </summary>
    public static int AddScore(ScoreType type, int additionalScore = 0) {
        // Checked first so a disabled call leaves no trace in history, chain or records.
        if (disableScoring)
            return 0;

        int multi;
        ScoringData.ScoreTrackingData record;
        // Enqueued before valuing, so ValidateScoreType counts the current action toward its own
        // limit: a seventh Bounces among the held entries exceeds 6 and gets base value 0.
        scoreHistory.Enqueue(type);
        // A rejected repeat loses only its base and chain value; additionalScore still counts.
        // Example: the third Bounces in a row with multiplier 3 gives (100 + 2 × 25 + 0) × 3 =
        // 450.
        int score = (GetScoreValue(type, out multi, out record) + additionalScore) * multi;
        // The record's count rises even when score is 0, e.g. for Catches or a rejected repeat.
        record.AddScore(score);
        currentScoringData.totalScore += score;
        UIEvents.InvokeScoreAddedEvent(type, score, currentScoringData.totalScore);
        return score;
    }

    /// <summary>
    /// Picks the record, base points and per-repeat bonus for type, updates the chain, and returns
    /// the value before additionalScore and multiplier; None, FlickShots, Catches, Crashes,
    /// BarrierBreaks and BarrierBounces score 0 against the undefined record, and Debug scores 1000
    /// there.
    /// </summary>
    private static int GetScoreValue(ScoreType type, out int multi, out ScoringData.ScoreTrackingData currScoreData) {
        currScoreData = currentScoringData.undefined;

        int pointsValue = 0;
        int multiValue = 0;

        // Cleared by start shots, finish-line zones and positions, so those pay a fixed amount
        // whatever the combo multiplier.
        bool _useMultiplier = true;

        switch (type) {
            case ScoreType.PerfectStartShot:
                currScoreData = currentScoringData.perfectStartShot;
                // Start shot writes identifier 0 and perfect start shot 1, each into its own
                // record, before AddScore runs.
                currScoreData.identifier = 1;
                pointsValue = 5000;
                _useMultiplier = false;
                break;

            case ScoreType.StartShot:
                currScoreData = currentScoringData.startShot;
                currScoreData.identifier = 0;
                pointsValue = 1000;
                _useMultiplier = false;
                break;

            case ScoreType.Teleports:
                currScoreData = currentScoringData.teleports;
                pointsValue = 10;
                break;

            case ScoreType.ChargeShots:
                currScoreData = currentScoringData.chargeShot;
                pointsValue = 50;
                break;

            case ScoreType.FullChargeShot:
                currScoreData = currentScoringData.fullChargeShot;
                pointsValue = 200;
                break;

            case ScoreType.PerfectChargeShots:
                currScoreData = currentScoringData.perfectChargeShot;
                pointsValue = 500;
                break;

            case ScoreType.DriftShots:
                currScoreData = currentScoringData.driftShots;
                pointsValue = 100;
                break;

            case ScoreType.Catches:
                break;

            case ScoreType.Bounces:
                currScoreData = currentScoringData.wallBounce;
                pointsValue = 100;
                // Bounces and BoostLanes are the only types with a chain bonus: each back-to-back
                // repeat adds 25, e.g. a fourth boost lane in a row gives 50 + 3 × 25 = 125.
                multiValue = 25;
                break;

            case ScoreType.Crashes:
                break;

            case ScoreType.BarrierBreaks:
                break;

            case ScoreType.BarrierBounces:
                break;

            case ScoreType.BoostLanes:
                currScoreData = currentScoringData.boostLane;
                pointsValue = 50;
                multiValue = 25;
                break;

            case ScoreType.Pickups:
                currScoreData = currentScoringData.pickups;
                pointsValue = 50;
                break;

            case ScoreType.DeluxePickups:
                currScoreData = currentScoringData.deluxPickups;
                pointsValue = 500;
                break;

            case ScoreType.FinishLineZone1:
                // All three zones write the same record, so its identifier shows only the last
                // zone scored while score and count add up.
                currScoreData = currentScoringData.finishLine;
                currScoreData.identifier = 0;
                pointsValue = 5000;
                _useMultiplier = false;
                break;

            case ScoreType.FinishLineZone2:
                currScoreData = currentScoringData.finishLine;
                currScoreData.identifier = 1;
                pointsValue = 2000;
                _useMultiplier = false;
                break;

            case ScoreType.FinishLineZone3:
                currScoreData = currentScoringData.finishLine;
                currScoreData.identifier = 2;
                pointsValue = 1000;
                _useMultiplier = false;
                break;

            case ScoreType.Position0:
                currScoreData = currentScoringData.position;
                currScoreData.identifier = 0;
                // Position0 pays nothing; places 1 to 5 pay 100000 down to 60000 in steps of
                // 10000.
                pointsValue = 0;
                _useMultiplier = false;
                break;

            case ScoreType.Position1:
                currScoreData = currentScoringData.position;
                currScoreData.identifier = 1;
                pointsValue = 100000;
                _useMultiplier = false;
                break;

            case ScoreType.Position2:
                currScoreData = currentScoringData.position;
                currScoreData.identifier = 2;
                pointsValue = 90000;
                _useMultiplier = false;
                break;

            case ScoreType.Position3:
                currScoreData = currentScoringData.position;
                currScoreData.identifier = 3;
                pointsValue = 80000;
                _useMultiplier = false;
                break;

            case ScoreType.Position4:
                currScoreData = currentScoringData.position;
                currScoreData.identifier = 4;
                pointsValue = 70000;
                _useMultiplier = false;
                break;

            case ScoreType.Position5:
                currScoreData = currentScoringData.position;
                currScoreData.identifier = 5;
                pointsValue = 60000;
                _useMultiplier = false;
                break;

            case ScoreType.Debug:
                pointsValue = 1000;
                break;
        }

        // Any other type, including zero-point ones such as Catches, resets the chain to 0.
        if (type == _lastType) {
            _chainCnt++;
        } else {
            _chainCnt = 0;
        }

        _lastType = type;

        multi = _multiplier;

        if (!_useMultiplier) {
            multi = 1;
        }

        int totalValue = Mathf.RoundToInt(pointsValue + (multiValue * _chainCnt));

        // Validation runs after the chain update, so an over-limit repeat still lengthens the
        // chain for the next call.
        if (!ValidateScoreType(type))
            return 0;
        return totalValue;
    }

    /// <summary>
    /// Scores the placing once through AddScore, then records the race's maximum combo multiplier:
    /// a maximum of 4 adds score 2000 and count 4 to maxMultipliers, which does not reach
    /// totalScore.
    /// </summary>
    public static void SetFinishPosition(int position) {
        ScoreType type = ScoreType.None;
        switch (position) {
            case 0:
                type = ScoreType.Position0;
                break;

            case 1:
                type = ScoreType.Position1;
                break;

            case 2:
                type = ScoreType.Position2;
                break;

            case 3:
                type = ScoreType.Position3;
                break;

            case 4:
                type = ScoreType.Position4;
                break;

            case 5:
                type = ScoreType.Position5;
                break;

            // Positions outside 0 to 5, negatives included, fall back to Position0.
            default:
                type = ScoreType.Position0;
                break;
        }

        AddScore(type, 0);

        currentScoringData.maxMultipliers.AddScore(TrackingManager.CurrentTrackingData.MaxComboMultiplier * 500, TrackingManager.CurrentTrackingData.MaxComboMultiplier);
    }


    /// <summary>
    /// Resets chain, multiplier, history and records; _lastType set to None means the next scored
    /// action starts a new chain.
    /// </summary>
    public static void ClearScore() {
        _multiplier = 1;
        _totalScore = 0;
        _chainCnt = 0;
        _lastType = ScoreType.None;
        disableScoring = false;
        scoreHistory.Clear();
        currentScoringData.Clear();
    }

    /// <summary>
    /// Returns false when the history holds more entries of type than its limit; types whose limit
    /// is 0 or less always pass.
    /// </summary>
    private static bool ValidateScoreType(ScoreType type) {
        int maxTypeHist;
        if (!typeRepeats.TryGetValue(type, out maxTypeHist)) maxTypeHist = defaultRepeats;
        if (maxTypeHist <= 0) return true;
        
        if (scoreHistory != null && scoreHistory.Count > 0) {
            int currCount = 0;
            for (int i = 0; i < scoreHistory.Count; i++) {
                if (scoreHistory[i] == type) currCount++;
            }
            // Strictly greater, so a limit of 6 allows six entries and rejects the seventh.
            if (currCount > maxTypeHist) {
                return false;
            }
        }
        return true;
    }
    public static void BreakCombo() {
       
    }

    private static bool IsScoreValid(TrackingManager.Type type) {
        return true;
    }
}
