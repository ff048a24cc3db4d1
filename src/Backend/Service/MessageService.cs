/*
 * Routes notifications pushed from the GameSparks server into game services, UI state and C#
 * events. The constructor registers MessageHandler and HighscoreHandler as the static listeners.
 * MessageHandler switches on each ScriptMessage's ExtCode to a Generate method. Those methods
 * update services, raise one of the events below, and often pass a "trail" block to
 * HighlightTrailService. Unlock messages are not shown when they arrive: they are queued per
 * unlock level and replayed one popup at a time through StartUnlockMessageQueue. Each popup's
 * dismissal calls back into UnlockPopupDismissed, which shows the next one or fires the completion
 * callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using GameSparks.Api.Messages;
using GameSparks.Core;

using Backend.Model;
using Backend.Model.Message;

namespace Backend.Service
{
	//The hanlding of all ingoing notifications from the game sparks server.
	public class MessageService
	{
		#region DELEGATES

		/// <summary>
		/// Most of these signatures carry the raw ScriptMessage. Loot, ticket and level-up carry
		/// wrapper types built in the Generate methods, special events carry only the Data payload,
		/// and star item unlocks carry only a short code string.
		/// </summary>
		public delegate void BossDuelMessage(ScriptMessage msg);
		public delegate void HighScoreMessage(NewHighScoreMessage msg);
		public delegate void MemberLevelUpAvailableMessage(ScriptMessage msg);
		public delegate void MissionCompleteMessage(ScriptMessage msg);
		public delegate void NewLevelUpMessage(LevelUpMessage msg);
		public delegate void NewLootMessage(LootMessage msg);
		public delegate void NewTicketMessage(TicketMessage msg);
		public delegate void PlayerUpdatedMessage(ScriptMessage msg);
		public delegate void SpecialEventMessage(GSData msg);
		public delegate void StarItemUnlockMessage(string shortCode);
		public delegate void TournamentMessage(ScriptMessage msg);
		#endregion

		#region EVENTS
		
		public event PlayerUpdatedMessage playerUpdatedEvent;
		
		/// <summary>
		/// Every raiser method follows the same pattern: it invokes the event only when something
		/// has subscribed, so a message that arrives with no listeners is dropped instead of
		/// throwing a NullReferenceException.
		/// </summary>
		public void PlayerUpdatedEvent(ScriptMessage msg)
		{
			if (playerUpdatedEvent != null)
			{
				playerUpdatedEvent(msg);
			}
		}
		
		public event NewLevelUpMessage levelUpEvent;
		
		public void LevelUpEvent(LevelUpMessage msg)
		{
			if (levelUpEvent != null)
			{
				levelUpEvent(msg);
			}
		}
		
		public event NewLootMessage newLootEvent;
		
		public void NewLootEvent(LootMessage msg)
		{
			if (newLootEvent != null)
			{
				newLootEvent(msg);
			}
		}
		
		public event NewTicketMessage newTicketEvent;
		
		public void NewTicketEvent(TicketMessage msg)
		{
			if (newTicketEvent != null)
			{
				newTicketEvent(msg);
			}
		}

		public event MissionCompleteMessage missionCompleteEvent;
		
		public void MissionCompleteEvent(GameSparks.Api.Messages.ScriptMessage msg)
		{
			if (missionCompleteEvent != null)
			{
				missionCompleteEvent(msg);
			}
		}

		/// <summary>
		/// Despite its name this is an event. GenerateCrewMissionMessage raises it for the crew
		/// reason "member_levelup_available".
		/// </summary>
		public event MemberLevelUpAvailableMessage memberLevelUpAvailableMessage;
		
		public void MemberLevelUpAvailableEvent(GameSparks.Api.Messages.ScriptMessage msg)
		{
			if (memberLevelUpAvailableMessage != null)
			{
				memberLevelUpAvailableMessage(msg);
			}
		}


		/// <summary>
		/// Raised for both MSG_BOSS_DUEL and MSG_BOSSREACTIVATED, so subscribers get both kinds of
		/// message through the same event.
		/// </summary>
		public event BossDuelMessage bossDuelEvent;

		public void BossDuelEvent(GameSparks.Api.Messages.ScriptMessage msg)
		{
			if (bossDuelEvent != null)
			{
				bossDuelEvent(msg);
			}
		}

		/// <summary>
		/// Subscribers receive only the "shortCode" string taken from the message Data, not the
		/// message itself.
		/// </summary>
		public event StarItemUnlockMessage starItemUnlockMessage;

		public void StarItemUnlockEvent(string shortCode)
		{
			if (starItemUnlockMessage != null)
			{
				starItemUnlockMessage(shortCode);
			}
		}

		/// <summary>
		/// Raised by GenerateLeagueMessage only after TournamentService has processed the same
		/// data, so subscribers see the updated tournament state.
		/// </summary>
		public event TournamentMessage tournamentMessage;
		
		public void TournamentMessageEvent(GameSparks.Api.Messages.ScriptMessage msg)
		{
			if (tournamentMessage != null)
			{
				tournamentMessage(msg);
			}
		}

		/// <summary>
		/// Takes GSData rather than a ScriptMessage so that GenerateDebugEventMessage can feed it a
		/// payload built locally.
		/// </summary>
		public event SpecialEventMessage specialEventEvent;
		
		public void SpecialEventEvent(GSData msg)
		{
			if (specialEventEvent != null)
			{
				specialEventEvent(msg);
			}
		}

		public event HighScoreMessage newHighScoreEvent;
		
		public void HighScoreEvent(NewHighScoreMessage msg)
		{
			if (newHighScoreEvent != null)
			{
				newHighScoreEvent(msg);
			}
		}
		#endregion
		
		#region HANDLING
		
		//Set up listeners
		public MessageService()
		{
			Debug.Log("Message service :: constructor");
			
			// These are plain assignments to static listeners, so the most recently constructed
			// MessageService becomes the receiver of all script and high score messages.
			ScriptMessage.Listener = MessageHandler;
			NewHighScoreMessage.Listener = HighscoreHandler;
		}
		
		public void MessageHandler(ScriptMessage message)
		{
			// Each ExtCode maps to exactly one handler. MSG_CREW and MSG_MISSIONCOMPLETE share
			// GenerateCrewMissionMessage, which then branches on the "reason" field in Data.
			switch (message.ExtCode)
			{
				case "MSG_USERUPDATE": 			GeneratePlayerUpdatedMessage(message); 		break;
				case "MSG_LEVELUP": 			GenerateLevelUpMessage(message); 			break;
				case "MSG_ENERGY": 				GenerateTicketMessage(message); 			break;
				case "MSG_ENERGYRESTORED": 		GenerateEnergyRestoredMessage(message); 	break;
				case "MSG_LOOT": 				GenerateLootMessage(message); 				break;
				case "MSG_CREW": 				GenerateCrewMissionMessage(message); 		break;
				case "MSG_MISSIONCOMPLETE": 	GenerateCrewMissionMessage(message); 		break;
				case "MSG_BOSS_DUEL":			GenerateBossDuelMessage(message);			break;
				case "MSG_BOSSREACTIVATED":		GenerateBossReactivatedMessage(message);	break;
				case "MSG_STARITEM":			GenerateStarItemUnlockMessage(message);		break;
				case "MSG_UNLOCK":				GenerateUnlockMessage(message);				break;
				case "MSG_VIRTUALGOODS":		GenerateVirtualGodsMessage(message);		break;
				case "MSG_ACHIEVEMENTS":		GenerateAchievementMessage(message);		break;
				case "MSG_MISSONS":				GenerateMissionsMessage(message);			break;
				case "MSG_BONUS":				GenerateBonusMessage(message);				break;
				case "MSG_TIMERS":				GenerateTimerMessage(message);				break;
				case "MSG_LEAGUE":				GenerateLeagueMessage(message);				break;
				case "MSG_MAINTENANCE":			GenerateMaintenanceMessage(message);		break;
				case "MSG_MESSAGE":				GenerateMessageMessage(message);			break;
				case "MSG_EVENTS":				GenerateEventMessage(message);				break;
				case "MSG_PLAYER_MISSION":		GeneratePlayerMissionMessage(message);		break;
				case "MSG_BOOSTER":				GenerateBoosterMessage(message);			break;

				// An unrecognised code is only logged, and no service or event sees it.
				default: 
					Debug.Log("No MessageHandler for: " + message);
					break;
			}
		}
		
		public void HighscoreHandler(NewHighScoreMessage message)
		{
			HighScoreEvent(message);
		}

		public void GeneratePlayerUpdatedMessage(ScriptMessage message)
		{
			PlayerUpdatedEvent(message);
		}
		
		public void GenerateStarItemUnlockMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>New star item unlocked!</color>");

			// GetString returns whatever value the Data holds under "shortCode", and that string
			// goes straight to subscribers.
			StarItemUnlockEvent(message.Data.GetString("shortCode"));
		}
		
		public void GenerateBonusMessage(ScriptMessage message)
		{
			// The whole Data payload goes to BonusesService, and no event is raised.
			Services.BonusesService.SetData(message.Data);
		}

		public void GenerateLootMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>New loot crate received!</color>");

			// The crate model is built from Data, while the wrapper message keeps the header
			// strings and ScriptData.
			LootCrateModel lootModel = new LootCrateModel(message.Data);

			LootMessage lootMessage = new LootMessage(
				message.Title,
				message.SubTitle,
				message.Summary,
				message.ScriptData,
				lootModel);

			// The trail is applied before the event is raised, so loot subscribers see highlight
			// trail state that already includes this crate.
			if (message.Data.ContainsKey("trail"))
			{
				Services.HighlightTrailService.SetData(message.Data.GetGSData("trail"));
			}

			NewLootEvent(lootMessage);
		}

		public void GenerateTicketMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>New  energy ticket received!</color>");

			// Only header fields and ScriptData are copied, so anything in message.Data is not
			// passed on to ticket subscribers.
			TicketMessage ticketMessage = new TicketMessage(
				message.Title,
				message.SubTitle,
				message.Summary,
				message.ScriptData);
			
			NewTicketEvent(ticketMessage);
		}
		
		/// <summary>
		/// This only logs and does not change any state or raise an event.
		/// </summary>
		public void GenerateEnergyRestoredMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>Energy Restored</color>");
		}

		public void GenerateLevelUpMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>User level up!</color>");
			
			// Level-up details are read from ScriptData, unlike most other handlers here, which
			// read message.Data.
			GameSparks.Core.GSData gdata = message.ScriptData;

			LevelUpMessage levelUpMessage = new LevelUpMessage(
				message.Title,
				message.SubTitle,
				message.Summary,
				gdata);

			LevelUpEvent(levelUpMessage);
		}
		
		public void GenerateAchievementMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>User got achievement!</color>");

			string reason = message.Data.GetString("reason");

			// Only "achievement_updated" patches a single achievement from Data. Any other reason,
			// including a missing one, makes AchievementsService reconnect and reload, and the
			// callback passed in only logs.
			switch (reason)
			{
				case "achievement_updated":
					Services.AchievementsService.UpdateAchievement(message.Data);
					break;
				
				default:
					Services.AchievementsService.OnConnect((bool success) => {
						DebugDraw.Log("<color=#FFFF00>User got achievement done!</color>");
					});
					break;
			}
			// A notification is shown only when three things hold: the message has a trail, the
			// achievements service has new content after the update above, and the missions panel
			// is not already open. The colour is opaque RGB (1, about 0.847, about 0.004).
			if (message.Data.ContainsKey("trail"))
			{
				Services.HighlightTrailService.SetData(message.Data.GetGSData("trail"));

				Debug.Log("MessageService :: AchievementsService.haveNewContent : " + Services.AchievementsService.haveNewContent);

				if (Services.AchievementsService.haveNewContent)
				{
					if (!UIManager.instance.missionsPanel.showing)
						NotificationManager.ShowNotification("achievements",
													"missions",
													"ID_NOTIFICATION_ACHIEVEMENT_HEADER",
													"ID_NOTIFICATION_ACHIEVEMENT_MESSAGE",
													OpenProfileSubPage,
													new Color(1.0f, 216f/255f, 1f/255f, 1f),
													20);
				}
			}
		}

		public void GenerateMissionsMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>User got mission!</color>");
		}

		/// <summary>
		/// Serves as the tap callback for the achievement notification. The id "dailyChallenges"
		/// opens the missions view in the locker room directly, and every other id is broadcast as
		/// a profile sub-page request.
		/// </summary>
		void OpenProfileSubPage(string id)
		{
			Debug.Log("OpenProfileSubPage " + GameManager.GameState.ToString());
			if (id == "dailyChallenges")
			{
				UIManager.instance.lockerRoomScreen.OnShowMissions();
				return;
			}
			
			UIEvents.InvokeShowProfileSubPageEvent(id);
		}
		
		public void GenerateCrewMissionMessage(ScriptMessage message)
		{
			string reason = message.Data.GetString("reason");

			DebugDraw.Log("<color=#FFFF00>A crew member returns from a mission!</color>");

			// Only the crew_unlocked, member_mission_available and crew_tokens_updated reasons set
			// this flag. The trail is therefore ignored for level-up-available, mission-complete
			// and unknown reasons, even when one is present.
			bool haveNewHighlightTrailContent = false;

			switch (reason)
			{
				case "crew_unlocked":

					haveNewHighlightTrailContent = true;
					break;

				case "member_levelup_available":

					MemberLevelUpAvailableEvent(message);
					break;

				case "member_mission_available":

					haveNewHighlightTrailContent = true;

					// mission ready to start.
					if (message.Data.ContainsKey("crewMember"))
					{
						Services.CrewService.UpdateCrewMember(message.Data.GetGSData("crewMember"));
					}
					break;
				
				case "crew_tokens_updated":

					// Here "crewMember" is read as a string identifier, whereas
					// member_mission_available reads the same key as a nested GSData object.
					Services.CrewService.UpdateCrewTokens(message.Data.GetString("crewMember"), message.Data.GetInt("amount").Value);
					haveNewHighlightTrailContent = true;
					break;

				case "mission_complete":

					MissionCompleteEvent(message);
					break;
			}


			if (haveNewHighlightTrailContent && message.Data.ContainsKey("trail"))
			{
				Services.HighlightTrailService.SetData(message.Data.GetGSData("trail"));
			}
		}

		public void GenerateBossDuelMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>Boss duel message recieved</color>");
			
			BossDuelEvent(message);
		}

		/// <summary>
		/// Reactivation reuses bossDuelEvent, so duel subscribers must tell the two apart from the
		/// message itself. The notification is given a null tap callback.
		/// </summary>
		public void GenerateBossReactivatedMessage(ScriptMessage message)
		{
			DebugDraw.Log("<color=#FFFF00>Boss Reactivated message recieved</color>");
			
			BossDuelEvent(message);

			NotificationManager.ShowNotification(
				"bossReactivated",
				"CAREER_BONUS",
				"ID_NOTIFICATION_BOSS_REACTIVATED_HEADER",
				"ID_NOTIFICATION_BOSS_REACTIVATED_MESSAGE",
				null,
				new Color(1.0f, 216f/255f, 1f/255f, 1f),
				20);
		}

		void GenerateUnlockMessage(ScriptMessage message)
		{
			string reason = message.Data.GetString("reason");

			DebugDraw.Log("<color=#FFFF00>Unlock message recieved :: reason : " +reason + "</color>");

			// add to message queue to be shown later.
			PopupManager.UnlockPopupData unlockData = null;

			// -1 is the key used when Data has no "unlockLevel". It is also the idle value of
			// currUnlockLevel, so these entries are what haveUnlockMessages reports on between
			// queue runs.
			int unlockLevel = -1;

			if (message.Data.ContainsKey("unlockLevel"))
			{
				unlockLevel = message.Data.GetInt("unlockLevel").Value;
				Debug.Log("Unlock message recieved :: unlockLevel " + unlockLevel);
			}
			else
			{
				Debug.Log("Unlock message recieved :: Data doesn't contain Unlock Level " + message.Data.JSON);
			}

			// The queue is created before the reason switch, so level_unlocked or an unknown
			// reason can leave an empty queue behind. The Count checks elsewhere treat an empty
			// queue as having no messages.
			if (!unlockMessageQueue.ContainsKey(unlockLevel))
			{
				unlockMessageQueue.Add(unlockLevel, new Queue<PopupManager.UnlockPopupData>());
			}

			switch (reason)
			{
				case "crew_unlocked":
				{
					// The member's short code is mapped to a CrewMemberType, and that type's name
					// builds the description key. For example, a type named Abc gives
					// "ID_POPUP_UNLOCK_ABC_DESCRIPTION".
					string shortCode = message.Data.GetGSData("member").GetString("shortCode");
					
					CrewMemberType type = CrewService.GetMemberFromID(shortCode);

					Services.CrewService.UnlockCrewMember(type, message.Data.GetGSData("member"));

					// Each popup is given UnlockPopupDismissed as its dismissal callback, which is
					// what advances the queue to the next popup.
					unlockData = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_CREW_HEADER", "ID_POPUP_UNLOCK_" + type.ToString().ToUpper() + "_DESCRIPTION", type.ToString(), "UnlockPopupCrewMember", UnlockPopupDismissed);
					unlockMessageQueue[unlockLevel].Enqueue(unlockData);
				}
				break;
				
				case "level_unlocked":

					// there's a new level that needs to be unlocked.
					UIManager.instance.careerScreen.levelSelectPanel.animateNewLevel = true;
					break;
				
				case "arena_unlocked":

					// there's a new arena that needs to be unlocked.
					string arenaShortCode = message.Data.GetString("arenaShortCode");

					// Career progression is updated before the popup is queued, so the arena
					// already shows as unlocked once the popup appears.
					Backend.Model.CareerProgressionModelMapper.UpdateData(Services.CareerService.Progression, message.Data.GetGSData("career"));

					unlockData = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_ARENA_HEADER", "ID_POPUP_UNLOCK_" + arenaShortCode + "_DESCRIPTION", "Arena", "UnlockPopupArena", UnlockPopupDismissed);
					unlockMessageQueue[unlockLevel].Enqueue(unlockData);

					UIManager.instance.careerScreen.focusOnArenaSelector = true;

					UIManager.instance.careerScreen.arenaPanel.currUnlockedArenaId = arenaShortCode;

					// don't want to animate a new level.
					UIManager.instance.careerScreen.levelSelectPanel.animateNewLevel = false;
					break;
				
				case "league_unlocked":
						
					CareerService.Tier tier = CareerService.GetTier(message.Data.GetString("leagueName"));
						
					// The tier name is upper-cased into both keys. For example, a tier named Gold
					// gives "ID_POPUP_UNLOCK_GOLD_LEAGUE_HEADER".
					unlockData = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_" + tier.ToString().ToUpper() + "_LEAGUE_HEADER", "ID_POPUP_UNLOCK_" + tier.ToString().ToUpper() + "_LEAGUE_DESCRIPTION", tier.ToString(), "UnlockPopupTier", UnlockPopupDismissed);
					unlockMessageQueue[unlockLevel].Enqueue(unlockData);

					UIManager.instance.careerScreen.levelSelectPanel.animateNewLevel = true;
					break;
				
				case "boss_unlocked":

					// champion has been unlocked for a league.
					string bossShortCode = message.Data.GetString("bossShortCode");
					string leagueName = message.Data.GetString("leagueName");

					unlockData = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_CHAMPION_HEADER", "ID_POPUP_UNLOCK_" + bossShortCode + "_DESCRIPTION", "Champion", "UnlockPopupChampionDuel", UnlockPopupDismissed);
					// Only the boss, game mode and daily letters popups set showOkButton. The
					// crew, arena and league popups leave it at its default.
					unlockData.showOkButton = true;
					unlockMessageQueue[unlockLevel].Enqueue(unlockData);

					UIManager.instance.careerScreen.levelSelectPanel.animateNewLevel = true;
					break;
				
				case "game_mode_unlocked":

					// new game mode has been unlocked.
					string gameMode = message.Data.GetString("gameMode");

					// The keys use the upper-cased mode name, while the third argument keeps the
					// mode name exactly as received.
					unlockData = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_" + gameMode.ToUpper() + "_HEADER", "ID_POPUP_UNLOCK_" + gameMode.ToUpper() + "_DESCRIPTION", gameMode, "UnlockPopupDefault", UnlockPopupDismissed);
					unlockData.showOkButton = true;
					unlockMessageQueue[unlockLevel].Enqueue(unlockData);
					break;
				
				case "daily_letters_unlocked":

					unlockData = new PopupManager.UnlockPopupData("ID_POPUP_UNLOCK_DAILY_LETTERS_HEADER", "ID_POPUP_UNLOCK_DAILY_LETTERS_DESCRIPTION", "DailyLetters", "UnlockPopupDefault", UnlockPopupDismissed);
					unlockData.showOkButton = true;
					unlockMessageQueue[unlockLevel].Enqueue(unlockData);
					break;
			}

			if (message.Data.ContainsKey("trail"))
			{
				Services.HighlightTrailService.SetData(message.Data.GetGSData("trail"));
			}
		}

		void GenerateVirtualGodsMessage(ScriptMessage message)
		{
			if (message.Data.ContainsKey("itemShortCode"))
			{
				// here we need to unlock the Item that the player bought
				Backend.Model.Inventory.InventoryItem unlockedItem = Services.StoreService.inventory.Find(oFind => oFind.shortCode == message.Data.GetString("itemShortCode"));
				
				// The item is marked owned and added to the user's inventory only if it is not
				// owned already, so a repeated message does not add it twice.
				if (!unlockedItem.ownedByUser)
				{
					unlockedItem.SetIsOwned(true, 1);
					Services.UserService.GetUser().AddInventoryItem(unlockedItem.shortCode, 1);
				}
				
				// unlock the category of the item the player have to make it visible in the locker room
				Backend.Model.InventoryCategory category = Models.Customization.ItemCategoriesData.data.Find(oFind => oFind.shortCode == unlockedItem.category);
				category.unlocked = true;
				category.RefreshEnabled();
			}
			
			if (message.Data.ContainsKey("trail"))
			{
				Services.HighlightTrailService.SetData(message.Data.GetGSData("trail"));
			}
		}

		void GenerateTimerMessage(ScriptMessage message)
		{
			string reason = message.Data.GetString("reason");

			// Only "timer_created" is acted on, and any other reason is ignored.
			switch (reason)
			{
				case "timer_created":
					
					Services.TimerService.UpdateTimer(message.Data);
					break;
			}
		}

		void GenerateLeagueMessage(ScriptMessage message)
		{
			// The service processes the data first and the event is raised second, so the order of
			// these two calls matters to subscribers.
			Services.TournamentService.OnLeagueMessage(message.Data);
			TournamentMessageEvent(message);
		}

		void GenerateMaintenanceMessage(ScriptMessage message)
		{
			Services.SettingsService.UpdateMaintenanceModels(message.Data.GetGSDataList("subSystems"));
		}

		void GenerateMessageMessage(ScriptMessage message)
		{
			// After the message list is replaced, the trails are refreshed directly through the UI
			// manager instead of through HighlightTrailService.
			Services.MessagesService.SetData(message.Data.GetGSDataList("messages"));
			UIManager.instance.highlightTrailManager.UpdateTrails();
		}
		
		/// <summary>
		/// Builds a special-event payload with the given reason and fixed ids in the same shape as
		/// MSG_EVENTS Data, and raises it without any server round trip.
		/// </summary>
		public void GenerateDebugEventMessage(string reason)
		{
			string test = "{\"reason\":\"" + reason + "\",\"eventId\":\"59d222d8c9e77c0001fe3c13\",\"trail\":{\"_id\":{\"$oid\":\"59db68d90340620505470e53\"},\"type\":\"event\",\"data\":{\"eventId\":\"59d222d8c9e77c0001fe3c13\"}}}";
			// GSJson.From parses the text, and the "as" cast yields null if the result is not a
			// JSON object.
			SpecialEventEvent(new GSData(GSJson.From(test) as Dictionary<string, object>));
		}
		
		void GenerateEventMessage(ScriptMessage message)
		{
			// Here the event is raised before the trail is applied, which is the reverse of the
			// loot handler.
			SpecialEventEvent(message.Data);
			
			if (message.Data.ContainsKey("trail"))
			{
				Services.HighlightTrailService.SetData(message.Data.GetGSData("trail"));
			}
		}
		
		void GeneratePlayerMissionMessage(ScriptMessage message)
		{
			string reason = message.Data.GetString("reason");

			switch (reason)
			{
				case "mission_completed":

					Services.MissionService.SetMissionComplete(message.Data.GetString("missionId"));
					break;

				case "mission_reset":
					
					Services.MissionService.ResetMissionData(message.Data.GetString("missionId"), message.Data.GetGSData("mission"));
					break;
				case "mission_update":
					
					Services.MissionService.SetMissionData(message.Data.GetString("missionId"), message.Data.GetGSData("mission"));
					break;
				case "new_mission_tier":

					// The new tier data is stored first, and only then is the optional
					// "lastMissionId" marked complete, with the extra flag passed as true.
					Services.MissionService.SetMissionsData(message.Data.GetGSData("missionTierData"));

					if (message.Data.ContainsKey("lastMissionId"))
						Services.MissionService.SetMissionComplete(message.Data.GetString("lastMissionId"), true);

					break;
			}
		}
		
		void GenerateBoosterMessage(ScriptMessage message)
		{
			string reason = message.Data.GetString("reason");

			// "updated" replaces the booster model data from the payload, "cleared" empties it,
			// and any other reason is ignored.
			switch (reason)
			{
				case "updated":

					Services.CrewService.BoosterDataModel.SetData(message.Data);
					break;
				case "cleared":

					Services.CrewService.BoosterDataModel.ClearData();
					break;
			}
		}
		#endregion
		#region UNLOCKPOPUPS

		/// <summary>
		/// The unlock level whose queue is currently being shown, or -1 when no run is active.
		/// </summary>
		int currUnlockLevel = -1;

		/// <summary>
		/// Returns true only when a popup was actually shown, and stores the callback only in that
		/// case. On false the callback is never invoked, so the caller must continue on its own.
		/// </summary>
		public bool StartUnlockMessageQueue(int unlockLevel, UnityAction allDismissed)
		{
			Debug.Log("StartUnlockMessageQueue " + unlockLevel);

			currUnlockLevel = unlockLevel;

			if (unlockMessageQueue.ContainsKey(currUnlockLevel) && unlockMessageQueue[currUnlockLevel].Count > 0)
			{
				allUnlockMessagesDismissedCallback = allDismissed;

				ShowNextUnlockMessage();
				return true;
			}
			else
			{
				Debug.Log("StartUnlockMessageQueue :: no messages to show ");
			}

			return false;
		}

		/// <summary>
		/// Worked example for level 5 with two queued popups: StartUnlockMessageQueue(5) shows the
		/// first, the first dismissal shows the second, and the second dismissal finds the queue
		/// empty. It then removes key 5, resets currUnlockLevel to -1 and invokes the stored
		/// callback.
		/// </summary>
		void ShowNextUnlockMessage()
		{
			if (unlockMessageQueue.ContainsKey(currUnlockLevel) && unlockMessageQueue[currUnlockLevel].Count > 0)
			{
				PopupManager.ShowUnlockPopup(unlockMessageQueue[currUnlockLevel].Dequeue());
			}
			else
			{
				if (unlockMessageQueue.ContainsKey(currUnlockLevel))
				{
					unlockMessageQueue.Remove(currUnlockLevel);
				}

				currUnlockLevel = -1;

				// if there's no more messages, fire callback.
				if (allUnlockMessagesDismissedCallback != null)
				{
					// The callback is not cleared after it fires, so it stays stored until the
					// next successful StartUnlockMessageQueue replaces it.
					allUnlockMessagesDismissedCallback();
				}
			}
		}

		/// <summary>
		/// Passed to every queued popup as its dismissal callback, so each dismissal moves the
		/// sequence forward by exactly one popup.
		/// </summary>
		public void UnlockPopupDismissed()
		{
			ShowNextUnlockMessage();
		}

		UnityAction allUnlockMessagesDismissedCallback;

		/// <summary>
		/// Maps each unlock level to its popups, in the order the messages arrived. Entries are
		/// removed only when a run over that level finishes.
		/// </summary>
		Dictionary<int, Queue<PopupManager.UnlockPopupData>> unlockMessageQueue = new Dictionary<int, Queue<PopupManager.UnlockPopupData>>();
		#endregion

		#region ACCESS


		/// <summary>
		/// Checks the level that is currently running. After a run ends, currUnlockLevel is -1, so
		/// this reports on messages that arrived without an unlockLevel.
		/// </summary>
		public bool haveUnlockMessages
		{
			get
			{
				return unlockMessageQueue != null && 
					unlockMessageQueue.ContainsKey(currUnlockLevel) && 
					unlockMessageQueue[currUnlockLevel].Count > 0;
			}
		}

		/// <summary>
		/// Checks an arbitrary level, so callers can decide whether StartUnlockMessageQueue would
		/// show anything before starting it.
		/// </summary>
		public bool HaveUnlockMessages(int unlockLevel)
		{
			return unlockMessageQueue != null && 
				unlockMessageQueue.ContainsKey(unlockLevel) && 
					unlockMessageQueue[unlockLevel].Count > 0;
		}
		#endregion
	}
}
