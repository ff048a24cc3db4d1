/*
 * Keeps the client's copy of the crew: a dictionary of CrewMemberModel keyed by lowercase member
 * id, mirrored into an array, and kept in step with backend events for starting, skipping and
 * claiming missions and for reloading the crew. Server responses and pushed messages from
 * MessageService pass through CrewMemberFactory, which refreshes an existing model in place or
 * creates a new one. They then pass through UpdateCrewMember, which stores the model, rebuilds the
 * array, applies any highlight trail data and raises crewDataUpdatedEvent. Every change to the
 * dictionary needs UpdateList afterwards, because GetCrewList and haveNewContent read only the
 * array. Static helpers convert between CrewMemberType, its string id and its token currency.
 */
using UnityEngine;
using Backend.Model;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine.Analytics.Experimental;
using GameSparks.Api.Messages;

namespace Backend.Service
{

	public class CrewService
	{
		public delegate void MissionStart(bool success);
		public event MissionStart missionStartedEvent;
		public void MissionStartedEvent(bool success)
		{
			if (missionStartedEvent != null) missionStartedEvent(success);
		}

		public delegate void CrewDataUpdated();
		public event CrewDataUpdated crewDataUpdatedEvent;

		public CrewService()
		{
			// Subscribing here routes pushed mission-complete and level-up-available messages to
			// this instance from construction onward, possibly before any crew data has loaded.
			Services.MessageService.missionCompleteEvent += new MessageService.MissionCompleteMessage(HandleMissionComplete);
			Services.MessageService.memberLevelUpAvailableMessage += new MessageService.MemberLevelUpAvailableMessage(HandleMemberLevelUpAvailable);
		}

		public void CrewDataUpdatedEvent()
		{
			// dataExists is refreshed only when the event is raised, so it reflects the dictionary
			// as of the last raise; SetCrew alone does not change it.
			dataExists = crew.Count  > 0;

			if (crewDataUpdatedEvent != null)
			{
				crewDataUpdatedEvent();
			}
		}

		/// <summary>
		/// Keys are lowercase member ids such as "trainer", the same strings GetMemberIDFromMember
		/// returns.
		/// </summary>
		private Dictionary<string, CrewMemberModel> crew = new Dictionary<string, CrewMemberModel>();
		public bool dataExists = false;

		public delegate void MissionSkip(bool success, CrewMemberType memberName, string message);
		public event MissionSkip missionSkipEvent;

		public delegate void MissionReward(bool success);
		public event MissionReward missionRewardEvent;

		public delegate void MemberLevelUp(bool success);
		public event MemberLevelUp memberLevelUpEvent;

		public delegate void ListCrew(Dictionary<string, CrewMemberModel> crew);

		/// <summary>
		/// Array snapshot of the dictionary's values in enumeration order; null until UpdateList
		/// first runs.
		/// </summary>
		private CrewMemberModel[] crewList;

		private BoosterDataModel boosterData;

		public void AddCrewMembers(GSData crewData)
		{
			// trainer and loot are read unconditionally and boost only if the payload has it,
			// while energy and vanity are built locally from fixed constructor arguments rather
			// than server data.
			AddCrewMember("trainer", new CrewMemberModel("trainer", crewData.GetGSData("trainer")));
			AddCrewMember("loot", new CrewMemberModel("loot", crewData.GetGSData("loot")));
			if (crewData.ContainsKey("boost")) AddCrewMember("boost", new CrewMemberModel("boost", crewData.GetGSData("boost")));
			AddCrewMember("energy", new CrewMemberModel("energy", 99, false, 1, null, false, true));
			AddCrewMember("vanity", new CrewMemberModel("vanity", 99, false, 1, null, false, true));
			
			// The array is rebuilt before listeners are told, so handlers of crewDataUpdatedEvent
			// see the new members through GetCrewList.
			UpdateList();
			CrewDataUpdatedEvent();
		}

