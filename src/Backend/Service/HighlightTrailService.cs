/*
 * Loads the server's list of highlight trails, which mark new content, and applies each one to the
 * model it concerns. Level trails go into a local dictionary; other types set new-content flags
 * and trail ids on crew, inventory, shop, loot or achievement objects. Trails that need no marker
 * are reported back as seen right away through TRAILS_REMOVE. IsReady is false while loading and
 * after a suspend or disconnect, and true once a TRAILS_GET reply succeeds. A bulk load applies
 * entries without refreshing the UI and refreshes once at the end, while a single entry refreshes
 * at once.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Backend.Model;
using Backend.Service;
using UnityEngine;

namespace Backend.Service
{
public class HighlightTrailService : ServiceBase
{
	/// <summary>
	/// Used as a dictionary key; a struct compares all three strings field by field, so two equal
	/// triples are the same key.
	/// </summary>
	private struct LevelTrail
	{
		public string arenaId;
		public string tierId;
		public string levelId;
	}
	
	/// <summary>
	/// Maps each level to the trail id that must be sent back when the level is seen.
	/// </summary>
	private Dictionary<LevelTrail, string> levelTrails = new Dictionary<LevelTrail, string>();

	public override void OnConnect(Action<bool> onComplete)
	{
		LoadHighlightTrails(onComplete);
	}

	public override void OnDisconnect()
	{
		IsReady = false;
		base.OnDisconnect();
	}

	public override void OnSuspend()
	{
		IsReady = false;
		base.OnSuspend();
	}

	/// <summary>
	/// Reloads with no callback, so the result only changes IsReady.
	/// </summary>
	public override void OnResumed()
	{
		LoadHighlightTrails(null);
		base.OnResumed();
	}

	private void LoadHighlightTrails(Action<bool> onComplete)
	{
		IsReady = false;
		
		// IsReady stays false on failure, and the callback gets the same value.
		ServiceHelper.SendEventData("TRAILS_GET", (success, response) =>
		{
			if (success)
			{
				SetData(response.ScriptData.GetGSDataList("trails"));
			}

			IsReady = success;

			if (onComplete != null)
			{
				onComplete(IsReady);
			}
		});
	}

	/// <summary>
	/// Passes false for each entry so the UI is refreshed once after the whole list, not once per
	/// trail.
	/// </summary>
	public void SetData(List<GSData> data)
	{
		int c = data.Count;
		for (int i = 0; i < c; i++)
		{
			SetData(data[i], false);
		}

		UpdateHighlightTrailManager();
	}

	public void SetData(GSData data, bool updateHightlightTrailManager = true)
	{
		// Entries without a type are ignored, and are not reported as seen either.
		if (!data.ContainsKey("type"))
			return;
		
		Debug.Log("<color=#5CFFE7>HighlightTrailService.setData : </color>" + data.JSON);
		string trailType = data.GetString("type");
		string trailId = data.GetGSData("_id").GetString("$oid");
		GSData trailData = data.GetGSData("data");
		try
		{
			switch (trailType)
			{
				case "level":
				{
					string arenaId = trailData.GetString("arenaShortCode");
					// Upper-cased so it matches LevelHaveTrail and SetHaveSeenLevel, which
					// upper-case their tier argument.
					string tierId = trailData.GetString("leagueName").ToUpper();
					string levelId = trailData.GetString("levelShortCode");

					// If the level already has a trail, the first trail id is kept and the new one
					// is not stored.
					if (!LevelHaveTrail(arenaId, tierId, levelId))
					{
						LevelTrail levelTrail = new LevelTrail();
						levelTrail.arenaId = arenaId;
						levelTrail.tierId = tierId;
						levelTrail.levelId = levelId;
							
						levelTrails.Add(levelTrail, trailId);
					}
					// The last selected level is stored only for single entries; the event case
					// below stores its id either way.
					if (updateHightlightTrailManager)
					{
						PlayerPrefs.SetString("lastSelectedArenaId", arenaId);
						PlayerPrefs.SetString("lastSelectedTierId", tierId);
						PlayerPrefs.SetString("lastSelectedLevelId", levelId);
						PlayerPrefs.Save();
					}
					
					break;
				}
				case "event":
				{
					string eventId = trailData.GetString("eventId");
					PlayerPrefs.SetString("lastSelectedEventId", eventId);
					Services.EventsService.AddHighlight(eventId, trailId);
					
					break;
				}
				case "crewLevelUp":
				{
					SetHaveSeenNotification(trailId);
					break;
				}
				case "crewMission":
				{
					string missionShortCode = trailData.GetString("missionShortCode");
					CrewMemberModel crew = Services.CrewService.GetCrewMember(trailData.GetString("crewMember"));

					if (crew != null)
					{
						CrewMemberMissionModel mission = crew.GetMissionByShortCode(missionShortCode);
						if (mission != null)
						{
							mission.isNewContent = true;
							mission.trailID = trailId;
						}
					}
					break;
				}
				case "crewMissionReward":
				{
					CrewMemberModel crew = Services.CrewService.GetCrewMember(trailData.GetString("crewMember"));

					if (crew != null)
					{
						Debug.Log(crew.name + " inventory length : " + crew.inventory.Length);
						// A reward trail for a crew member with an empty inventory is marked seen
						// at once.
						if (crew.inventory.Length > 0)
						{
							crew.haveNewMissionRewardContent = true;
							crew.trailNewMissionRewardID = trailId;
						}
						else
						{
							Debug.LogWarning("Got highlight for crew member, but the crew member doesn't have an inventory");
							SetHaveSeenNotification(trailId);
						}
					}
					break;
				}
				case "crewUnlocked":
				{
					CrewMemberModel crew = Services.CrewService.GetCrewMember(trailData.GetString("crewMember"));

					if (crew != null)
					{
						crew.isRecentlyUnlockedContent = true;
						crew.trailUnlockedID = trailId;
					}
					break;
				}
				case "customization":
				{
					string itemShortCode = trailData.GetString("itemShortCode");
					// If no item matches, Find returns null and the next line throws; the catch
					// below then marks the trail seen.
					Backend.Model.Inventory.InventoryItem item = Services.StoreService.inventory.Find((Backend.Model.Inventory.InventoryItem oFind) => { return oFind.shortCode == itemShortCode; });
					if (item.ownedByUser)
					{
						// An item that is currently selected counts as already seen.
						if (Models.Customization.SelectedItem.selectedItem != null && item.shortCode == Models.Customization.SelectedItem.selectedItem.shortCode)
							SetHaveSeenNotification(trailId);
						else
						{
							item.newContent = true;
							item.trailID = trailId;
						}
					}
					else
					{
						SetHaveSeenNotification(trailId);
					}
					break;
				}
				case "shop":
				{
					string shopItemShortCode = trailData.GetString("itemShortCode");
					Backend.Model.Inventory.InventoryItem shopItem = Services.StoreService.storeInventory.Find((Backend.Model.Inventory.InventoryItem oFind) => { return oFind.shortCode == shopItemShortCode; });
					shopItem.newContent = true;
					shopItem.trailID = trailId;
					break;
				}
				case "lootCrate":
				{
					string lootId = trailData.GetString("lootId");
					Services.LootService.haveNewContent = true;
					// Only the first trail id per loot id is kept.
					if (!Services.LootService.trailIDs.ContainsKey(lootId))
						Services.LootService.trailIDs.Add(lootId, trailId);
					break;
				}
				case "achievement":
				{
					string achievementChortCode = trailData.GetString("shortCode");
					Backend.Model.Achievement achievement = Services.AchievementsService.achievements.Find((Backend.Model.Achievement oFind) => { return oFind.shortCode == achievementChortCode && !oFind.claimed; });
					
					if(achievement != null)
					{
						// Only a completed, unclaimed achievement gets a marker; any other match,
						// or no match at all, is reported as seen.
						if (!achievement.claimed && achievement.completed)
						{
							achievement.newContent = true;
							achievement.trailID = trailId;
						}
						else
						{
							SetHaveSeenNotification(trailId); 
						}
						
					}
					else
					{
						SetHaveSeenNotification(trailId); 
					}
					break;
				}
				case "dailyBonus":
				{
					SetHaveSeenNotification(trailId);
					break;
				}
				case "dailyChallenge":
				{
					SetHaveSeenNotification(trailId);
					break;
				}
			}
			
			if(updateHightlightTrailManager)
				UpdateHighlightTrailManager();
		}
		catch (Exception e)
		{
			Debug.LogWarning("Something went wrong with highlight trail, trying to remove it. " + data.JSON);
			Debug.LogWarning("Error was: " + e.Message);
			string failedTrailId = data.GetGSData("_id").GetString("$oid");

			SetHaveSeenNotification(failedTrailId); 
		}
		
		
	}

	private void UpdateHighlightTrailManager()
	{
		if (UIManager.instance != null)
			UIManager.instance.highlightTrailManager.UpdateTrails();
	}
	
	public void SetHaveSeenNotification(string ID)
	{
		Debug.Log("<color=#5CFFE7>HighlightTrailService.SetHaveSeenNotification : </color>" + ID +" as seen");
		// Empty ids are logged but never sent.
		if (string.IsNullOrEmpty(ID))
			return;

		Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
		eventAttributes.Add("TRAIL_ID", ID);
		
		ServiceHelper.SendEventData("TRAILS_REMOVE", eventAttributes, (success, response) =>
		{
			if (success)
			{
				Debug.Log("HighlightTrailService.Remove completed successfully " + response.JSONString);
			}
			else
			{
				Debug.LogError ("HighlightTrailService.Remove Trail failed with response " + response.Errors.JSON);
			}
		});
	}


	/// <summary>
	/// True while any level trail is still stored.
	/// </summary>
	public bool CareerHaveTrail()
	{
		return levelTrails.Count > 0;
	}

	public bool ArenaHaveTrail(string arenaId)
	{
		foreach (LevelTrail levelTrail in levelTrails.Keys)
		{
			if (levelTrail.arenaId == arenaId)
			{
				return true;
			}
		}
		return false;
	}

	public bool LevelHaveTrail(string arenaId, string tierId, string levelId)
	{
		foreach (LevelTrail levelTrail in levelTrails.Keys)
		{
			if (levelTrail.arenaId == arenaId && levelTrail.tierId == tierId.ToUpper() && levelTrail.levelId == levelId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sends the stored trail id to the server and removes the level locally. The loop breaks right
	/// after the removal because changing the dictionary while going through its keys would throw
	/// on the next step.
	/// </summary>
	public void SetHaveSeenLevel(string arenaId, string tierId, string levelId)
	{
		foreach (LevelTrail levelTrail in levelTrails.Keys)
		{
			if (levelTrail.arenaId == arenaId && levelTrail.tierId == tierId.ToUpper() && levelTrail.levelId == levelId)
			{
				SetHaveSeenNotification(levelTrails[levelTrail]);
				levelTrails.Remove(levelTrail);
				break;
			}
		}
		
	}
}
}
