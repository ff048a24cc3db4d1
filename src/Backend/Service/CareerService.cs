/*
 * Keeps two career models on the client: the arena, tier and level structure (CareerModel) and the
 * player's progression (CareerProgressionModel). Both are filled from LOAD_CAREER responses, and
 * progression is also updated by boss duel messages. Callers load data through the LoadCareerData
 * overloads, which can narrow the request with a dot-joined PATH. They then query by index or id,
 * pick the level to race with SetCurrentLevel, and read the Current* properties. Static helpers
 * map tier names and digits to the Tier enum or to indices. At the end of each career race a
 * per-level fail count is kept in PlayerPrefs, and ResumeBoss asks the backend to resume a boss
 * level.
 */
using System.Collections.Generic;
using Backend.Model;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;
using System;


namespace Backend.Service
{
    public class CareerService : ServiceBase
    {
        /// <summary>
        /// The id fields are set only by SetCurrentLevel, from the level found at the stored arena
        /// and level indices, and stay null until it is called.
        /// </summary>
        private string currentArenaId;
        private string currentTierId;
        private string currentLevelId;
        private int currentArenaIndex;
        private int currentTierIndex;
        private int currentLevelIndex;

        public string CurrentArenaId { get { return currentArenaId; } }
        public string CurrentTierId { get { return currentTierId; } }
        public string CurrentLevelId { get { return currentLevelId; } }
        public int CurrentArenaIndex { get { return currentArenaIndex; } }
        public int CurrentTierIndex { get { return currentTierIndex; } }
        public int CurrentLevelIndex { get { return currentLevelIndex; } }

        /// <summary>
        /// Looks the level up by arena index and arena-wide level index; the tier index plays no
        /// part. If no level exists at those indices, GetLevelByIndex returns null and reading
        /// .type throws a NullReferenceException.
        /// </summary>
        public Backend.Model.CareerModel.Level.Type CurrentLevelType { get { return GetLevelByIndex(CurrentArenaIndex, CurrentLevelIndex).type; } }
        
        private CareerModel careerModel = new CareerModel();
        private CareerProgressionModel careerProgress = new CareerProgressionModel();

        /// <summary>
        /// Tier names as the backend spells them; TIER_LEGEND holds "MASTER", which is what maps to
        /// Tier.Master.
        /// </summary>
        public const string TIER_REGULAR    = "REGULAR";
        public const string TIER_PRO        = "PRO";
        public const string TIER_ELITE      = "ELITE";
        public const string TIER_LEGEND     = "MASTER";

        /// <summary>
        /// Regular..Master line up with indices 0..3 from GetTierIndex; None is what GetTier
        /// returns for an id it cannot map.
        /// </summary>
        public enum Tier
        {
            Regular = 0,
            Pro,
            Elite,
            Master,
            None
        }

        public CareerService()
        {
            // Both handlers are attached at construction, so an instance reacts to boss messages
            // and race ends from creation on, whatever its connection state.
            Services.MessageService.bossDuelEvent += HandleBossDuelMessage;
            GameEvents.endOfRaceEvent += OnEndOfRaceEvent;
        }

        ///////////////////////
        /// SERVICE METHODS ///
        ///////////////////////
        public override void OnConnect(Action<bool> onComplete)
        {
            // Connecting runs a full load with an empty payload, and onComplete receives that
            // load's success flag.
            LoadCareerData(onComplete);
        }

        public override void OnDisconnect()
        {
            base.OnDisconnect();
        }


        public void LoadCareerData(Action<bool> callback)
        {
            // An empty payload sends no PATH key at all.
            LoadCareerData(new Dictionary<string, object>(), callback);
        }

        public void LoadCareerData(string arenaId, Action<bool> callback)
        {
            var payload = new Dictionary<string, object>();
            payload.Add("PATH", arenaId);
            LoadCareerData(payload, callback);
        }

        public void LoadCareerData(string arenaId, string tier, Action<bool> callback)
        {
            var payload = new Dictionary<string, object>();
            // The tier is upper-cased to match the backend names; ("arena1", "pro") sends PATH
            // "arena1.PRO".
            payload.Add("PATH", arenaId + "." + tier.ToUpper());
            LoadCareerData(payload, callback);
        }