		private void UpdateList()
		{
			int i = crew.Count;
			int count = 0;
			// A fresh array is allocated each time, so arrays previously returned by GetCrewList
			// keep the old snapshot.
			crewList = new CrewMemberModel[i];
			foreach (string key in crew.Keys)
			{
				crewList[count] = crew[key];
				count++;
			}
		}

		public void SetCrew(Dictionary<string, CrewMemberModel> members)
		{
			// Adopts the caller's dictionary itself, so later changes made through this service
			// show up in the caller's object; no event is raised.
			crew = members;
			UpdateList();
		}

		private void AddCrewMember(string name, CrewMemberModel member)
		{
			try
			{
				// Replace-or-insert: Remove returns false for a missing key, and the finally block
				// runs Add even if Remove threw, so the new member is added in place of any old
				// one.
				crew.Remove(name);
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				crew.Add(name, member);
			}
		}


		public void UpdateCrewMember(GSData crewData)
		{
			string shortCode = crewData.GetString("shortCode");
			// Only members already present are updated; an unknown shortCode is logged with its
			// payload and ignored.
			if (crew.ContainsKey(shortCode))
			{
				try
				{
					Debug.Log("Found Crew! " + shortCode);
					crew[shortCode].SetGsData(crewData);
					UpdateList();
					CrewDataUpdatedEvent();
				}
				catch (System.Exception)
				{
					Debug.LogWarning("Crew Service :: Something went wrong with trying to parse crew data");
				}
			}
			else
			{
				Debug.LogWarning("Crew Service :: UpdateCrewMember :: Couldnt Find crew member model for crew :: " + shortCode + " :: data : " + crewData.JSON);
			}
		}

		public void UpdateCrewTokens(string shortCode, int amount)
		{
			if (crew.ContainsKey(shortCode))
			{
				try
				{
					// shortCode is mapped to a CrewMemberType and then to its token currency, e.g.
					// "boost" gives SponsorTokens, and that user balance receives amount.
					Services.UserService.GetUser().SetBalance(GetCurrencyFromMember(GetMemberFromID(shortCode)), amount);
					crew[shortCode].AddTokens(0);
					UpdateList();
					CrewDataUpdatedEvent();
				}
				catch (System.Exception)
				{
					Debug.LogWarning("Crew Service :: Something went wrong with trying to parse crew data");
				}
			}
			else
			{
				Debug.LogWarning("Crew Service :: UpdateCrewMember :: Couldnt Find crew member model for crew :: " + shortCode);
			}
		}

		public Dictionary<string, CrewMemberModel> GetCrew()
		{
			return crew;
		}

		public CrewMemberModel[] GetCrewList()
		{
			return crewList;
		}

		public CrewMemberModel GetCrewMember(CrewMemberType member)
		{
			// A type with no id, such as None, becomes an empty key and so normally yields null.
			return GetCrewMember(GetMemberIDFromMember(member));
		}

		public CrewMemberModel GetCrewMember(string memberID)
		{
			if (crew.ContainsKey(memberID))
			{
				return crew[memberID];
			}
			else
			{
				return null;
			}
		}

