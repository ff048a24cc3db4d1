/*
 * Tracks special events with a metadata model and a progression model filled from the EVENT_LIST
 * call, active-event summary values from EVENT_INFO, and a per-event highlight map tied to the
 * highlight trail service. The constructor subscribes to the message service's special-event
 * pushes. Those pushes adjust the metadata model for start and end and clear metaDataLoaded, but
 * they never fetch anything; callers check MetaDataLoaded and reload. SetSelectedEventIdx stores
 * an index into metaData.events that the Current* properties read, so it must point inside the
 * loaded list. OnConnect marks the service ready without any request, and OnSuspend clears
 * readiness.
 */
using System;
using System.Collections.Generic;

using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;


namespace Backend.Service
{
	public class EventsService : ServiceBase
	{
		private Model.EventsMetaDataModel metaData = new Model.EventsMetaDataModel();
		private Model.EventsProgressionModel progression = new Model.EventsProgressionModel();

		private bool metaDataLoaded;
		private int currentEventIndex;

		public EventsService()
		{
			// Each instance adds its own handler, so pushes reach whichever services have been
			// constructed.
			Services.MessageService.specialEventEvent += OnSpecialEventsMessage;
		}


		public delegate void EventUpdatedEvent (string eventId);
		public event EventUpdatedEvent eventUpdatedEvent;

		public void EventUpdated(string eventId)
		{
			if (eventUpdatedEvent != null)
			{
				eventUpdatedEvent.Invoke(eventId);
			}
		}

		/// <summary>
		/// Maps an event id to the highlight id shown for it; only one highlight per event is kept.
		/// </summary>
		Dictionary<string, string> highlights = new Dictionary<string, string>();

		//	PUBLIC INTERFACE

		public override void OnConnect(Action<bool> onComplete)
		{
			IsReady = true;
			// Nothing is fetched on connect, and onComplete is called without a null check, so it
			// must be supplied.
			onComplete(true);
		}

		public override void OnDisconnect()
		{
			base.OnDisconnect();
		}

		public override void OnSuspend()
		{
			base.OnSuspend();
			IsReady = false;
		}

		public void LoadMetaData(Action<bool> callback)
		{
			LoadEventData(callback, true, false);
		}

		public void LoadProgression(Action<bool> callback)
		{
			LoadEventData(callback, false, true);
		}

		/// <summary>
		/// The two flags are sent as INC_META and INC_PROGRESS, and each section in the reply is
		/// applied only if it is present. For example, LoadProgression updates only the progression
		/// and leaves metaDataLoaded as it was. The callback receives the request's success even
		/// when ScriptData is missing.
		/// </summary>
		public void LoadEventData(Action<bool> callback, bool includeMetaData, bool includeProgression)
		{
			if (Defines.VerboseLogging)
			{
				UnityEngine.Debug.Log("EventsService.LoadEventData :: includeMetaData : " + includeMetaData + ":: includeProgression : " + includeProgression);
			}

			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("INC_META", includeMetaData);
			data.Add("INC_PROGRESS", includeProgression);

			ServiceHelper.SendEventData("EVENT_LIST", data, (success, response) => 
			{
				if (success)
				{
					if (Defines.VerboseLogging)
					{
						UnityEngine.Debug.Log("Events data: " + response.JSONString);
					}

					if (response.ScriptData != null)
					{
						GSData scriptData = response.ScriptData;
						if (scriptData.ContainsKey("eventsProgressData"))
						{
							progression.SetData( scriptData.GetGSDataList("eventsProgressData") );
						}
						if (scriptData.ContainsKey("events"))
						{
							metaData.SetData(scriptData.GetGSDataList("events"));
							metaDataLoaded = true;
						}
					}
				}

				if(callback != null)
				{
					callback(success);
				}
			});
		}

