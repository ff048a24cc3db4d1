using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Linq;
using Backend.Model;

namespace Backend.Service
{
    class RaceService
    {
        public struct RaceResult
        {
            public long finishTime;
            public MIMCharacterBase contestant;
            public bool failed;

            public RaceResult(long finishTime, MIMCharacterBase contestant, bool failed = false)
            {
                this.finishTime = finishTime;
                this.contestant = contestant;
                this.failed = failed;
            }
        }

        #region Events
        public static event RaceStartedEventHandler raceStartedEvent;
        public delegate void RaceStartedEventHandler(bool success, GameData.SessionData session);
        public static void RaceStartedEvent(bool success, GameData.SessionData session)
        {
            if (raceStartedEvent != null)
            {
                raceStartedEvent(success, session);
            }
        }
        public static event RaceEndedEventHandler raceEndedEvent;
        public delegate void RaceEndedEventHandler(bool success, GSData response);
        public static void RaceEndedEvent(bool success, GSData response)
        {
            if (raceEndedEvent != null)
            {
                raceEndedEvent(success, response);
            }
        }
        #endregion

        private RaceResult[] raceResults;
        public void StartRace(string levelShortCode)
        {
            UnityEngine.Debug.Log("RaceService.StartRace(" + levelShortCode + ")");
            Everyplay.StartRecording();
            RaceResults = null;

            var data = GameMode.Current.GetRaceStartData(new Dictionary<string,object>());
            ServiceHelper.SendEventData("RACE_START", data, ServiceHelper.ServiceRequestOption.Critical, OnRaceStarted);
        }
        private void OnRaceStarted(bool success, LogEventResponse response)
        {
            if (success)
            {
                UnityEngine.Debug.Log("RaceService.OnRaceStarted (Session id: " + response.ScriptData.GetString("sessionId") + ")");
                int letterSpawned;
                if (!MapperUtils.TryGetInt(response.ScriptData, "letterSpawned", out letterSpawned))
                {
                    letterSpawned = -1;
                }
                GameData.session = new GameData.SessionData(response.ScriptData.GetString("sessionId"), letterSpawned);

                if (response.ScriptData.ContainsKey("qualifications") && GameManager.CurrentGameMode == GameManager.GameModes.League && Services.TournamentService.IsQualifying)
                {
                    Services.TournamentService.progression.qualificationsLeft = (int)response.ScriptData.GetInt("qualifications");
                }

                if (response.ScriptData.ContainsKey("powerUps") && GameManager.CurrentGameMode == GameManager.GameModes.Endless)
                {
                    UserModelMapper.UpdatePowerUps(Services.UserService.User, response.ScriptData.GetGSDataList("powerUps"));
                }

                if (response.ScriptData.ContainsKey("opponentsList") && GameManager.CurrentGameMode == GameManager.GameModes.Endless)
                {
                    List<GSData> opponentsData = response.ScriptData.GetGSDataList("opponentsList");
                    int opponentsCount = opponentsData.Count;
                    OpponentHighscoreHolder.OpponentData[] data = new OpponentHighscoreHolder.OpponentData[opponentsCount];
                    for(int i = 0; i < opponentsCount; i++)
                    {
                        data[i] = new OpponentHighscoreHolder.OpponentData(opponentsData[i]);
                    }
                    UIManager.instance.hudScreen.endlessHud.opponentHighscore.SetData(data);
                }

                // Flag if this race is a trainingMode race
                bool isTrainingMode = (bool)response.ScriptData.GetBoolean("trainingMode");
                GameData.trainingMode = isTrainingMode;
                UIManager.isLive = isTrainingMode == false;

                // Analytics: Log spent items
                int ticketCost = 1;
                switch (GameManager.CurrentGameMode)
                {
                    case GameManager.GameModes.None:
                        break;
                    case GameManager.GameModes.Career:

                        if (GameData.trainingMode)
                        {
                            AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "RACE_START", 0, "LIVE_TICKET", "CAREER_TRAINING", LevelManager.CurrentLevelId);
                        }
                        else
                        {
                            AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "RACE_START", ticketCost, "LIVE_TICKET", "CAREER_TICKET", LevelManager.CurrentLevelId);
                        }

                        break;
                    case GameManager.GameModes.Tutorial:
                        // The tutorial costs nothing
                        break;
                    case GameManager.GameModes.League:

                        if (Services.TournamentService.IsQualifying)
                        {
                            ticketCost = 0;
                        }
                        AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "RACE_START", ticketCost, "LIVE_TICKET", "LEAGUE_TICKET", LevelManager.CurrentLevelId);