		public void StartMission(CrewMemberType member, CrewMemberMissionModel mission, MissionStart callback)
		{
			UnityEngine.Debug.Log("CrewService.StartMission of type: " + mission.GetType());
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("CREW_ID", GetMemberIDFromMember(member));
			data.Add("SHORT_CODE", mission.shortCode);
			ServiceHelper.SendEventData("MISSION_START", data, (bool success, GameSparks.Api.Responses.LogEventResponse response) =>
			{
				if (success)
				{
					UnityEngine.Debug.Log("CrewService.StartMission id: " + mission.shortCode + " was successful with response: " + response.JSONString);

					CrewMemberModel memberObj = CrewMemberFactory(response.ScriptData.GetGSData("crewMember"));
					// CrewMemberFactory has already refreshed the stored model when one exists;
					// UpdateCrewMember then stores it, rebuilds the array and notifies listeners.
					UpdateCrewMember(memberObj);

					// The timer key is the member's shortCode plus "Mission", e.g. "lootMission".
					// Its ETA comes from the missions entry that matches the started mission's
					// shortCode.
					string shortCode = response.ScriptData.GetGSData("crewMember").GetString("shortCode") + "Mission";
					Services.TimerService.UpdateTimer(shortCode, response.ScriptData.GetGSData("crewMember").GetGSData("missions").GetGSData(mission.shortCode).GetGSData("ETA"));

					AnalyticsManager.ItemSpent(AcquisitionType.Soft, mission.memberID + "Mission", mission.cost, mission.shortCode, null, null, null, null);
				}

				// The callback also runs on failure, receiving false.
				if (callback != null)
				{
					callback(success);
				}
			});
		}

		public void PayToSkipMission(CrewMemberType member, int price, MissionSkip callback)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("CREW_ID", GetMemberIDFromMember(member));
			ServiceHelper.SendEventData("MISSION_SKIP", data, (bool success, GameSparks.Api.Responses.LogEventResponse response) =>
			{
				string message = string.Empty;

				if (success)
				{
					// success only means the request went through; the server's own outcome is
					// read from ScriptData, and a refused skip reaches the callback only as a
					// non-empty error message.
					bool didSucceed = response.ScriptData.GetBoolean("success").Value;

					if (!didSucceed)
					{
						message = response.ScriptData.GetString("error");
					}

					// Analytics and the shuttle update run whenever the request succeeded,
					// whatever didSucceed says.
					AnalyticsManager.ItemSpent(AcquisitionType.Soft, "missionSkip", price, member.ToString(), null, null, null, null);
					Services.UserService.UpdateUserShuttles(response.ScriptData);
				}

				if (callback != null)
				{
					callback(success, member, message);
				}
			});
		}

		public void ClaimMissionReward(CrewMemberType member, string rewardId, MissionReward callback)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("CREW_ID", GetMemberIDFromMember(member));
			data.Add("REWARD_ID", rewardId);