        public void LoadCareerData(string arenaId, string tier, string levelId, Action<bool> callback)
        {
            var payload = new Dictionary<string, object>();
            // For example ("arena1", "pro", "level3") sends PATH "arena1.PRO.level3".
            payload.Add("PATH", arenaId + "." + tier.ToUpper() + "." + levelId);
            LoadCareerData(payload, callback);
        }

        public void LoadCareerData(Dictionary<string, object> payload, Action<bool> callback)
        {
            Debug.Log("CareerService.LoadCareerData");
            // IsReady stays false while the request is in flight and ends equal to the request's
            // success flag.
            IsReady = false;
            ServiceHelper.SendEventData("LOAD_CAREER", payload, delegate (bool success, GameSparks.Api.Responses.LogEventResponse response) 
                {
                    if (success)
                    {
                        if (Defines.VerboseLogging)
                            UnityEngine.Debug.Log("Career data: " + response.JSONString);
                        try
                        {
                            // Arenas and progression are each optional in the response, and a
                            // missing key leaves that model as it was; bonuses are passed as null
                            // when absent.
                            if (response.ScriptData.ContainsKey("arenas"))
                            {
                                GSData bonuses = null;
                                if(response.ScriptData.ContainsKey("bonuses"))
                                {
                                    bonuses = response.ScriptData.GetGSData("bonuses");
                                }
                                CareerModelMapper.UpdateData(careerModel, response.ScriptData.GetGSDataList("arenas"), bonuses);
                            }
                            if(response.ScriptData.ContainsKey("progression"))
                            {
                                CareerProgressionModelMapper.UpdateData(careerProgress, response.ScriptData.GetGSData("progression"));
                            }
                        }
                        catch (System.Exception e)
                        {
                            // A parse error is only logged, so the callback still receives true
                            // because IsReady follows the request's success, not the parsing
                            // outcome.
                            Debug.LogWarning("Couldn't parse LOAD_CAREER data: " + e.Message);
                        }
                    }

                    IsReady = success;
                    if(callback != null)
                        callback(IsReady);

                }
            );
        }
        //////////////////////
        /// CAREER METHODS ///
        //////////////////////

        //Career Model methods
        public CareerModel.Arena GetArenaByIndex(int arenaIndex)
        {
            CareerModel.Arena[] arenas = careerModel.GetArenas();
            // Returns null when no arenas are loaded or the index is past the end.
            if (arenas != null && arenas.Length > 0 && arenaIndex < arenas.Length)
            {
                return arenas[arenaIndex];
            }
            return null;
        }

        public CareerModel.Tier GetTierByIndex(int arenaIndex, int tierIndex)
        {
            CareerModel.Tier[] tiers = careerModel.GetTiersForArena(arenaIndex);
            if (tiers != null && tiers.Length > 0 && tierIndex < tiers.Length)
            {
                return tiers[tierIndex];
            }
            return null;
        }

        public CareerModel.Level GetLevelByIndex(int arenaIndex, int levelIndex)
        {
            CareerModel.Level[] levels = careerModel.GetLevelsForArena(arenaIndex);
            // The index counts levels across the whole arena (GetLevelsForArena), unlike the
            // three-argument overload below, which indexes within one tier's levels.
            if (levels != null && levelIndex>=0 && levels.Length > 0 && levelIndex < levels.Length)
            {
                return levels[levelIndex];
            }
            return null;
        }

        public CareerModel.Level GetLevelByIndex(int arenaIndex, int tierIndex, int levelIndex)
        {
            // Here levelIndex is the position within the given tier's level list.
            CareerModel.Level[] levels = careerModel.GetLevelsForTier(arenaIndex, tierIndex);              
            if (levels != null && levelIndex>=0 && levels.Length > 0 && levelIndex < levels.Length)
            {
                return levels[levelIndex];
            }
            return null;
        }

        public int GetArenaIndexById(string arenaId) {
            return careerModel.GetArenaIndexById(arenaId);
        }

        public int GetTierIndexById(int arenaIndex, string tierId) {
            return careerModel.GetTierIndexById(arenaIndex, tierId);
        }

        public int GetArenaIndexByLevelId(string levelId) {
            return careerModel.GetArenaIndexByLevelId(levelId);
        }

        public int GetTierIndexById(string arenaId, string tierId) {
            return careerModel.GetTierIndexById(arenaId, tierId);
        }

        public int GetLevelIndexById(string arenaId, string tierId, string levelId, bool globalCount=true) {
            return careerModel.GetLevelIndexForArena(arenaId, tierId, levelId, globalCount);
        }

