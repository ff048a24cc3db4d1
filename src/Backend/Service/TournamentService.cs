/*
 * Client-side league service that sends named events through ServiceHelper to the game backend and
 * caches the replies in season, division and progression models. LoadTournamentData asks for any
 * mix of the three parts and copies whichever fields come back into the models, the user stats,
 * TimerService and the current state. GetRank writes rank and division into the user stats until a
 * progression load has succeeded, and into the progression model after that. ReplaceGhost can be
 * deferred until a player ghost id is set, and the CurrentPlayerGhostId setter then resends it.
 * recentSeasonId is set by both the load and the rank calls, and ReplaceGhost compares it with the
 * season model id before sending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System.Linq;
using UnityEngine.Analytics.Experimental;

using Object = System.Object;
using Backend.Model;

namespace Backend.Service
{
	public class TournamentService : ServiceBase
	{
		/// <summary>
		/// Server strings map "season" to InSeason and "cooldown" to InCoolDown; None is only the
		/// starting value.
		/// </summary>
		public enum TournamentState
		{
			None,
			InSeason,
			InCoolDown
		}

		private TournamentSeasonModel seasonModel = new TournamentSeasonModel();
		private TournamentDivisionModel divisionModel = new TournamentDivisionModel();
		private TournamentProgressionModel progressionModel = new TournamentProgressionModel();

		/// <summary>
		/// Starts as None because that is the enum's default, and stays None until a server reply
		/// or a league message sets it.
		/// </summary>
		public TournamentState tournamentState;

		private string currentOpponentId = string.Empty;
		private string currentOpponentGhostId = string.Empty;
		private string currentPlayerGhostId = string.Empty;
		/// <summary>
		/// Set by ReplaceGhost when no player ghost id exists yet; the CurrentPlayerGhostId setter
		/// reads it together with replaceGhostCallback to resend the request.
		/// </summary>
		private bool replaceGhostWhenPossible = false;		
		private Action<bool> replaceGhostCallback = null;		
		
		/// <summary>
		/// -1 means the season is unknown, and SeasonsMatch then reports a match.
		/// </summary>
		private int recentSeasonId = -1;

		private bool isQualifying = false;

		private bool m_progressionLoaded = false; //quicktest to see if data retrieved from load all tournament

		public string seasonTimerId = string.Empty;
		public string cooldownTimerId = string.Empty;

		public TournamentService()
		{
		}

		public override void OnConnect(Action<bool> onComplete)
		{
			// IsReady becomes true even when the rank request fails; the failure only reaches
			// onComplete.
			LoadTournamentRank(delegate (bool success, int rank)
			{
				IsReady = true;
				onComplete(success);
			});
		}

		public override void OnDisconnect()
		{
			base.OnDisconnect();
		}

		public override void OnSuspend()
		{
			base.OnSuspend();
			// Cleared here and set again only when OnConnect's rank load completes.
			IsReady = false;
		}

		public void LoadSeason(Action<bool> callback)
		{
			LoadTournamentData(callback, loadSeason: true);

		}

		public void LoadDivisions(Action<bool> callback)
		{
			LoadTournamentData(callback, loadDivisions: true);
		}

		public void LoadProgression(Action<bool> callback)
		{
			LoadTournamentData(callback, loadProgression: true);
		}

		/// <summary>
		/// Each flag is sent as a boolean, and each part of the reply is applied only if its key is
		/// present. A reply without a season entry clears the season model, so a divisions-only or
		/// progression-only load leaves it empty unless the server sends the season anyway.
		/// </summary>
		public void LoadTournamentData(Action<bool> callback, bool loadSeason = false, bool loadDivisions = false, bool loadProgression = false)
		{
			if (Defines.VerboseLogging) Debug.Log("TournamentService.LoadTournamantData :: loadSeason : " + loadSeason + ":: loadDivisions : "+ loadDivisions + " :: loadProgression : "+ loadProgression);
			
			// Cleared before a progression request so that CurrentDivisionIdx and CurrentRanking
			// read the user stats, not the half-updated progression model, until this load finishes.
			if (loadProgression) m_progressionLoaded = false;

			Dictionary<string, object> ht = new Dictionary<string, object>();
			ht.Add("SEASON", loadSeason);
			ht.Add("DIVISIONS", loadDivisions);
			ht.Add("PROGRESSION", loadProgression);

			ServiceHelper.SendEventData("LOAD_LEAGUE", ht, delegate (bool success, LogEventResponse response)
			{
				if (success)
				{
					if (Defines.VerboseLogging) Debug.Log("Tournament data: " + response.JSONString);
					GSData result = response.ScriptData.GetGSData("result");
					if (result.ContainsKey("divisions"))
					{
						divisionModel.UpdateData(result.GetGSDataList("divisions"));
					}
					if (result.ContainsKey("progression"))
					{
						progressionModel.UpdateData(result.GetGSData("progression"), true);
					}
					if (result.ContainsKey("season") && result.GetGSData("season") != null)
					{
						seasonModel.UpdateData(result.GetGSData("season"));
						// Keeping recentSeasonId equal to the loaded season makes SeasonsMatch
						// true until a later GetRank reports a different season.
						recentSeasonId = seasonModel.id;
					}
					else
					{
						seasonModel.Clear();
					}

					if (result.ContainsKey("seasonTimerId"))
					{
						seasonTimerId = result.GetString("seasonTimerId");
					}
					if (result.ContainsKey("cooldownTimerId"))
					{
						cooldownTimerId = result.GetString("cooldownTimerId");
					}

					if (result.ContainsKey("maxTickets"))
					{
						// The ticket limit is stored on the user stats, not in any of this
						// service's models.
						Services.UserService.User.stats.leagueTicketLimit = (int)result.GetInt("maxTickets");
					}

					if (result.ContainsKey("requalifyCost"))
					{
						// Both costs are written to the division model through the divisions
						// property.
						divisions.requalifyCost = (int)result.GetInt("requalifyCost");
					}

					if (result.ContainsKey("replaceGhostCost"))
					{
						divisions.replaceGhostCost = (int)result.GetInt("replaceGhostCost");
					}

					if (result.ContainsKey("state"))
					{
						SetState(result.GetString("state"));
					}

					if (result.ContainsKey("instanceTimer"))
					{
						Services.TimerService.UpdateTimer(result.GetGSData("instanceTimer"));
					}
				}

				// Only a successful progression load switches those getters over to the progression
				// model; a failed one leaves them on the user stats.
				if (loadProgression) m_progressionLoaded = success;

				if (callback != null)
				{
					callback(success);
				}
			});
		}


		public void LoadTournamentBoardData(Action<bool> callback)
		{
			// A parse error in the players list is only logged, and the callback still receives
			// the request's success value.
			ServiceHelper.SendEventData("LEAGUE_LOAD_BOARD", delegate (bool success, LogEventResponse response)
			{
				if (success)
				{
					if (Defines.VerboseLogging) Debug.Log("Tournament board data: " + response.JSONString);
					try
					{
						if (response.ScriptData.ContainsKey("players"))
						{
							progressionModel.UpdateBoardPlayers(response.ScriptData.GetGSDataList("players"));
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("Couldn't parse LEAGUE_LOAD_BOARD data: " + e.Message);
					}
				}

				if (callback != null)
				{
					callback(success);
				}
			});
		}

		// Call this from the UI, it sets the leaguePlayerGhost key ready for the next race
		public void ReplaceGhost(Action<bool> callback)
		{
			// Clearing the pending request first means the reset of CurrentPlayerGhostId in the
			// reply handler does not fire ReplaceGhost again through the setter.
			replaceGhostWhenPossible = false;
			replaceGhostCallback = null;

			// Outside a season, or when the two season ids differ, nothing is sent: the ghost id
			// and qualifying flag are cleared and the callback is not invoked.
			if (tournamentState == TournamentState.InSeason && SeasonsMatch)
			{
				if (!string.IsNullOrEmpty(CurrentPlayerGhostId))
				{
					Dictionary<string, object> ht = new Dictionary<string, object>();
					ht.Add("GHOST_ID", CurrentPlayerGhostId);
					ht.Add("QUALIFICATION", IsQualifying);

					ServiceHelper.SendEventData("LEAGUE_REPLACE_GHOST", ht, delegate (bool success, LogEventResponse response)
					{
						if (callback != null)
						{
							// Reports true only when the request succeeded and the result's own
							// success flag is true.
							callback(success && response.ScriptData.GetGSData("result").GetBoolean("success").Value);
						}

						CurrentPlayerGhostId = string.Empty;
					});
				}
				else
				{
					// Deferred: the next assignment to CurrentPlayerGhostId runs ReplaceGhost
					// again with this callback.
					replaceGhostWhenPossible = true;
					replaceGhostCallback = callback;
				}
			}
			else
			{
				CurrentPlayerGhostId = string.Empty;
				IsQualifying = false;
			}
		}

		public void CancelReplaceGhost()
		{
			// The flag is cleared before the id, so the setter does not resend; the stored
			// callback stays until the next ReplaceGhost resets it.
			replaceGhostWhenPossible = false;
			CurrentPlayerGhostId = string.Empty;
		}

		public void BuyQualification(int cost, Action<bool> callback)
		{
			ServiceHelper.SendEventData("LEAGUE_BUY_QUALIFICATION", delegate (bool success, LogEventResponse response)
			{
		    	// The spend is recorded whether or not the purchase succeeded.
		    	AnalyticsManager.ItemSpent(AcquisitionType.Soft, "Qualify_League", cost, "Qualify_Paid", null, null, null, null);
				if (callback != null)
				{
					callback(success && response.ScriptData.GetBoolean("success").Value);
				}
			});
		}

		public void BuyTierAdvancement(Action<bool> callback)
		{
			// The cost is read before the request, so analytics gets the advance cost as it was
			// when the purchase started.
			var cost = progression.costToAdvance;
			ServiceHelper.SendEventData("LEAGUE_BUY_ADVANCEMENT", delegate (bool success, LogEventResponse response)
			{
		    	AnalyticsManager.ItemSpent(AcquisitionType.Soft, "Advance_Tier_League", cost, "Advance_Tier_Paid", null, null, null, null);
				if (callback != null)
				{
					callback(success && response.ScriptData.GetBoolean("success").Value);
				}
			});
		}


		public void LoadTournamentRank(Action<bool, int> callback)
		{			
			GetRank(callback);
		}


		public void GetRank(Action<bool, int> callback)
		{
			// With a null callback the whole reply is ignored, so recentSeasonId, rank, division
			// and state stay as they were.
			ServiceHelper.SendEventData("LEAGUE_GET_RANK", delegate (bool success, LogEventResponse response)
			{
				if (callback != null)
				{
					if (success)
					{
						if (callback != null)
						{
							int rank = (int)response.ScriptData.GetInt("rank");
							int division = (int)response.ScriptData.GetInt("division");

							// A missing or null seasonId resets recentSeasonId to -1, which makes
							// SeasonsMatch true.
							if (response.ScriptData.ContainsKey("seasonId") && response.ScriptData.GetInt("seasonId") != null)
							{
								recentSeasonId = (int)response.ScriptData.GetInt("seasonId");
							}
							else
							{
								recentSeasonId = -1;
							}

							// Follows the same switch as CurrentDivisionIdx and CurrentRanking, so
							// the values land where those getters will read them.
							if (!m_progressionLoaded)
							{
								Services.UserService.User.stats.tournamentRank = rank;
								Services.UserService.User.stats.tournamentDivision = division;
							}
							else
							{
								progression.ranking = rank;
								progression.division = division;
							}

							SetState(response.ScriptData.GetString("state"));

							callback(true, rank);
						}
					}
					else
					{
						if (callback != null)
						{
							callback(false, -1);
						}
					}
				}
			});
		}

		public void OnLeagueMessage(GSData data)
		{
			string reason = data.GetString("reason");
			// Any other reason is ignored.
			switch (reason)
			{
				case "season_end":
					SetState(TournamentState.InCoolDown); //*** HACKY FIX TO SYNC STATE AT SEASON END
					UIManager.instance.tournamentScreen.needToShowAdvancedTierPopup = false;
					break;

				case "season_start":
					SetState(TournamentState.InSeason);
					break;

				case "instance_timer_expired":
					// The leagueInstance timer is killed only if it exists and is still active.
					if(Services.TimerService.GetTimer("leagueInstance", false) != null && Services.TimerService.GetTimer("leagueInstance", false).active)
					{
						Services.TimerService.GetTimer("leagueInstance", false).Kill();
					}
					break;

				case "advancement_tier":
					// On the tournament screen the new tier and trophy increments are applied at
					// once. Elsewhere they are not applied, and only the popup flag is set.
					if(UIEvents.currScreen == UIEvents.UIScreen.TournamentScreen)
					{
						if(data.ContainsKey("advancementTier")) 
						{
							progression.advancementTier = (int)data.GetInt("advancementTier");
						}
						if(data.ContainsKey("winTrophies")) 
						{
							progression.winIncrement = (int)data.GetInt("winTrophies");
						}
						if(data.ContainsKey("loseTrophies"))
						{
							progression.loseIncrement = (int)data.GetInt("loseTrophies");
						}
					}
					else
					{
						UIManager.instance.tournamentScreen.needToShowAdvancedTierPopup = true;
					} 

					// The tier analytics event is sent whichever screen is open.
					if(data.ContainsKey("advancementTier"))
					{
						int currTier = (int)data.GetInt("advancementTier");
						
						Dictionary<string, object> eventData = new Dictionary<string, object>()
						{
							{"newTier", currTier},
						};
						
						AnalyticsManager.TrackEvent("Advanced_Tier", eventData);
					}
					break;
			}
		}

		public void SetState(string stateId)
		{
			// Any other string, including null, leaves the state unchanged.
			switch (stateId)
			{
				case "season":
					SetState(TournamentState.InSeason);
					break;
				case "cooldown":
					SetState(TournamentState.InCoolDown);
					break;
			}
		}

		public void SetState(TournamentState state)
		{
			tournamentState = state;

			Debug.Log("<color=#00ff00>League :: Current state : " + tournamentState + "</color>");
		}

		public TournamentSeasonModel season
		{
			get
			{
				return seasonModel;
			}
		}

		public TournamentProgressionModel progression
		{
			get
			{
				return progressionModel;
			}
		}

		public TournamentDivisionModel divisions
		{
			get
			{
				return divisionModel;
			}
		}

		public void ClearRaceData()
		{
			CurrentOpponentId = string.Empty;
			CurrentOpponentGhostId = string.Empty;
		}

		public string CurrLevelId()
		{
			// Reads progression.division directly rather than CurrentDivisionIdx, so before a
			// progression load it uses the model's value and not the user stats.
			return season.GetLevelForDivision(progression.division);
		}

		public string CurrLevelDifficulty()
		{
			return season.GetDifficultyForDivision(progression.division);
		}

		public int CurrentDivisionBackground
		{
			get
			{
				return season.GetBackgroundForDivision(progression.division);
			}
		}

		public int GetMaxMemberCount(int division = -1)
		{
			return divisions.GetDivision(division).maxMemberCount;
		}

		public int CurrentDivisionIdx
		{
			get
			{
				// Falls back to the user stats whenever no progression load has succeeded,
				// including while a load is in flight.
				return ((m_progressionLoaded) ? progression.division : Services.UserService.User.stats.tournamentDivision);
			}
		}

		public int CurrentRanking
		{
			get
			{
				return ((m_progressionLoaded) ? progression.ranking : Services.UserService.User.stats.tournamentRank);

			}
		}

		public string CurrentOpponentId
		{
			get
			{
				return currentOpponentId;
			}
			set
			{
				currentOpponentId = value;
			}
		}

		public string CurrentOpponentGhostId
		{
			get
			{
				return currentOpponentGhostId;
			}
			set
			{
				currentOpponentGhostId = value;
			}
		}

		public string CurrentPlayerGhostId
		{
			get
			{
				return currentPlayerGhostId;
			}
			set
			{
				// Setting any value, even an empty one, resends a pending replacement; with an
				// empty id and the season still active, ReplaceGhost just queues itself again.
				currentPlayerGhostId = value;

				if (replaceGhostWhenPossible)
				{
					ReplaceGhost(replaceGhostCallback);
				}
			}
		}

		public bool IsQualifying
		{
			get
			{
				return isQualifying;
			}
			set
			{
				isQualifying = value;
			}
		}

		public bool SeasonsMatch //needed because loading the tournament data and GetRank can run at the same time and report different seasons
		{
			get
			{
				// Example: GetRank reports seasonId 12 while the loaded season has id 11, so this
				// returns false and ReplaceGhost clears the ghost instead of sending it.
				if (season != null && recentSeasonId != -1)
				{
					Debug.Log("recentSeasonId " + recentSeasonId + " " + season.id);
					return recentSeasonId == season.id;
				}

				return true;
			}
		}

		public bool ProgressionLoaded //quicktest in league to check if the data has been retrieved from league load all after a season ends and new seasonScreen not yet opened
		{
			get { return m_progressionLoaded; }
		}

		//speed levels for leagues AKA MultiplierTimer
		public int CurrentSpeedLevel
		{
			// CurrentDivisionIdx is used directly as an index, so it must lie inside the settings'
			// leagueSpeedLevels.
			get { return Services.SettingsService.Settings.leagueSpeedLevels[CurrentDivisionIdx]; }
		}
	}

}