			ServiceHelper.SendEventData("MISSION_CLAIM", data, (bool success, GameSparks.Api.Responses.LogEventResponse response) =>
			{
				if (success)
				{

					GSData crewGStData = response.ScriptData.GetGSData("member");
					CrewMemberModel mem = CrewMemberFactory(crewGStData);

					// The flag is cleared before UpdateCrewMember raises the update event. The
					// trail ID is marked seen before it is blanked, because blanking it first
					// would pass an empty ID.
					mem.haveNewMissionRewardContent = false;
					UpdateCrewMember(mem);
					Services.HighlightTrailService.SetHaveSeenNotification(mem.trailNewMissionRewardID);
					mem.trailNewMissionRewardID = string.Empty;
				}
				else
				{
					// On failure the server's error text is shown as a warning popup, and the
					// callback still runs.
					PopupManager.Show("ID_POPUP_HEADER_WARNING", response.Errors.GetString("error"), PopupManager.PopupTypes.Warning);
				}
				if (callback != null)
				{
					callback(success);
				}
			});


		}

		public void ReloadCrew(ListCrew callback)
		{
			ServiceHelper.SendEventData("CREW_GETALL", (bool success, GameSparks.Api.Responses.LogEventResponse response) =>
			{
				if (success)
				{
					GSData data = response.ScriptData.GetGSData("crew");
					// Only trainer, loot and, if present, boost are refreshed; energy and vanity
					// keep their local models, and the shortCode overload ignores members not yet
					// in the dictionary.
					UpdateCrewMember(data.GetGSData("trainer"));
					UpdateCrewMember(data.GetGSData("loot"));
					if (data.ContainsKey("boost")) UpdateCrewMember(data.GetGSData("boost"));
				}
				if (callback != null)
				{
					// The callback receives the live dictionary, not a copy.
					callback(crew);
				}
			});
		}

		public void LevelUpCrewMember(CrewMemberType member, MemberLevelUp callback)
		{
		}


		public void HandleMissionComplete(ScriptMessage message)
		{
			GSData crewMemberData = message.Data;
			// An unrecognised shortCode becomes None, whose empty id finds no model, so the
			// handler returns below without changes.
			CrewMemberType crewMemberType = CrewService.GetMemberFromID(crewMemberData.GetGSData("crewMember").GetString("shortCode"));

			GSData trailData = null;
			if (message.Data.ContainsKey("trail")) trailData = message.Data.GetGSData("trail");

			CrewMemberModel oldModel = GetCrewMember(crewMemberType);

			if (oldModel == null)
			{
				return;
			}

			// oldModel is the stored instance itself, and CrewMemberFactory refreshes that same
			// instance when its key is present. For that reason the inventory length is captured
			// before the update, and the read afterwards sees the refreshed data.
			int oldLootRewards = 0;

			if (oldModel.inventory != null)
			{
				oldLootRewards = oldModel.inventory.Length;
				UnityEngine.Debug.Log("memberModel.inventory " + oldModel.inventory.Length);
			}

			UpdateCrewMember(CrewMemberFactory(crewMemberData.GetGSData("crewMember")), trailData);

			int newLootRewards = 0;

			if (oldModel.inventory != null)
			{
				newLootRewards = oldModel.inventory.Length;
				UnityEngine.Debug.Log("memberModel.inventory " + oldModel.inventory.Length);
			}

			CrewEvents.InvokeShuttleReturnEvent();

			CrewScreen crewScreen = UIManager.instance.crewScreen;
			UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.MissionComplete);

			// A notification fires only when the inventory goes from empty to non-empty, e.g. 0
			// then 2, and only if the crew screen is hidden or showing another member. Its text
			// key comes from the upper-cased type name, as in ID_CREW_LOOT_MISSION_RETURN.
			if (oldLootRewards <= 0 && newLootRewards > 0)
			{
				if (!crewScreen.showing || crewScreen.currentlySelectedCrewMember != crewMemberType) NotificationManager.ShowNotification("shuttleReturn", crewMemberType, "ID_CREW_" + crewMemberType.ToString().ToUpper() + "_MISSION_RETURN");
			}
		}

		public void HandleMemberLevelUpAvailable(ScriptMessage message)
		{
			GSData crewMemberData = message.Data;
			CrewMemberType crewMemberType = CrewService.GetMemberFromID(crewMemberData.GetGSData("crewMember").GetString("shortCode"));

			GSData trailData = null;
			if (message.Data.ContainsKey("trail")) trailData = message.Data.GetGSData("trail");

			// Unlike mission completion, this needs no existing model, because the factory creates
			// one if it is absent.
			UpdateCrewMember(CrewMemberFactory(crewMemberData.GetGSData("crewMember")), trailData);

			CrewScreen crewScreen = UIManager.instance.crewScreen;

			if (!crewScreen.showing || crewScreen.currentlySelectedCrewMember != crewMemberType) NotificationManager.ShowNotification("crewLevelUp", crewMemberType, "ID_CREW_" + crewMemberType.ToString().ToUpper() + "_LEVEL_UP_AVAILABLE");
		}


		public void UpdateCrewMember(CrewMemberModel crewMember, GSData trail = null)
		{
			// The key is derived from the model's memberId rather than its shortCode, so a type
			// that maps to no id is stored under an empty key.
			AddCrewMember(GetMemberIDFromMember(crewMember.memberId), crewMember);
			UpdateList();
			// Trail data is applied before the event, so listeners see highlights that match the
			// new model.
			if(trail != null) Services.HighlightTrailService.SetData(trail);
			CrewDataUpdatedEvent();
		}

		public void UnlockCrewMember(string _memberID, GSData rewards)
		{
			UnlockCrewMember(CrewService.GetMemberFromID(_memberID), rewards);
		}

		public void UnlockCrewMember(CrewMemberType memberID, GSData memberData)
		{
			UpdateCrewMember(CrewMemberFactory(memberData));
		}

		public static CrewMemberType GetMemberFromID(string _memberID)
		{
			// Matches the lowercase enum name exactly and case-sensitively: "loot" yields Loot,
			// while "Loot" or an unknown id yields None.
			if (_memberID == CrewMemberType.Andre.ToString().ToLower())
			{
				return CrewMemberType.Andre;
			}

			if (_memberID == CrewMemberType.Trainer.ToString().ToLower())
			{
				return CrewMemberType.Trainer;
			}

			if (_memberID == CrewMemberType.Energy.ToString().ToLower())
			{
				return CrewMemberType.Energy;
			}

			if (_memberID == CrewMemberType.Loot.ToString().ToLower())
			{
				return CrewMemberType.Loot;
			}

			if (_memberID == CrewMemberType.Boost.ToString().ToLower())
			{
				return CrewMemberType.Boost;
			}

			if (_memberID == CrewMemberType.Vanity.ToString().ToLower())
			{
				return CrewMemberType.Vanity;
			}
			return CrewMemberType.None;
		}

		public static Currency GetCurrencyFromMember(CrewMemberType member)
		{
			switch (member)
			{
				case CrewMemberType.Trainer:
					return Currency.TrainerTokens;
				case CrewMemberType.Energy:
					return Currency.EnergyTokens;
				case CrewMemberType.Loot:
					return Currency.LootTokens;
				case CrewMemberType.Boost:
					return Currency.SponsorTokens;
				case CrewMemberType.Vanity:
					return Currency.VanityTokens;
				// Andre and None have no token currency, so they log an error and fall back to
				// TrainerTokens.
				default:
					UnityEngine.Debug.LogError("Couldnt' get currency");
					return Currency.TrainerTokens;// otherwise the compiler moans
			}
		}

		/// <summary>
		/// Inverse of GetMemberFromID for the named members; None or any other value gives an empty
		/// string.
		/// </summary>
		public static string GetMemberIDFromMember(CrewMemberType _member)
		{
			if (_member == CrewMemberType.Andre)
			{
				return "andre";
			}

			if (_member == CrewMemberType.Trainer)
			{
				return "trainer";
			}

			if (_member == CrewMemberType.Energy)
			{
				return "energy";
			}

			if (_member == CrewMemberType.Loot)
			{
				return "loot";
			}

			if (_member == CrewMemberType.Boost)
			{
				return "boost";
			}

			if (_member == CrewMemberType.Vanity)
			{
				return "vanity";
			}
			return string.Empty;
		}


		/// <summary>
		/// Mutates and returns the stored instance when its shortCode is already known, so every
		/// holder of that reference sees the new data; otherwise it returns a new model that is not
		/// yet stored.
		/// </summary>
		CrewMemberModel CrewMemberFactory(GSData data)
		{
			string _shortcode = data.GetString("shortCode");
			if (crew.ContainsKey(_shortcode))
			{
				crew[_shortcode].SetGsData(data);
				return crew[_shortcode];
			}
			else
			{
				return new CrewMemberModel(data.GetString("shortCode"), data);
			}
		}

		public BoosterDataModel BoosterDataModel
		{
			get
			{
				// Created on first access and then reused.
				if (boosterData == null)
				{
					boosterData = new BoosterDataModel();
				}

				return boosterData;
			}
		}

		public bool haveNewContent
		{
			get
			{
				// Reads the array, so UpdateList must have run at least once; returns true as soon
				// as any member reports new content.
				int count = crewList.Length;
				for (int i = 0; i < count; i++)
				{
					if (crewList[i].haveNewContent)
					{
						return true;
					}
				}
				return false;
			}
		}

	}
}