        public int GetLevelIndexById(int arenaIndex, int tierIndex, string levelId, bool globalCount = true) {
            return careerModel.GetLevelIndexForArena(arenaIndex, tierIndex, levelId, globalCount);
        }

        // CareerProgression Model Methods
        public CareerProgressionModel.Arena GetArenaProgression(string arenaId)
        {
            CareerProgressionModel.Arena arena;
            // Returns null when the arena has no progression entry.
            if (careerProgress != null && careerProgress.TryGetArena(arenaId, out arena))
            {
                return arena;
            }
            return null;
        }

        public CareerProgressionModel.Tier GetTierProgression(string arenaId, string tierId)
        {
            CareerProgressionModel.Tier tier;
            // Tier ids are upper-cased before lookup, so "Pro" and "PRO" find the same entry.
            if (careerProgress != null && careerProgress.TryGetTier(arenaId, tierId.ToUpper(), out tier))
            {
                return tier;
            }
            return null;
        }
        
        public CareerProgressionModel.Level GetLevelProgression(string arenaId, string tierId, string levelId)
        {
            CareerProgressionModel.Level level;
            if (careerProgress != null && careerProgress.TryGetLevel(arenaId, tierId.ToUpper(), levelId, out level))
            {
                return level;
            }
            return null;
        }

        public bool IsArenaUnlocked(string arenaId)
        {
            // A missing progression model counts as locked.
            return careerProgress != null && careerProgress.ArenaUnlocked(arenaId);
        }

        public bool IsTierUnlocked(string arenaId, string tierId)
        {
            return careerProgress != null && careerProgress.TierUnlocked(arenaId, tierId.ToUpper());
        }

        public bool IsLevelUnlocked(string arenaId, string tierId, string levelId)
        {
            return careerProgress != null && careerProgress.LevelUnlocked(arenaId, tierId.ToUpper(), levelId);
        }

        /// <summary>
        /// Built lazily on the first GetTier call and shared by every caller afterwards.
        /// </summary>
        private static Dictionary<string, int> tierIds;

		public static Tier GetTier(int index)
		{
			return GetTier (index.ToString ());
		}

        public static Tier GetTier(string id)
        {
            // Because the id is upper-cased before lookup, only the digit and all-caps keys are
            // ever matched; "Legend" becomes "LEGEND" and maps to 3, and "Master" becomes "MASTER"
            // and maps to 3.
            if (tierIds == null)
                tierIds = new Dictionary<string, int>
                {
                    {"0", 0}, {TIER_REGULAR, 0}, {"Regular", 0},
                    {"1", 1}, {TIER_PRO, 1},  {"Pro", 1},
                    {"2", 2}, {TIER_ELITE, 2}, {"Elite", 2},
                    {"3", 3}, {TIER_LEGEND, 3},  {"Master", 3}, {"LEGEND", 3}, {"Legend", 3}
                };
            
            // A null id throws a NullReferenceException here.
            string id2 = id.ToUpper();
            int result;
            if (tierIds.TryGetValue(id2, out result))
            {
                switch (result)
                {
                    case 0:
                        return Tier.Regular;
                    case 1:
                        return Tier.Pro;
                    case 2:
                        return Tier.Elite;
                    case 3:
                        return Tier.Master;
                }
            }
            // Unknown ids are logged and produce Tier.None rather than an exception.
            Debug.LogError("CareerService.GetTier id: \"" + id + "\" could not be converted to tier");
            return Tier.None;
        }

        /// <summary>
        /// Same table and lazy setup as tierIds, but GetTierIndex returns the number instead of the
        /// enum.
        /// </summary>
        private static Dictionary<string, int> tierIndices;

        public static int GetTierIndex(string id)
        {
            if (tierIndices == null)
                tierIndices = new Dictionary<string, int>
                {
                    {"0", 0}, {TIER_REGULAR, 0}, {"Regular", 0},
                    {"1", 1}, {TIER_PRO, 1},  {"Pro", 1},
                    {"2", 2}, {TIER_ELITE, 2}, {"Elite", 2},
                    {"3", 3}, {TIER_LEGEND, 3},  {"Master", 3}, {"LEGEND", 3}, {"Legend", 3}
                };

            int result;
            if (tierIndices.TryGetValue(id.ToUpper(), out result))
            {
                switch (result)
                {
                    case 0:
                        return 0;
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 3:
                        return 3;
                }
            }
            Debug.LogError("CareerService.GetTier id: \"" + id + "\" could not be converted to index");
            // -1 marks an id that could not be mapped, for example "5" or "BRONZE".
            return -1;
        }