		public void LoadEventInfo(Action<bool> callback)
		{
			ServiceHelper.SendEventData("EVENT_INFO", (success, response) => 
			{
				if (success)
				{
					if (response.ScriptData != null)
					{
						if (response.ScriptData.ContainsKey("numActiveEvents"))
						{
							MetaData.activeEventCount = response.ScriptData.GetInt("numActiveEvents").Value;
						}

						if (response.ScriptData.ContainsKey("timerId"))
						{
							MetaData.shortestActiveTimerId = response.ScriptData.GetString("timerId");
						}
						else
						{
							// A reply without timerId resets the id to empty instead of keeping
							// the previous one.
							MetaData.shortestActiveTimerId = String.Empty;
						}
					}
				}

                if (callback!=null)
                {
                    callback(success);
                }
			});
		}

		public void SetSelectedEventIdx(int idx)
		{
			currentEventIndex = idx;
		}

		/// <summary>
		/// The first highlight for an event is kept; a later one for the same event is marked seen
		/// at once, so only one stays in the trail.
		/// </summary>
		public void AddHighlight(string eventId, string highlightId)
		{
			if (!highlights.ContainsKey(eventId))
			{
				highlights.Add(eventId, highlightId);
			}
			else
			{
				Services.HighlightTrailService.SetHaveSeenNotification(highlightId);
			}
		}

		public bool HaveHighlight()
		{
			return (highlights.Count > 0);
		}

		/// <summary>
		/// Two sources count as a highlight: a stored reward-card highlight, or an active event
		/// whose progress stage is below zero. For example, currentStage -1 returns true while 0
		/// returns false.
		/// </summary>
		public bool HaveHighlight(string eventId)
		{
			// Events reward card highlight
			if (highlights.ContainsKey(eventId))
			{
				return true;
			}

			// Events navigation icon highlight
			Model.EventsMetaDataModel.EventData eventData = metaData.GetEventById(eventId);
			if (eventData.active)
			{
				string eventUid = eventData.id;
				Model.EventsProgressionModel.EventProgression progressData = progression.GetProgressData(eventUid);
				if (progressData.currentStage < 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Unknown ids do nothing; a stored highlight is reported as seen to the trail service and
		/// then dropped.
		/// </summary>
		public void HaveSeenEvent(string eventId)
		{
			if (highlights.ContainsKey(eventId))
			{
				Services.HighlightTrailService.SetHaveSeenNotification(highlights[eventId]);
				highlights.Remove(eventId);
			}
		}

		// Private
		void OnSpecialEventsMessage(GSData message)
		{
			string reason = message.GetString("reason");
			string eventId = string.Empty;
			if (message.ContainsKey("eventId"))
			{
				eventId = message.GetString("eventId");
			}

			// Reasons not listed are ignored, and a message without eventId passes an empty string
			// to the model.
			switch (reason)
			{
				case "event_start":
					MetaData.StartEvent(eventId);
					metaDataLoaded = false;	// reloading necessary as new data not sent in update push
					break;

				case "event_end":
					MetaData.EndEvent(eventId);
					metaDataLoaded = false;	// shouldn't be necessary, but avoids over-writing if a new event has started
					break;

				case "event_update":	// changes in json but not reflected as push
					metaDataLoaded = false;	// reloading necessary as new data not sent in update push
					break;

				// The stage is reported to analytics only when the push carries newStage.
				case "event_stage_increased":
					int theStage;
					if (message.ContainsKey("newStage"))
					{
						theStage = message.GetInt("newStage").Value;
						AnalyticsManager.EventStageIncreased(eventId, theStage);
					}
					break;
			}
		}

		//	PROPERTIES

		public Model.EventsMetaDataModel MetaData
		{
			get { return metaData; }
		}

		public Model.EventsProgressionModel Progression
		{
			get { return progression; }
		}

		public bool MetaDataLoaded
		{
			get { return metaDataLoaded; }
		}

		public string CurrentEventId
		{
			// Reads metaData.events at the stored index, which SetSelectedEventIdx sets without
			// checking it against the list length; the same holds for the arena, level and tier
			// properties below.
			get { return metaData.events[currentEventIndex].id; }
		}

		public string CurrentArenaId
		{
			get { return metaData.events[currentEventIndex].trackData.arena; }
		}

		public string CurrentLevelId
		{
			get { return metaData.events[currentEventIndex].trackData.level; }
		}

		public CareerService.Tier CurrentLevelTier
		{
			get { return metaData.events[currentEventIndex].trackData.tier; }
		}

	} // EventsService
}
