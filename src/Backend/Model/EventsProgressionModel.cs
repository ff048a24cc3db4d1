/*
 * Keeps per-event progress records keyed by event id, filled from two sources. GameSparks data
 * lists create or update entries field by field. Event metadata only creates default entries for
 * ids not yet present. The nested EventProgression holds the counters and reads only the keys
 * present in the data, so a partial update leaves the other fields as they were. Metadata never
 * overwrites an existing entry, so loading server progress before or after the defaults both end
 * with the server's values for every field the server sent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Backend.Model
{
	public class EventsProgressionModel
	{
		/// <summary>
		/// Owned by this model. GetProgressData returns the stored objects themselves, so changes
		/// made through them show up here.
		/// </summary>
		public Dictionary<string, EventProgression> progressData = new Dictionary<string, EventProgression>();

		public EventsProgressionModel()
		{
			
		}

		public void SetData(List<GameSparks.Core.GSData> data)
		{
			var count = data.Count;
			for (int i = 0; i < count; i++) 
			{
				// A record without eventId is stored under the empty-string key, so several such
				// records merge into one entry.
				string eventId = string.Empty;
				if(data[i].ContainsKey("eventId"))
				{
					eventId = data[i].GetString("eventId");
				}
				// An existing entry is updated in place rather than replaced. For example, an
				// update carrying only leaderboardData changes rank and value but keeps count and
				// currentStage.
				if(progressData.ContainsKey(eventId))
				{
					progressData[eventId].SetData(data[i]);
				}
				else
				{
					progressData.Add(eventId, new EventProgression(data[i]));
				}
			}
		}

		public void SetData(EventsMetaDataModel.EventData metaData)
		{
			string eventId = metaData.id;
			if(progressData.ContainsKey(eventId))
			{
				// The existing entry is left untouched, so defaults never overwrite progress
				// already loaded from the server.
				Debug.LogWarning("Trying to set Default data on event progression that already exists");
			}
			else
			{
				progressData.Add(eventId, new EventProgression(metaData));
			}
		}

		/// <summary>
		/// Returns null for an unknown id. A null id makes the dictionary lookup throw
		/// ArgumentNullException.
		/// </summary>
		public EventProgression GetProgressData(string id)
		{
			if(ContainsId(id))
			{
				return progressData[id];
			}
			return null;
		}

		public bool ContainsId(string id)
		{
			return progressData.ContainsKey(id);
		}

		public class EventProgression
		{
			public string eventId;
			public int count;
			public int maxCount;
			public int currentStage;
			public int numStages;
			public int numTries;
			public int rank;
			public int value;

			public EventProgression()
			{

			}

			public EventProgression(GameSparks.Core.GSData data)
			{
				SetData(data);
			}

			public EventProgression(EventsMetaDataModel.EventData metaData)
			{
				SetData(metaData);
			}

			/// <summary>
			/// Every key is optional, and only keys that are present overwrite fields. A present
			/// key whose GetInt result is null makes .Value throw. The exception is value, which is
			/// null-checked first and logged instead, keeping the previous value.
			/// </summary>
			public void SetData(GameSparks.Core.GSData data)
			{
				if(data.ContainsKey("eventId"))
				{
					eventId = data.GetString("eventId");
				}
				if(data.ContainsKey("progress"))
				{
					GameSparks.Core.GSData progress = data.GetGSData("progress");
					if(progress.ContainsKey("count"))
					{
						count = progress.GetInt("count").Value;
					}
					if(progress.ContainsKey("maxCount"))
					{
						maxCount = progress.GetInt("maxCount").Value;
					}
					if(progress.ContainsKey("currentStage"))
					{
						currentStage = progress.GetInt("currentStage").Value;
					}
					if(progress.ContainsKey("numStages"))
					{
						numStages = progress.GetInt("numStages").Value;
					}
					if(progress.ContainsKey("numTries"))
					{
						numTries = progress.GetInt("numTries").Value;
					}
				}
				if(data.ContainsKey("leaderboardData"))
				{
					GameSparks.Core.GSData leaderboardData = data.GetGSData("leaderboardData");
					if(leaderboardData.ContainsKey("rank"))
					{
						this.rank = leaderboardData.GetInt("rank").Value;
					}
					if(leaderboardData.ContainsKey("value"))
					{
						int? v = leaderboardData.GetInt("value");
						if(v != null)
						{
							this.value = leaderboardData.GetInt("value").Value;
						}
						else
						{
							Debug.LogError("Value is null! This is not good!!");
						}
					}
				}
			}

			public void SetData(EventsMetaDataModel.EventData metaData)
			{
				bool useDefault = false;
				if(!useDefault)
				{
					// Fresh defaults: zero count, rank, value and tries, currentStage -1, maxCount
					// taken from tier 0's target, and numStages equal to the number of tiers.
					eventId = metaData.id;
					count = 0;
					maxCount = metaData.progressionRewards.GetTier(0).target;
					currentStage = -1;
					numStages = metaData.progressionRewards.tiers.Count;
					rank = 0;
					value = 0;
					numTries = 0;
				}
				else
				{
					eventId = metaData.id;
					numStages = metaData.progressionRewards.tiers.Count;
					currentStage = metaData.active ? UnityEngine.Random.Range(-1, numStages+1) : -1;
					EventsMetaDataModel.ProgressionTier bestTier = metaData.progressionRewards.GetBestTier();
					this.maxCount = bestTier.target;
					int lastStageTarget = 0;
					int currentStageTarget = metaData.progressionRewards.GetTier(currentStage).target;
					if(currentStage <= 0)
					{
						lastStageTarget = 0;
					}
					else if(currentStage >= numStages)
					{
						lastStageTarget = metaData.progressionRewards.GetTier(numStages-1).target;
					}
					else
					{
						lastStageTarget = metaData.progressionRewards.GetTier(currentStage-1).target;
					}
					count = currentStage != numStages ? currentStage > -1 ? (lastStageTarget+UnityEngine.Random.Range(1, currentStageTarget)) : 0 : lastStageTarget+maxCount;
					rank = currentStage > -1 ? UnityEngine.Random.Range(1, 100000) : 0;
					value = currentStage > -1 ? UnityEngine.Random.Range(1, 100000) : 0;
					Debug.Log("Creating debug event progrssion data " + metaData.title);
					Debug.Log("\tnumStages : "+numStages);
					Debug.Log("\tcurrentStage : "+currentStage);
					Debug.Log("\tmaxCount : "+maxCount);
					Debug.Log("\tcount : "+count);
					Debug.Log("\trank : "+rank);
					Debug.Log("\tvalue : "+value);
				}
			}
		}
	}
}