        public static int GetTierIndex(Tier tier)
        {
            switch (tier)
            {
                case Tier.Regular:
                    return 0;
                case Tier.Pro:
                    return 1;
                case Tier.Elite:
                    return 2;
                case Tier.Master:
                    return 3;
            }
            // Tier.None, or any value outside Regular..Master, gives -1.
            return -1;
        }

        /// <summary>
        /// Returns 0 when the player is faster than maxSpeed, 1 when within [minSpeed, maxSpeed], 3
        /// when at least 3 units (0.15 × 20) below minSpeed, and 2 when slightly below. With min 10
        /// and max 14: player 15 gives 0, 12 or 10 gives 1, 9 gives 2 (0.45 − 0.5 = −0.05), and 6
        /// gives 3 (0.3 − 0.5 = −0.2).
        /// </summary>
        public int GetDifficulty(int minSpeed, int maxSpeed, int playerSpeed)
        {
            float MAX_SPEED = 20f;
            float EASY_THRESHOLD = -0.15f;

            // Dividing by 20 scales all three values alike, so it only matters for the
            // EASY_THRESHOLD test.
            float max = maxSpeed / MAX_SPEED;
            float min = minSpeed / MAX_SPEED;
            float player = playerSpeed / MAX_SPEED;

            if (player > max)
                return 0;

            if (player >= min && player <= max)
                return 1;

            if (player - min <= EASY_THRESHOLD)
                return 3;

            return 2;
        }


        /// <summary>
        /// The tier index is only stored; the level is resolved from the arena-wide level index. If
        /// no level exists there, the indices have already been changed when the id assignments
        /// throw on the null level.
        /// </summary>
        public void SetCurrentLevel(int arenaIndex, int tierIndex, int levelIndex)
        {
            currentArenaIndex = arenaIndex;
            currentTierIndex = tierIndex;
            currentLevelIndex = levelIndex;

            CareerModel.Level _currLevel = GetLevelByIndex(currentArenaIndex, currentLevelIndex);
            currentArenaId = _currLevel.arenaId;
            currentTierId = _currLevel.tierId;
            currentLevelId = _currLevel.id;

        }

        public int CurrentSpeedLevel
        {
            get
            {
                // Gives 0 when no level exists at the current indices, instead of throwing like
                // CurrentLevelType.
                CareerModel.Level _currLevel = GetLevelByIndex(currentArenaIndex, currentLevelIndex);
                if (_currLevel != null)
                    return _currLevel.speedLevel;
                else
                    return 0;
            }
        }


        public CareerModel Career { get { return careerModel; } }
        public CareerProgressionModel Progression { get { return careerProgress; } }


        public bool IsCurrentLevelBoss
        {
            get
            {
                // Goes through CurrentLevelType, so it throws the same way when no level exists at
                // the current indices.
                if (CurrentLevelType == CareerModel.Level.Type.Boss)
                    return true;

                return false;
            }
        }
        public void ResumeBoss(string arenaId, string tierId, string levelId, bool watchedAd, Action<bool> callback)
        {
            UnityEngine.Debug.Log("ResumeBoss " + arenaId + " " + tierId + " " + levelId);
            CareerProgressionModel.Level level;
            // The request is sent only when local progression already has this level; otherwise
            // the callback gets false right away.
            if(careerProgress.TryGetLevel(arenaId, tierId.ToUpper(), levelId, out level))
            {
                var payload = new Dictionary<string, object>();
                payload.Add("ARENA_SHORT_CODE", arenaId);
                payload.Add("LEVEL_SHORT_CODE", levelId);
                // The backend receives the tier as an upper-case league name, for example "PRO".
                payload.Add("LEAGUE_NAME", tierId.ToUpper());
                payload.Add("WATCHED_AD", watchedAd);
                
                ServiceHelper.SendEventData("BOSS_RESUME", payload, delegate (bool success, GameSparks.Api.Responses.LogEventResponse response) {
                    if (success)
                    {
                        // The callback gets true only when the request succeeded and the script
                        // data's "success" flag is true; a response without that flag makes .Value
                        // throw inside this callback.
                        bool? succeed = response.ScriptData.GetBoolean("success");
                        if (succeed.Value)
                        {
                            if(callback != null)
                                callback(true);
                        }
                        else
                        {
                            if (callback != null)
                                callback(false);
                        }
                    }
                    else
                    {
                        if (callback != null)
                            callback(false);
                    }
                }
            );

            }
            else
            {
                UnityEngine.Debug.LogWarning("Failed to resume boss because we couldn't find the level");
                if (callback != null)
                    callback(false);
            }
        }

