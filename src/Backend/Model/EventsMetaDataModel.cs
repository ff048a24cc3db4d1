/*
 * Turns event definitions delivered as GameSparks GSData into a tree of plain model objects and
 * answers lookups on them. EventsMetaDataModel.SetData builds one EventData per entry. Each
 * EventData.SetData reads only the keys that are present and hands nested blocks to TrackData,
 * EntryFee, EnvironmentData, ProgressionRewards and LeaderBoardRewards. It also calls the static
 * factories GamePlaySettings.GetSettings and RequirementBase.GetRequirement, which pick a subclass
 * from a "type" string. Settings and requirements turn themselves into localized UI text through
 * virtual methods, and requirement states read the live user level and store inventory from
 * Services each time they are evaluated. StartEvent and EndEvent flip an event's state flags and
 * notify Services.EventsService.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using System.Text;
using System;
using DG.Tweening;

namespace Backend.Model
{
	//META DATA VERSION
	public class EventsMetaDataModel
	{
		/// <summary>
		/// Holds one EventData per entry of the last SetData call, in input order, so a position
		/// here matches the position in the server list.
		/// </summary>
		public List<EventData> events = new List<EventData>();

		//GAMESPARKS META
		//Amount of ACTIVE events
		public int activeEventCount = -1;
		//ID of the ACTIVE timer that expires first
		public string shortestActiveTimerId = string.Empty;

		public EventsMetaDataModel()
		{
		}

		/// <summary>
		/// Rebuilds the event list from the given entries. Each EventData constructor runs its own
		/// SetData, which can also register the event with Services.EventsService.Progression.
		/// </summary>
		public void SetData(List<GSData> data)
		{
			// Emptying the list first means every event is built fresh from data[i], and events
			// ends with exactly data.Count entries.
			events.Clear();

			for(int i = 0; i < data.Count; i++)
			{
				if(i < events.Count && events[i] != null)
				{
					events[i].SetData(data[i]);
				}
				else
				{
					events.Add(new EventData(data[i]));
				}
			}
		}

		/// <summary>
		/// Returns the list position of the first event whose id matches. A null or empty id yields
		/// 0, and so does an id with no match, which is the same value returned for the first
		/// event.
		/// </summary>
		public int GetEventIdxFromId(string id)
		{
			if(string.IsNullOrEmpty(id))
			{
				return 0;
			}

			foreach(EventData evtData in events)
			{
				if(evtData.id == id)
				{
					// IndexOf scans from the start again and compares by reference, so it returns
					// the position of this first matching element.
					return events.IndexOf(evtData);
				}
			}

			return 0;
		}

		/// <summary>
		/// Linear search that returns the first event with an equal id. It returns null for a null
		/// or empty id and when nothing matches, and StartEvent and EndEvent depend on that null.
		/// </summary>
		public EventData GetEventById(string id)
		{
			if(string.IsNullOrEmpty(id))
			{
				return null;
			}

			foreach(EventData evtData in events)
			{
				if(evtData.id == id)
				{
					return evtData;
				}
			}

			return null;
		}

		/// <summary>
		/// Marks the event as running. An unknown id changes nothing and sends no notification.
		/// </summary>
		public void StartEvent(string eventId)
		{
			EventData evt = GetEventById(eventId);

			if(evt != null)
			{
				evt.active = true;
				evt.ended = false;
				// The notification comes after both flags are written, so anything reacting to it
				// sees the new state.
				Services.EventsService.EventUpdated(eventId);
			}
			
		}

		/// <summary>
		/// Reverse of StartEvent: it clears active, sets ended and notifies, and it does nothing
		/// for an unknown id.
		/// </summary>
		public void EndEvent(string eventId)
		{
			EventData evt = GetEventById(eventId);

			if(evt != null)
			{
				evt.active = false;
				evt.ended = true;
				Services.EventsService.EventUpdated(eventId);
			}
		}
		

		//EVENT SPECIFIC
		public class EventData
		{
			//EVENT IDENTIFICATION
			public string id;
			public string key;

			//DISPLAY
			public string title;
			public string description;
			public string imageId;
			public bool containsColor;
			/// <summary>
			/// Holds a parsed value only when containsColor is true. Otherwise it keeps whatever
			/// value it had before.
			/// </summary>
			public Color color;

			public bool containsCardColor;
			public Color cardColor;
			/// <summary>
			/// Read only when "cardColor" exists. In that case it falls back to white when
			/// "cardGlowColor" is absent.
			/// </summary>
			public Color cardGlowColor;

			//STATE
			public bool active = true;
			public bool ended;

			//ENTRYFEE
			public List<EntryFee> entryFees = new List<EntryFee>();

			//GAMEPLAY SETTINGS
			public TrackData trackData;
			public List<GamePlaySettings> gamePlaySettings = new List<GamePlaySettings>();
			public List<RequirementBase> requirements = new List<RequirementBase>();

			//PROGRESSION REWARDS
			public ProgressionRewards progressionRewards;
			
			//LEADERBOARD REWARDS
			public LeaderBoardRewards leaderboardRewards;

			//ENVIRONMENT
			public EnvironmentData environmentData;

			//LEADERBOARD SETTINGS
			public string leaderboardShortCode;
			public string leaderboardTrackerKey;

			/// <summary>
			/// Maps a GPSettingsTypes name, such as "Skill", to that entry's position in
			/// gamePlaySettings, so GetGamePlaySettingsOfType can find a setting without scanning
			/// the list.
			/// </summary>
			private Dictionary<string, int> gamePlaySettingsMap = new Dictionary<string, int>();

			public EventData()
			{
			}

			/// <summary>
			/// Builds the event and fills it in one step, so it has the same side effects as
			/// SetData, including the progression registration.
			/// </summary>
			public EventData(GSData data)
			{
				SetData(data);
			}

			/// <summary>
			/// Updates fields only for the keys present in data, so calling it again with partial
			/// data leaves the other fields as they were. Nested objects are reused when they
			/// already exist and created otherwise.
			/// </summary>
			public void SetData(GSData data)
			{
				if(data.ContainsKey("_id"))
				{
					// The id is not a flat string; it is read from the "$oid" field of the nested
					// "_id" object.
					id = data.GetGSData("_id").GetString("$oid");
				}

				if(data.ContainsKey("name"))
				{
					key = data.GetString("name");
				}

				if(data.ContainsKey("title"))
				{
					title = data.GetString("title");
				}

				if(data.ContainsKey("desc"))
				{
					description = data.GetString("desc");
				}

				if(data.ContainsKey("image"))
				{
					imageId = data.GetString("image");
				}

				if(data.ContainsKey("color"))
				{
					containsColor = true;
					// The hex string is converted through ColorUtil, and containsColor records
					// that the value is valid.
					color = ColorUtil.HexToColor(data.GetString("color"));
				}
				else
				{
					containsColor = false;
				}

				if(data.ContainsKey("cardColor"))
				{
					containsCardColor = true;

					cardColor = ColorUtil.HexToColor(data.GetString("cardColor"));

					// The glow color belongs to the card color block and is considered only when
					// "cardColor" is present.
					if(data.ContainsKey("cardGlowColor"))
					{
						cardGlowColor = ColorUtil.HexToColor(data.GetString("cardGlowColor"));
					}
					else
					{
						cardGlowColor = Color.white;
					}
				}
				else
				{
					containsCardColor = false;
				}

				if(data.ContainsKey("active"))
				{
					// GetBoolean returns a nullable bool, and .Value reads it. The ContainsKey
					// check runs before that read.
					active = data.GetBoolean("active").Value;
				}

				if(data.ContainsKey("ended"))
				{
					ended = data.GetBoolean("ended").Value;
				}


				//ENTRYFEES
				if(data.ContainsKey("entryFee"))
				{
					List<GSData> entryFeeData = data.GetGSDataList("entryFee");

					// Fees are matched by position. An existing EntryFee at index i is updated in
					// place, and any further entries are appended.
					for(int i = 0; i < entryFeeData.Count; i++)
					{
						if(i < entryFees.Count && entryFees[i] != null)
						{
							entryFees[i].SetData(entryFeeData[i]);
						}
						else
						{
							entryFees.Add(new EntryFee(entryFeeData[i]));
						}
					}
				}



				if(data.ContainsKey("environment"))
				{
					GSData envData = data.GetGSData("environment");

					// The environment object is created once and then updated in place, so other
					// code holding a reference to it sees the new key.
					if(environmentData == null)
					{
						environmentData = new EnvironmentData(envData);
					}
					else
					{
						environmentData.SetData(envData);
					}
				}

				if(data.ContainsKey("raceTrack"))
				{
					if(trackData == null)
					{
						trackData = new TrackData(data.GetGSData("raceTrack"));
					}
					else
					{
						trackData.SetData(data.GetGSData("raceTrack"));
					}
				}

				//GAMEPLAY SETTINGS
				if(data.ContainsKey("gameplaySettings"))
				{
					List<GSData> gamePlaySettingsData = data.GetGSDataList("gameplaySettings");

					// Settings are rebuilt completely on every update, unlike entry fees, which
					// are merged by position.
					gamePlaySettings.Clear();

					// index counts only the settings that were accepted, so it stays equal to each
					// setting's position in gamePlaySettings. With input [opponents, unknown,
					// skill], the list becomes [Opponents, Skill] and the map holds Opponents→0
					// and Skill→1.
					int index = 0;
					foreach(GSData settingsData in gamePlaySettingsData)
					{
						// GetSettings returns null for unknown types; those entries are skipped.
						GamePlaySettings gps = GamePlaySettings.GetSettings(settingsData);

						if(gps == null)
						{
							continue;
						}

						gamePlaySettings.Add(gps);

						// When two settings share a type, the later one overwrites the map entry,
						// so lookups return the last one while both stay in the list.
						if(gamePlaySettingsMap.ContainsKey(gps.type.ToString()))
						{
							gamePlaySettingsMap[gps.type.ToString()] = index;
						}
						else
						{
							gamePlaySettingsMap.Add(gps.type.ToString(), index);
						}

						index++;
					}
				}



				//REQUIREMENTS
				if(data.ContainsKey("playerRequirements"))
				{
					List<GSData> requirementsData = data.GetGSDataList("playerRequirements");

					// The list is cleared only when the key is present, so an update without
					// "playerRequirements" keeps the earlier requirements.
					requirements.Clear();

					foreach(GSData requirementData in requirementsData)
					{
						// Unknown requirement types come back as null and are skipped.
						RequirementBase req = RequirementBase.GetRequirement(requirementData);

						if(req == null)
						{
							continue;
						}

						requirements.Add(req);
					}
				}
				//otherwise THE PLAYER HAS NO REQUIREMENTS AND IS VIABLE TO PLAY THIS EVENT



				//PROGRESSION REWARDS
				if(data.ContainsKey("playerProgression"))
				{
					if(progressionRewards == null)
					{
						progressionRewards = new ProgressionRewards(data.GetGSData("playerProgression"));
					}
					else
					{
						progressionRewards.SetData(data.GetGSData("playerProgression"));
					}
				}

				//LEADERBOARD REWARDS
				if(data.ContainsKey("leaderboardRewards"))
				{
					if(leaderboardRewards == null)
					{
						// "leaderboardRewards" is a list of rank brackets rather than a single
						// object, so it is parsed through the list-based constructor or SetData.
						leaderboardRewards = new LeaderBoardRewards(data.GetGSDataList("leaderboardRewards"));
					}
					else
					{
						leaderboardRewards.SetData(data.GetGSDataList("leaderboardRewards"));
					}
				}

				// This block runs after the rewards list is parsed. It fills in key and descKey on
				// the same LeaderBoardRewards object, and creates an empty one when no rewards
				// were sent so those fields still have a place to live.
				if(data.ContainsKey("leaderboardSettings"))
				{
					GSData leaderboardData = data.GetGSData("leaderboardSettings");

					if(leaderboardRewards == null)
					{
						leaderboardRewards = new LeaderBoardRewards();
					}

					leaderboardRewards.key = leaderboardData.GetString("trackerType");
					leaderboardRewards.descKey = leaderboardData.GetString("descKey");
					leaderboardShortCode = leaderboardData.GetString("shortCode");
					leaderboardTrackerKey = leaderboardData.GetString("trackerKey");
				}


				// Registration runs last so the progression service receives a fully populated
				// event. It is skipped when the service already knows this id, so later updates do
				// not register the event again.
				if(!Services.EventsService.Progression.ContainsId(id))
				{
					Services.EventsService.Progression.SetData(this);
				}
			}

			/// <summary>
			/// Looks the type up by its enum name in gamePlaySettingsMap. It returns null when the
			/// event defines no setting of that type; for example, asking for Skill on an event
			/// that has only Opponents settings returns null.
			/// </summary>
			public GamePlaySettings GetGamePlaySettingsOfType(GamePlaySettings.GPSettingsTypes type)
			{
				if(gamePlaySettingsMap.ContainsKey(type.ToString()))
				{
					return gamePlaySettings[gamePlaySettingsMap[type.ToString()]];
				}

				return null;
			}
		}

		public class EntryFee
		{
			/// <summary>
			/// The currency is resolved from the "type" string by ServiceHelper.GetCurrency.
			/// </summary>
			public Currency type;
			public int amount;

			public EntryFee()
			{
			}

			public EntryFee(GSData data)
			{
				SetData(data);
			}

			public void SetData(GSData data)
			{
				if(data.ContainsKey("type"))
				{
					type = ServiceHelper.GetCurrency(data.GetString("type"));
				}

				if(data.ContainsKey("amount"))
				{
					// GetInt returns a nullable number, which is cast to int after the ContainsKey
					// check.
					amount = (int)data.GetInt("amount");
				}
			}
		}

		public class EnvironmentData
		{
			public string key;

			public EnvironmentData()
			{
			}

			public EnvironmentData(GSData data)
			{
				SetData(data);
			}

			public void SetData(GSData data)
			{
				if(data.ContainsKey("key"))
				{
					key = data.GetString("key");
				}
			}
		}

		//EVENT TRACK
		public class TrackData
		{
			/// <summary>
			/// Holds the arena identifier for the Default mode, and the same applies to level.
			/// These ids become parts of localization keys in the Get*String methods.
			/// </summary>
			public string arena;
			public string level;
			public Service.CareerService.Tier tier;
			public int bonusMultiplier;

			/// <summary>
			/// Each of arena, level and tier has its own mode. A mode other than Default replaces
			/// the concrete value with generic text when the track is shown.
			/// </summary>
			public trackDataMode arenaMode = trackDataMode.Default;
			public trackDataMode levelMode = trackDataMode.Default;
			public trackDataMode tierMode = trackDataMode.Default;

			public enum trackDataMode
			{
				Default,
				Random,
				PlayList
			}

			public TrackData()
			{
			}

			public TrackData(GSData data)
			{
				SetData(data);
			}

			/// <summary>
			/// arena, level and tier each arrive as an object holding an "id" and a "mode". The
			/// mode string is mapped through Getmode.
			/// </summary>
			public void SetData(GSData data)
			{
				if(data.ContainsKey("arena"))
				{
					arena = data.GetGSData("arena").GetString("id");
					arenaMode = Getmode(data.GetGSData("arena").GetString("mode"));
				}

				if(data.ContainsKey("level"))
				{
					level = data.GetGSData("level").GetString("id");
					levelMode = Getmode(data.GetGSData("level").GetString("mode"));
				}

				if(data.ContainsKey("tier"))
				{
					//LEAGUE IDX
					tier = Service.CareerService.GetTier((int)data.GetGSData("tier").GetInt("id"));
					tierMode =  Getmode(data.GetGSData("tier").GetString("mode"));
				}

				if(data.ContainsKey("bonusMultiplier"))
				{
					// bonusMultiplier is read only when its key exists and otherwise keeps its
					// earlier value, 0 on a new object.
					bonusMultiplier = (int)data.GetInt("bonusMultiplier");
				}
			}

			/// <summary>
			/// In Default mode the arena id becomes part of a key; for example, arena "desert"
			/// looks up "ID_DESERT_NAME". Random and PlayList insert shared text instead. The
			/// result is wrapped in the arena info string.
			/// </summary>
			public string GetArenaString()
			{
				switch (arenaMode)
				{
				// The default label shares the Default branch, so an out-of-range enum value still
				// produces a string.
				default:
				case trackDataMode.Default:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_ARENA", Localization.GetLocalizedString("ID_" + arena.ToUpper() + "_NAME"));
                        
				case trackDataMode.Random:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_ARENA", Localization.GetLocalizedString("ID_EVENTS_INFO_CON_RANDOM"));
                        
				case trackDataMode.PlayList:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_ARENA", Localization.GetLocalizedString("ID_EVENTS_INFO_CON_PLAYLIST"));
				}
			}

			/// <summary>
			/// Same pattern as GetArenaString, applied to the level id and the level info key.
			/// </summary>
			public string GetLevelString()
			{
				switch (levelMode)
				{
				default:
				case trackDataMode.Default:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_LEVEL", Localization.GetLocalizedString("ID_" + level.ToUpper() + "_NAME"));
                        
				case trackDataMode.Random:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_LEVEL", Localization.GetLocalizedString("ID_EVENTS_INFO_CON_RANDOM"));
                        
				case trackDataMode.PlayList:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_LEVEL", Localization.GetLocalizedString("ID_EVENTS_INFO_CON_PLAYLIST"));
				}
			}

			/// <summary>
			/// In Default mode the tier enum name is upper-cased into
			/// "ID_LEAGUE_&lt;NAME&gt;_HEADER" before it is wrapped in the tier info string.
			/// </summary>
			public string GetTierString()
			{
				switch (tierMode)
				{
				default:
				case trackDataMode.Default:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_TIER", Localization.GetLocalizedString("ID_LEAGUE_" + tier.ToString().ToUpper() + "_HEADER"));
                        
				case trackDataMode.Random:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_TIER", Localization.GetLocalizedString("ID_EVENTS_INFO_CON_RANDOM"));
                        
				case trackDataMode.PlayList:
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_TIER", Localization.GetLocalizedString("ID_EVENTS_INFO_CON_PLAYLIST"));
				}
			}

			/// <summary>
			/// The match is exact and case-sensitive ("playList" uses a capital L). Any other
			/// string, including null, maps to Default.
			/// </summary>
			private trackDataMode Getmode(string mode)
			{
				switch(mode)
				{
				case "default":
					return trackDataMode.Default;

				case "random":
					return trackDataMode.Random;

				case "playList":
					return trackDataMode.PlayList;
				}

				return trackDataMode.Default;
			}
		}


		//GAMEPLAY
		public class GamePlaySettings
		{
			/// <summary>
			/// Only the subclass constructors set this field. A GamePlaySettings built directly
			/// keeps None.
			/// </summary>
			public GPSettingsTypes type;
			public string sid;
			public string key;

			public enum GPSettingsTypes
			{
				None,
				Opponents,
				Skill,
				Control,
				OneTryModifier,
				InstantChargeModifier,
				OneCrashModifier,
				CountDownModifier,
				PickupModifier
			}

			public GamePlaySettings()
			{
			}

			/// <summary>
			/// Subclass constructors chain to this one, so sid and key are already filled in when
			/// their bodies run. SkillSettings and ControllSettings depend on that order because
			/// they switch on key.
			/// </summary>
			public GamePlaySettings(GSData data)
			{
				if(data.ContainsKey("sid"))
				{
					sid = data.GetString("sid");
				}

				if(data.ContainsKey("key"))
				{
					key = data.GetString("key");
				}
			}

			/// <summary>
			/// The base returns an empty string. UI code can call this on any setting, and
			/// subclasses without text, such as PickupModifierSettings, show nothing.
			/// </summary>
			public virtual string GetInfoDescription()
			{
				return string.Empty;
			}

			/// <summary>
			/// Picks a subclass from the "type" string. A "modifier" entry is further dispatched on
			/// its "key". A missing type, an unmatched type or an unmatched modifier key all give
			/// null.
			/// </summary>
			public static GamePlaySettings GetSettings(GSData data)
			{
				if(data.ContainsKey("type"))
				{
					string typeKey = data.GetString("type");

					switch(typeKey)
					{
					case "opponents":
						{
							return new OpponentSettings(data);
						}

					case "skill":
						{
							return new SkillSettings(data);
						}

					case "control":
						{
							return new ControllSettings(data);
						}

					case "modifier":
						{
							// Modifiers are all stored under the single type "modifier", so the
							// "key" field decides which concrete class is built.
							string modifierKey = data.GetString("key");

							switch(modifierKey)
							{
							case "oneTryOnly":
								{
									return new OneTryModifierSettings(data);
								}

							case "instantCharge":
								{
									return new InstantChargeModifierSettings(data);
								}

							case "endOnCrash":
								{
									return new OneCrashModifierSettings(data);
								}

							case "countdown":
								{
									return new CountdownModifierSettings(data);
								}

							case "pickups":
								{
									return new PickupModifierSettings(data);
								}
							}
							break;
						}
					}
				}
				return null;
			}

		}

		public class OpponentSettings : GamePlaySettings
		{
			/// <summary>
			/// Used when the data has no "value". In that case the description reads 5 players.
			/// </summary>
			public int opponentCount = 4;

			public OpponentSettings()
			{
				type = GPSettingsTypes.Opponents;
			}

			public OpponentSettings(GSData data) : base(data)
			{
				type = GPSettingsTypes.Opponents;

				if(data.ContainsKey("value"))
				{
					opponentCount = (int)data.GetInt("value");
				}
			}

			public override string GetInfoDescription()
			{
				// The player count includes the local player: 4 opponents gives 1 + 4 = 5.
				return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_PLAYERS_NUM", 1 + opponentCount);
			}
		}

		public class SkillSettings : GamePlaySettings
		{
			public enum SkillType
			{
				None,
				KickForce,
				RecoverySpeed,
				PickupMagnet
			}

			public SkillType skillType = SkillType.None;
			/// <summary>
			/// Stays -1 when "value" is missing, and that -1 is then passed into the description
			/// text.
			/// </summary>
			public int skillValue = -1;

			public SkillSettings()
			{
				type = GPSettingsTypes.Skill;
			}

			public SkillSettings(GSData data) : base(data)
			{
				type = GPSettingsTypes.Skill;	

				// key was set by the base constructor. Any key other than the three listed maps to
				// SkillType.None, which gives an empty description.
				switch(key)
				{
				case "kickForce":
					{
						skillType = SkillType.KickForce;
						break;
					}

				case "recoverySpeed":
					{
						skillType = SkillType.RecoverySpeed;
						break;
					}

				case "pickupMagnet":
					{
						skillType = SkillType.PickupMagnet;
						break;
					}

				default:
					{
						skillType = SkillType.None;
						break;
					}
				}

				if(data.ContainsKey("value"))
				{
					skillValue = (int)data.GetInt("value");
				}
			}

			/// <summary>
			/// Chooses a localization key from the skill type and formats it with skillValue. None
			/// and unknown types return an empty string.
			/// </summary>
			public override string GetInfoDescription()
			{
				string locKey = string.Empty;
				switch(skillType)
				{
				default:
				{
					locKey = string.Empty;
					break;
				}
				case SkillType.None:
					{
						locKey = string.Empty;
						break;
					}

				case SkillType.KickForce:
					{
						locKey = "ID_EVENTS_INFO_CON_KICKFORCE";
						break;
					}

				case SkillType.RecoverySpeed:
					{
						locKey = "ID_EVENTS_INFO_CON_RECOVERYSPEED";
						break;
					}

				case SkillType.PickupMagnet:
					{
						locKey = "ID_EVENTS_INFO_CON_PICKUPMAGNET";
						break;
					}
				}

				if(!string.IsNullOrEmpty(locKey))
				{
					return Localization.GetLocalizedString(locKey, skillValue);
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public class ControllSettings : GamePlaySettings
		{
			public bool freeAim = false;

			public ControllSettings()
			{
				type = GPSettingsTypes.Control;
			}

			public ControllSettings(GSData data) : base(data)
			{
				type = GPSettingsTypes.Control;

				// Only the exact key "freeAim" turns the flag on. Any other control key leaves it
				// off, and the description is then empty.
				if(key == "freeAim")
				{
					freeAim = true;
				}
				else
				{
					freeAim = false;
				}
			}

			public override string GetInfoDescription()
			{
				if(freeAim)
				{
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_FREE_AIM");
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public class OneTryModifierSettings : GamePlaySettings
		{
			/// <summary>
			/// Defaults to true, so a one-try modifier sent without "value" is still active.
			/// </summary>
			public bool value = true;

			public OneTryModifierSettings()
			{
				type = GPSettingsTypes.OneTryModifier;
			}

			public OneTryModifierSettings(GSData data) : base(data)
			{
				type = GPSettingsTypes.OneTryModifier;

				if(data.ContainsKey("value"))
				{
					// The nullable bool from GetBoolean is cast after the key check.
					value = (bool)data.GetBoolean("value");
				}
			}

			public override string GetInfoDescription()
			{
				if(value)
				{
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_ONE_TRY");
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public class InstantChargeModifierSettings : GamePlaySettings
		{
			public bool value = true;

			public InstantChargeModifierSettings()
			{
				type = GPSettingsTypes.InstantChargeModifier;
			}

			public InstantChargeModifierSettings(GSData data) : base(data)
			{
				type = GPSettingsTypes.InstantChargeModifier;

				if(data.ContainsKey("value"))
				{
					value = (bool)data.GetBoolean("value");
				}
			}

			public override string GetInfoDescription()
			{
				if(value)
				{
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_INSTANT_CHARGE");
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public class OneCrashModifierSettings : GamePlaySettings
		{
			public bool value = true;

			public OneCrashModifierSettings()
			{
				type = GPSettingsTypes.OneCrashModifier;
			}

			public OneCrashModifierSettings(GSData data) : base(data)
			{
				type = GPSettingsTypes.OneCrashModifier;

				if(data.ContainsKey("value"))
				{
					value = (bool)data.GetBoolean("value");
				}
			}

			public override string GetInfoDescription()
			{
				if(value)
				{
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_CRASH_ENDS_RACE");
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public class CountdownModifierSettings : GamePlaySettings
		{
			public int value = 0;

			public CountdownModifierSettings()
			{
				type = GPSettingsTypes.CountDownModifier;
			}

			public CountdownModifierSettings(GSData data) : base(data)
			{
				type = GPSettingsTypes.CountDownModifier;

				if(data.ContainsKey("value"))
				{
					value = (int)data.GetInt("value");
				}
			}

			public override string GetInfoDescription()
			{
				// Only a positive countdown is described. A value of 0, the default, or a negative
				// value shows nothing.
				if(value > 0)
				{
					return Localization.GetLocalizedString("ID_EVENTS_INFO_CON_COUNTDOWN", value);
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Has no GetInfoDescription override, so it uses the empty base description.
		/// </summary>
		public class PickupModifierSettings : GamePlaySettings
		{
			public string pickupType;

			public int smallModifier;
			public int largeModifier;

			public PickupModifierSettings()
			{
				type = GPSettingsTypes.PickupModifier;
			}

			public PickupModifierSettings(GSData data) : base(data)
			{
				type = GPSettingsTypes.PickupModifier;

				// "value" is a nested object holding the pickup type and the small and large
				// modifier numbers.
				if(data.ContainsKey("value"))
				{
					GSData pickupData = data.GetGSData("value");

					pickupType = pickupData.GetString("type");
					smallModifier = (int)pickupData.GetInt("small");
					largeModifier = (int)pickupData.GetInt("large");
				}
			}
		}

		public class RequirementBase
		{
			public enum Types
			{
				None,
				PlayerLevel,
				PlayerSkill,
				PlayerEquipment
			}

			/// <summary>
			/// ReqAdjusted is the in-between state: CustomizationRequirement uses it when the item
			/// is owned but not equipped.
			/// </summary>
			public enum RequirementState
			{
				None,
				ReqMet,
				ReqAdjusted,
				ReqNotMet
			}

			public Types type;
			public string key = string.Empty;



			public RequirementBase()
			{
			}

			public RequirementBase(GSData data)
			{
				if(data.ContainsKey("key"))
				{
					key = data.GetString("key");
				}
			}

			/// <summary>
			/// The base counts as not met, and subclasses decide by comparing requirementState with
			/// ReqMet.
			/// </summary>
			public virtual bool IsRequirementMet()
			{
				return false;
			}

			public virtual string GetLocalizedRequirement()
			{
				return string.Empty;
			}

			/// <summary>
			/// Computed on every read with no caching, so the result follows the player's current
			/// state.
			/// </summary>
			public virtual RequirementState requirementState
			{
				get
				{
					return RequirementState.None;
				}
			}

			/// <summary>
			/// Picks a requirement subclass from the "type" string, and EventData skips null
			/// results. "playerEquipment" maps to CustomizationRequirement.
			/// </summary>
			public static RequirementBase GetRequirement(GSData data)
			{
				if(data.ContainsKey("type"))
				{
					string typeKey = data.GetString("type");

					switch(typeKey)
					{
					case "playerLevel":
						{
							return new PlayerLevelRequirement(data);
						}

					case "playerSkill":
						{
							return new PlayerSkillRequirement(data);
						}

					case "playerEquipment":
						{
							return new CustomizationRequirement(data);
						}
					}
					return null;
				}

				return null;
			}
		}

		public class PlayerLevelRequirement : RequirementBase
		{
			/// <summary>
			/// -1 marks a bound as not set. requirementState ignores any negative bound.
			/// </summary>
			public int min = -1;
			public int max = -1;

			public PlayerLevelRequirement()
			{
				type = Types.PlayerLevel;
			}

			public PlayerLevelRequirement(GSData data) : base(data)
			{
				type = Types.PlayerLevel;

				if(data.ContainsKey("value"))
				{
					GSData valueData = data.GetGSData("value");

					if(valueData.ContainsKey("min"))
					{
						min = (int)valueData.GetInt("min");
					}
					else
					{
						min = -1;
					}

					if(valueData.ContainsKey("max"))
					{
						max = (int)valueData.GetInt("max");
					}
					else
					{
						max = -1;
					}
				}
				else
				{
					Debug.LogWarning("Level Requirement did not contain value");
				}
			}

			public override RequirementState requirementState
			{
				get
				{
					// Reads the user's current level on each access, so the state changes as soon
					// as the level changes.
					int playerLevel = Services.UserService.User.stats.level;

					// Passes only if every set bound holds: with min 5 and max 10, levels 3 and 20
					// both fail. A bound of -1 is skipped, so with neither bound set the
					// requirement is never met.
					if(
						(min >= 0 || max >= 0) &&
						(min < 0 || playerLevel >= min) &&
						(max < 0 || playerLevel <= max)
					)
					{
						return RequirementState.ReqMet;
					}
					else
					{
						return RequirementState.ReqNotMet;
					}
				}
			}

			public override bool IsRequirementMet()
			{
				return requirementState == RequirementState.ReqMet;
			}

			/// <summary>
			/// Builds a key such as "ID_EVENTS_INFO_REQ_PLAYER_LEVEL_MIN_NOT_MET" and fills it with
			/// the bound and the player's level.
			/// </summary>
			public override string GetLocalizedRequirement()
			{
				int playerLevel = Services.UserService.User.stats.level;

				// The minimum is preferred when it is set. With min -1 and max 10, the text uses
				// "MAX" and 10; with min 5 and max 10, it uses "MIN" and 5.
				int reqKey = (min < 0 ? max : min);

				string minMax = (min < 0 ? "MAX" : "MIN");
				// The key suffix follows IsRequirementMet, so it also reflects the bound
				// rule used in requirementState.
				string evalState = (IsRequirementMet() ? "_MET" : "_NOT_MET");

				return Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_PLAYER_LEVEL_" + minMax + evalState, reqKey, playerLevel);
			}
		}


		public class PlayerSkillRequirement : RequirementBase
		{
			public int min = -1;
			public int max = -1;

			public PlayerSkillRequirement()
			{
				type = Types.PlayerSkill;
			}

			public PlayerSkillRequirement(GSData data) : base(data)
			{
				type = Types.PlayerSkill;

				if(data.ContainsKey("value"))
				{
					GSData valueData = data.GetGSData("value");

					if(valueData.ContainsKey("min"))
					{
						min = (int)valueData.GetInt("min");
					}
					else
					{
						min = -1;
					}

					if(valueData.ContainsKey("max"))
					{
						max = (int)valueData.GetInt("max");
					}
					else
					{
						max = -1;
					}
				}
				else
				{
					Debug.LogWarning("Skill Requirement did not contain value");
				}
			}

			/// <summary>
			/// Always reports met, so min and max have no effect on whether an event can be
			/// entered. With no override of GetLocalizedRequirement, its text is empty.
			/// </summary>
			public override RequirementState requirementState
			{
				get
				{
					return RequirementState.ReqMet;
				}
			}

			public override bool IsRequirementMet()
			{
				return requirementState == RequirementState.ReqMet;
			}
		}




		public class CustomizationRequirement : RequirementBase
		{
			/// <summary>
			/// For item keys ("suit", "ball", …) this is compared with an item's shortCode. For
			/// "…Type" keys it is compared with an item's category.
			/// </summary>
			public string shortCode = string.Empty;

			public CustomizationRequirement()
			{
				type = Types.PlayerEquipment;
			}

			public CustomizationRequirement(GSData data) : base(data)
			{
				type = Types.PlayerEquipment;

				if(data.ContainsKey("value"))
				{
					GSData valueData = data.GetGSData("value");

					if(valueData.ContainsKey("shortCode"))
					{
						shortCode = valueData.GetString("shortCode");
					}
					else
					{
						shortCode = string.Empty;
					}
				}
				else
				{
					Debug.LogWarning("Skill Requirement did not contain value");
				}
			}

			/// <summary>
			/// Starts at not met. Owning a matching item raises the state to ReqAdjusted, and
			/// having a matching item equipped then raises it to ReqMet.
			/// </summary>
			public override RequirementState requirementState
			{
				get
				{
					RequirementState curState = RequirementState.ReqNotMet;

					// A key outside the eight listed leaves the state at ReqNotMet.
					switch(key)
					{
					case "suit":
					case "ball":
					case "trail":
					case "emote":
					{

						if(
							Services.StoreService.inventory.FindAll(x => x.shortCode == shortCode && x.ownedByUser == true).Count > 0)
						{
							curState = RequirementState.ReqAdjusted;

							// This second search runs only after ownership is confirmed, so an
							// equipped match counts only when a match is also owned.
							if(
								Services.StoreService.inventory.FindAll(x => x.shortCode == shortCode && x.equiped == true).Count > 0)
							{
								curState = RequirementState.ReqMet;
							}
						}
						break;
					}
					case "suitType":
					case "ballType":
					case "trailType":
					case "emoteType":
						{
							
							// Same two-step check as above, but matching any item of the category
							// rather than one specific item.
							if(Services.StoreService.inventory.FindAll(x => x.category == shortCode && x.ownedByUser == true).Count > 0)
							{
								curState = RequirementState.ReqAdjusted;

								if(Services.StoreService.inventory.FindAll(x => x.category == shortCode && x.equiped == true).Count > 0)
								{
									curState = RequirementState.ReqMet;
								}
							}
							break;
						}
					}

					return curState;
				}
			}

			public override bool IsRequirementMet()
			{
				return requirementState == RequirementState.ReqMet;
			}

			/// <summary>
			/// Combines a requirement-type label, a state message and the item or category name,
			/// colored by rarity, into one localized sentence.
			/// </summary>
			public override string GetLocalizedRequirement()
			{
				string requirementType = string.Empty;
				string stateKey = string.Empty;

				// Specific-item keys show the item's own rarity and name. "…Type" keys switch to
				// the category's rarity and name.
				bool displayRarity = true;

				switch(key)
				{
				case "suit":
					{
						requirementType = Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_SUIT");
						break;
					}
				case "ball":
					{
						requirementType = Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_DRIFTBALL");
						break;
					}
				case "trail":
					{
						requirementType = Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_TRAIL");
						break;
					}
				case "emote":
					{
						requirementType = Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_EMOTE");
						break;
					}
				case "suitType":
					{
						requirementType = Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_SUIT_MODEL");
						displayRarity = false;
						break;
					}
				case "ballType":
					{
						requirementType = Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_DRIFTBALL_MODEL");
						displayRarity = false;
						break;
					}
				case "trailType":
					{
						requirementType = Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_TRAIL_TYPE");
						displayRarity = false;
						break;
					}
				case "emoteType":
					{
						requirementType = Localization.GetLocalizedString("ID_EVENTS_INFO_REQ_EMOTE TYPE");
						displayRarity = false;
						break;
					}
				}

				// requirementState here returns only ReqMet, ReqAdjusted or ReqNotMet, so every
				// path sets stateKey.
				switch(requirementState)
				{
				case RequirementState.ReqMet:
					{
						stateKey = "ID_EVENTS_INFO_REQ_CUSTOMIZATION_EQUIPPED";
						break;
					}

				case RequirementState.ReqAdjusted:
					{
						stateKey = "ID_EVENTS_INFO_REQ_CUSTOMIZATION_NOT_EQUIPPED";
						break;
					}

				case RequirementState.ReqNotMet:
					{
						stateKey = "ID_EVENTS_INFO_REQ_CUSTOMIZATION_NOT_IN_COLLECTION";
						break;
					}
				}

				string rarity = string.Empty;
				string colorKey = string.Empty;
				string customizationName = string.Empty;

				if(displayRarity)
				{
					// Resolves the item through StoreService. The displayed name is the category
					// name followed by the item name.
					Backend.Model.Inventory.InventoryItem curItem = Services.StoreService.GetInventoryItem(shortCode);
					rarity = curItem.rarity.ToString().ToLower();
					customizationName = Localization.GetLocalizedString("ID_ITEM_" + curItem.category + "_NAME") + " " + Localization.GetLocalizedString("ID_ITEM_" + shortCode + "_NAME");
				}
				else
				{
					InventoryCategory curCategory = Models.Customization.ItemCategoriesData.GetItemByID(shortCode);
					rarity = curCategory.rarity.ToString().ToLower();
					customizationName = Localization.GetLocalizedString("ID_ITEM_" + curCategory.shortCode + "_NAME");
				}

				// Builds a rich-text color tag from the rarity: rarity "Rare" looks up
				// "rarity_rare_color", converts it to hex and wraps the name in it.
				string rarityColor = "<color=" + ColorUtil.ToRGBHex(ColorSettings.GetColorForKey("rarity_" + rarity + "_color")) + ">" + customizationName + "</color>";

				return Localization.GetLocalizedString(stateKey, requirementType, rarityColor);
			}
		}


		public class ProgressionRewards
		{
			public string key;
			public string descKey;

			/// <summary>
			/// Ordered from the lowest target to the best tier. GetBestTier takes the last entry.
			/// </summary>
			public List<ProgressionTier> tiers = new List<ProgressionTier>();

			public ProgressionRewards()
			{
			}

			public ProgressionRewards(GSData data)
			{
				SetData(data);
			}

			public void SetData(GSData data)
			{
				if(data.ContainsKey("key"))
				{
					key = data.GetString("key");
				}

				if(data.ContainsKey("descKey"))
				{
					descKey = data.GetString("descKey");
				}

				if(data.ContainsKey("tiers"))
				{
					List<GSData> tierData = data.GetGSDataList("tiers");

					// Tiers are merged by position, like entry fees: existing entries are updated
					// in place and new ones appended.
					for(int i = 0; i < tierData.Count; i++)
					{
						if(i < tiers.Count && tiers[i] != null)
						{
							tiers[i].SetData(tierData[i]);
						}
						else
						{
							tiers.Add(new ProgressionTier(tierData[i]));
						}
					}
				}
			}

			/// <summary>
			/// Returns the last tier, or null when there are none.
			/// </summary>
			public ProgressionTier GetBestTier()
			{
				return GetTier(tiers.Count - 1);
			}

			//Requests a certain tier, if the tier is higher than the number of tiers or negative the best is returned
			public ProgressionTier GetTier(int index)
			{
				// This check comes first, which stops GetBestTier and GetTier from calling each
				// other without end: with at least one tier, Count - 1 is always in range.
				if(tiers.Count == 0)
				{
					return null;
				}

				// Out-of-range indexes are clamped to the best tier. With 3 tiers, GetTier(-1) and
				// GetTier(5) both return tiers[2].
				if(index < 0)
				{
					//Is not allowed
					return GetBestTier();
				}
				else if(index >= tiers.Count)
				{
					//Better is overflown
					return GetBestTier();
				}
				else if(index >= 0 && index < tiers.Count)
				{
					//is fine
					return tiers[index];
				}
				else
				{
					return null;
				}
			}
		}

		//SINGLE PROGRESSION TIER
		public class ProgressionTier
		{
			/// <summary>
			/// The value the player must reach for this tier's rewards.
			/// </summary>
			public int target;

			public List<RewardModel> rewards = new List<RewardModel>();

			public ProgressionTier()
			{
			}

			public ProgressionTier(GSData data)
			{
				SetData(data);
			}

			public void SetData(GSData data)
			{
				if(data.ContainsKey("target"))
				{
					target = (int)data.GetInt("target");
				}

				if(data.ContainsKey("rewards"))
				{
					// Rewards are replaced as a whole whenever the key is present, and each entry
					// is typed by RewardModel.GetTypedRewardItem.
					rewards.Clear();
					List<GSData> rewardData = data.GetGSDataList("rewards");

					foreach(GSData rd in rewardData)
					{
						rewards.Add(RewardModel.GetTypedRewardItem(rd));
					}
				}
			}
		}


		public class LeaderBoardRewards
		{
			/// <summary>
			/// These two fields are not read from the rewards list; EventData.SetData sets them
			/// from "leaderboardSettings".
			/// </summary>
			public string key;
			public string descKey;

			public List<LeaderboardReward> leaderBoardRewards = new List<LeaderboardReward>();

			public LeaderBoardRewards()
			{
			}

			public LeaderBoardRewards(List<GSData> data)
			{
				SetData(data);
			}

			/// <summary>
			/// Brackets are merged by position: existing entries are updated in place and extra
			/// data entries are appended.
			/// </summary>
			public void SetData(List<GSData> data)
			{
				for(int i = 0; i < data.Count; i++)
				{
					if(i < leaderBoardRewards.Count && leaderBoardRewards[i] != null)
					{
						leaderBoardRewards[i].SetData(data[i]);
					}
					else
					{
						leaderBoardRewards.Add(new LeaderboardReward(data[i]));
					}
				}
			}
		}

		public class LeaderboardReward
		{
			/// <summary>
			/// Together with endRank, marks the rank bracket this reward entry applies to.
			/// </summary>
			public int startRank;
			public int endRank;

			public List<RewardModel> rewards = new List<RewardModel>();

			public LeaderboardReward()
			{
			}

			public LeaderboardReward(GSData data)
			{
				SetData(data);
			}

			public void SetData(GSData data)
			{
				if(data.ContainsKey("startRank"))
				{
					startRank = (int)data.GetInt("startRank");
				} 

				if(data.ContainsKey("endRank"))
				{
					endRank = (int)data.GetInt("endRank");
				}

				if(data.ContainsKey("rewards"))
				{
					// The rewards for this bracket are rebuilt from scratch each time the key is
					// present.
					rewards.Clear();
					List<GSData> rewardData = data.GetGSDataList("rewards");

					foreach(GSData rd in rewardData)
					{
						rewards.Add(RewardModel.GetTypedRewardItem(rd));
					}
				}
			}
		}
	}
}