                        break;
                    case GameManager.GameModes.Versus:
                        break;

                    case GameManager.GameModes.Events:

                        List<EventsMetaDataModel.EntryFee> entryFees = Services.EventsService.MetaData.GetEventById(Services.EventsService.CurrentEventId).entryFees;
                        if (entryFees != null && entryFees.Count > 0)
                        {
                            for (int i = 0; i < entryFees.Count; i++)
                            {
                                EventsMetaDataModel.EntryFee entryFee = entryFees[i];
                                AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "RACE_START", entryFee.amount, "EVENT_FEE", entryFee.type.ToString(), LevelManager.CurrentLevelId);
                            }
                        }
                        else
                        {
                            AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "RACE_START", 0, "EVENT_FEE", "NOTHING", LevelManager.CurrentLevelId);
                        }
                        break;

                    case GameManager.GameModes.Streak:
                        break;

                    case GameManager.GameModes.Endless:

                        AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "RACE_START", ticketCost, "LIVE_TICKET", "ENDLESS_TICKET", LevelManager.CurrentLevelId);
                        break;

                    default:
                        break;
                }

                RaceStartedEvent(true, GameData.session);
            }
            else
            {
                RaceStartedEvent(false, new GameData.SessionData(null));
            }
        }

        public void EndRace()
        {
            UnityEngine.Debug.Log("RaceService.EndRace()");
            RaceResults = GetRaceResult(GameManager.Player, GhostManager.ghosts);
            
            Services.TournamentService.CurrentPlayerGhostId = string.Empty;
            
            var data = GameMode.Current.GetRaceEndData(new Dictionary<string, object>());

            Services.MissionService.MissionModel.SendMissionUpdates();

            Version currversion = new Version(Defines.FullVersion);
			Version redeployAtThisVersion = new Version (2, 0);
			string eventCode = "RACE_END";
			if(currversion >= redeployAtThisVersion)
			{
				eventCode = "RACE_END_2";
			}
			ServiceHelper.SendEventData(eventCode, data, ServiceHelper.ServiceRequestOption.Durable, OnRaceEnded); 

            if (GameManager.CurrentGameMode == GameManager.GameModes.Career)
            {
                CareerModel.Level lvl = Services.CareerService.GetLevelByIndex(Services.CareerService.CurrentArenaIndex, Services.CareerService.CurrentLevelIndex);
                Everyplay.SetMetadata("arena", Services.CareerService.CurrentArenaIndex + 1);
                Everyplay.SetMetadata("level", Services.CareerService.GetLevelIndexById(Services.CareerService.CurrentArenaIndex, Services.CareerService.CurrentTierIndex, lvl.id)+1);
                Everyplay.SetMetadata("tier", lvl.tierId);

                UnityEngine.Debug.Log("arena " + (Services.CareerService.CurrentArenaIndex + 1));
                UnityEngine.Debug.Log("level " + (Services.CareerService.GetLevelIndexById(Services.CareerService.CurrentArenaIndex, Services.CareerService.CurrentTierIndex, lvl.id) + 1));
                UnityEngine.Debug.Log("tier " + (lvl.tierId));

            }
            else if (GameManager.CurrentGameMode == GameManager.GameModes.League)
            {
                int arenaIndex = Services.CareerService.GetArenaIndexByLevelId(Services.TournamentService.CurrLevelId());
                int tierIndex = Services.CareerService.GetTierIndexById(arenaIndex, CareerService.GetTier(Services.TournamentService.CurrLevelDifficulty()).ToString());
                Everyplay.SetMetadata("arena", arenaIndex + 1);
                Everyplay.SetMetadata("level", Services.CareerService.GetLevelIndexById(arenaIndex, tierIndex, Services.TournamentService.CurrLevelId()) +1);
                Everyplay.SetMetadata("tier",  Services.TournamentService.CurrLevelDifficulty());

                UnityEngine.Debug.Log("arena : " + (arenaIndex + 1));
                UnityEngine.Debug.Log("level : " + (Services.CareerService.GetLevelIndexById(arenaIndex, tierIndex, Services.TournamentService.CurrLevelId())+ 1));
                UnityEngine.Debug.Log("tier " + (CareerService.GetTier(Services.TournamentService.CurrLevelDifficulty())));

            }
            Everyplay.SetMetadata("gameMode", GameManager.CurrentGameMode.ToString());
            {
                string platform = "Unknown";
                #if UNITY_EDITOR
                platform = "Android";
                #elif UNITY_IOS
                platform = "iOS";
                #elif UNITY_ANDROID
                platform = "Android";
                #else
                platform = "Unknown";
                #endif

                Everyplay.SetMetadata("os", platform);
                Everyplay.SetMetadata("finishPos", TrackingManager.CurrentTrackingData.FinishingPosition);
                string timeStr = TrackingManager.GetFormatedTime(TrackingManager.CurrentTrackingData.FinishTime, Localization.GetLocalizedString("ID_TIME_M_S_MS"));
                UnityEngine.Debug.Log("finishTimeStr " + timeStr);
                Everyplay.SetMetadata("finishTime", timeStr);
                Everyplay.SetMetadata("playerDisplayName", Services.UserService.GetUser().displayName);
                Everyplay.SetMetadata("playerLevel", Services.UserService.GetUser().GetStats().level);
                Everyplay.SetMetadata("nationality", Services.UserService.GetUser().nationality);

                Everyplay.StopRecording();
                
            }

        }
        private void OnRaceEnded(bool success, LogEventResponse response)
        {
            if (success)
            {
                if (Defines.VerboseLogging) UnityEngine.Debug.Log("Race result posted successfully: " + response.JSONString);
                CareerProgressionModelMapper.UpdateData(Services.CareerService.Progression, response.ScriptData.GetGSData("result").GetGSData("careerData"));
                
                GhostManager.SaveRecording(GameManager.Player, GameManager.Player.Recording);
                
                if (response.ScriptData.GetGSData("result").ContainsKey("league"))
                {
                    UnityEngine.Debug.Log("Have league data");
                    Services.TournamentService.progression.UpdateData(response.ScriptData.GetGSData("result").GetGSData("league").GetGSData("progression"));
                }

                if(response.ScriptData.GetGSData("result").ContainsKey("eventResult"))
                {
                    GSData eventResultData = response.ScriptData.GetGSData("result").GetGSData("eventResult");
                    if(eventResultData.ContainsKey("eventId"))
                    {
                        string eventID =  eventResultData.GetString("eventId");
                        if (eventResultData.ContainsKey("raceTrack"))
                        {
                            EventsMetaDataModel.EventData eventMetaData = Services.EventsService.MetaData.GetEventById(eventID);
                            if(eventMetaData != null)
                            {
                                eventMetaData.trackData.SetData(eventResultData.GetGSData("raceTrack"));
                            }
                        }
                    }
                }

                if (response.ScriptData.GetGSData ("result").ContainsKey ("endlessData")) 
				{
					Services.EndlessService.UpdateData (response.ScriptData.GetGSData ("result").GetGSData ("endlessData"));
				}

                RaceEndedEvent(true, response.ScriptData);
            }
            else
            {
                if (Defines.localGhosts)
                {
                    GhostManager.SaveRecording(GameManager.Player, GameManager.Player.Recording);
                }
                RaceEndedEvent(false, null);
            }
        }

        public int GetPlayerPosition()
        {
            int position = 1;

            float playerPosition = 0f;
            MIMPlayer player = GameManager.Player;
            if(player != null)
            {
                playerPosition = UnityEngine.Mathf.Max(player.transform.position.y, player.Projectile.transform.position.y);
            }

            var ghosts = GhostManager.ghosts;
            if (ghosts != null && ghosts.Count > 0)
            {
                foreach(var ghostKvp in ghosts)
                {
                    float ghostPos = UnityEngine.Mathf.Max(ghostKvp.Value.transform.position.y, ghostKvp.Value.Projectile.transform.position.y);
                    if(ghostPos > playerPosition)
                    {
                        position++;
                    }
                }
            }

            return position;
        }

        public int GetPlayerCount()
        {
            return GhostManager.ghosts.Count+1;
        }

        private RaceResult[] GetRaceResult(MIMCharacterBase player, Dictionary<string, MIMGhost> ghosts)
        {
            if (player == null)
            {
               
                UnityEngine.Debug.LogError("Player was null");
            }

            UnityEngine.Debug.Log("RaceService.GetRaceResult(player: " + player + ", " + (ghosts != null ? ghosts.Count + " ghosts" : "no ghosts") + ")");

            List<RaceResult> results = new List<RaceResult>();
            
            // Results are sorted by time, no need to check place
            long playerFinishTime = TrackingManager.CurrentTrackingData.FinishTime;
            results.Add(new RaceResult(playerFinishTime, player, GameMode.Current.Failed));

            if (ghosts == null || ghosts.Count == 0)
            {
                return results.ToArray();
            }

            long slowestOpponentFinishTime = playerFinishTime;

            foreach (var ghostEntry in ghosts)
            {
                GhostModel ghostModel = ghostEntry.Value.GhostModel;

                if (ghostModel.localFinishPos == -1)
                {
                    if (ghostModel.finishTime <= slowestOpponentFinishTime)
                    {
                        long newGhostFinishTime = slowestOpponentFinishTime + UnityEngine.Random.Range(100, 2000);
                        UnityEngine.Debug.Log("<color=red>RaceService.GetRaceResult</color>: Ghost " + ghostEntry.Key + ", had a finish time of " + ghostModel.finishTime + " but it was modified to: " + newGhostFinishTime);
                        ghostModel.finishTime = newGhostFinishTime;
                        slowestOpponentFinishTime = newGhostFinishTime;
                    }
                }
                results.Add(new RaceResult(ghostEntry.Value.GhostModel.finishTime, ghostEntry.Value));
            }

            
            // Sort results by time ascending.
            results = results.OrderBy(t => t.finishTime).ToList();

            return results.ToArray();
        }

        public RaceResult[] RaceResults
        {
            get
            {
                if (raceResults == null)
                {
                    
                    raceResults = GetRaceResult(GameManager.Player, GhostManager.ghosts);
                }
                return raceResults;
            }

            private set
            {
                raceResults = value;
            }
        }

        // Pay to skip streak wait
        public delegate void PayToSkipStreak(bool success);
        public void PayToSkipStreakWait(string timerID, string arenaSC, string leagueName, PayToSkipStreak callback)
        {
            // Check balance
            int skipCost = Services.TimerService.GetTimer(timerID).costToSkip;

            if (Services.UserService.GetUser().GetBalance(Currency.Hard) < skipCost)
            {
                // Not enough hard currency show store popup
                UIEvents.InvokeGoToStoreEvent(StoreService.BoughtItem.HardCurrency, (StoreService.BoughtItem boughtItem) =>
                {
                    if (boughtItem == StoreService.BoughtItem.HardCurrency)
                    {
                        PayToSkipStreakWait(timerID, arenaSC, leagueName, callback);
                    }
                });

                return;
            }

            // Create EventData
            var eventData = new Dictionary<string, object>();
            eventData.Add("PLAYER_ID", Services.UserService.GetUser().id);
            eventData.Add("ARENA_SHORT_CODE", arenaSC);
            eventData.Add("LEAGUE_NAME", leagueName.ToUpper());

            // Send service event
            ServiceHelper.SendEventData("BOSS_SKIP", eventData, (bool success, LogEventResponse response) =>
            {
                if (success)
                {
                    // Update progression
                    CareerProgressionModelMapper.UpdateData(Services.CareerService.Progression, response.ScriptData.GetGSData("careerProgression"));
                }

                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        public delegate void ContinueEndlessRace(bool success);
        public void ContinueEndless(int crashes, ContinueEndlessRace callback)
        {

            var eventData = new Dictionary<string, object>();
            eventData.Add("TRIES", crashes);
         
            ServiceHelper.SendEventData("ENDLESS_CONTINUE", eventData, (bool success, LogEventResponse response) =>
            {
                if (callback != null)
                {
                    callback(success);
                }
            });
        }
    }
}