        /// <summary>
        /// Counts failed attempts per level under a PlayerPrefs key built from arena, tier and
        /// level ids, only for career races whose status is Entered. A value of -1 stops all
        /// further counting: once stored, failCount &gt;= 0 is false, so neither branch runs again.
        /// For example, two finishes in 5th place store 1, then 2; a later 2nd-place finish stores
        /// -1 for good.
        /// </summary>
        private void OnEndOfRaceEvent(GameEvents.EndOfRaceStatus status)
        {
            if (GameManager.CurrentGameMode == GameManager.GameModes.Career && status == GameEvents.EndOfRaceStatus.Entered)
            {
                string key = "career_fail_count_" + CurrentArenaId + "_" + CurrentTierId + "_" + CurrentLevelId;
                int failCount = PlayerPrefs.GetInt(key, 0);
                // Finishing 4th or worse is a failure; nothing changes if the level is missing
                // from progression.
                if (failCount >= 0 && TrackingManager.CurrentTrackingData.FinishingPosition > 3)
                {
                    CareerProgressionModel.Level level;
                    if (careerProgress.TryGetLevel(CurrentArenaId, 
                        CurrentTierId.ToUpper(), CurrentLevelId, out level))
                    {

                        // A stored position of 0 or above 3 counts as not yet placed, so the
                        // failure is counted. A stored top-3 position instead ends counting with
                        // -1.
                        if (level.position == 0 || level.position > 3)
                        {
                            Debug.Log("Finish Pos : " + TrackingManager.CurrentTrackingData.FinishingPosition);
                            Debug.Log("Arena : " + CurrentArenaId);
                            Debug.Log("tier : " + CurrentTierId);
                            Debug.Log("level : " + CurrentLevelId);
                            Debug.Log("failCnt : " + failCount);
                            failCount++;
                            PlayerPrefs.SetInt(key, failCount);
                            PlayerPrefs.Save();
                            Debug.Log("saving fail count : " + failCount);
                        }
                        else
                        {
                            Debug.Log("Level position : " + level.position);
                            PlayerPrefs.SetInt(key, -1);
                            PlayerPrefs.Save();
                        }
                    }
                }
                else if(failCount >= 0){
                    PlayerPrefs.SetInt(key, -1);
                    PlayerPrefs.Save();

                }
            }

        }

        /// <summary>
        /// A "boss_streak_fail" subject updates the resume cost and current levels of the matching
        /// progression level. Any other subject is treated as a progression update carried in the
        /// message's "career" data.
        /// </summary>
        void HandleBossDuelMessage(ScriptMessage message)
        {
            UnityEngine.Debug.Log("<color=#ff0000>Arena Service Got boss message : "+message.Data.GetString("subject")+"</color>");
            string messageSubject = message.Data.GetString("subject");
            if (messageSubject == "boss_streak_fail")
            {
                CareerProgressionModel.Level level;
                // Unlike the service's own lookups, the league name from the message is used as
                // sent, with no upper-casing, so it must already match the stored tier id.
                if (careerProgress.TryGetLevel(message.Data.GetString("arenaShortCode"),
                                        message.Data.GetString("leagueName"),
                                        message.Data.GetString("levelShortCode"), out level))
                {
                    // Writes straight into the found level's resumeCost field.
                    MapperUtils.TryGetInt(message.Data, "costToResume", out level.resumeCost);
                    if (message.Data.ContainsKey("levels"))
                        level.currentLevels = message.Data.GetStringList("levels").ToArray();
                    else
                        UnityEngine.Debug.Log("Message :: boss_streak_fail :: Does not contain key 'levels' of type string array");

                    // Runs the timer service's connect step again with no completion callback, and
                    // only after a matching level was updated.
                    Services.TimerService.OnConnect(null);
                }
            }
            else
            {
                CareerProgressionModelMapper.UpdateData(careerProgress, message.Data.GetGSData("career"));
            }
        }
    }
}
