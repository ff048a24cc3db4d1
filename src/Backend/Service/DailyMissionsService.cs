/*
 * Keeps the player's daily-mission list in step with the backend through ServiceHelper events: one
 * load when the service connects and one refresh after every claim request. Both requests hand the
 * response's script data to MapDailyMissionsData, which rebuilds the list only when a
 * "DailyMissions" list is present. While rebuilding, it carries each mission's newContent flag and
 * trailID over from the previous list by shortCode, sorts the result and raises the static loaded
 * event. IsReady is false while the load is in flight and then follows the request's success.
 */
namespace Backend.Service {
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using GameSparks.Api.Responses;
	using GameSparks.Core;


	class DailyMissionsService : ServiceBase
	{
		public List<Model.DailyMission> dailyMissions = new List<Model.DailyMission>();


		//	PUBLIC

		public override void OnConnect (Action<bool> onComplete) {

			LoadDailyMissions(onComplete);
		}

		public override void OnDisconnect () {
			base.OnDisconnect();
		}

		/// <summary>
		/// IsReady is cleared before sending, so callers see the service as not ready until the
		/// response arrives; the callback receives that final ready state.
		/// </summary>
		void LoadDailyMissions(Action<bool> callback) {

			IsReady = false;

			ServiceHelper.SendEventData(
				"DAILY_MISSION_LOAD",
				ServiceHelper.ServiceRequestOption.Critical,
				(success, response) => {
					
					if (success) {
						MapDailyMissionsData(response.ScriptData);
					}

					IsReady = success;
                    if (callback!=null)
                    {
                        callback(IsReady);
                    }
				});
		}

		//events
		public delegate void DailyMissionsLoadedEvent ();
		/// <summary>
		/// Static, so handlers are shared by every instance; it fires after each successful rebuild
		/// of the list.
		/// </summary>
		public static event DailyMissionsLoadedEvent dailyMissionsLoadedEvent;

		public static void InvokeDailyMissionsLoadedEvent()
		{
			if (dailyMissionsLoadedEvent != null)
			{
				dailyMissionsLoadedEvent.Invoke();
			}
		}

		public void ClaimDailyMission(string shortCode, Action<bool, LogEventResponse> onComplete)
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			attributes.Add("shortCode", shortCode);

            // The notification is marked seen and newContent cleared before the request is sent,
            // so the local flags stay cleared even when the claim fails.
            Backend.Model.DailyMission dm = dailyMissions.Find(oFind => oFind.shortCode == shortCode);
			if (dm != null)
			{
				Services.HighlightTrailService.SetHaveSeenNotification(dm.trailID);

				dm.newContent = false;
			}

			ServiceHelper.SendEventData(
				"DAILY_MISSION_CLAIM",
				attributes,
				ServiceHelper.ServiceRequestOption.Critical,
				(success, response) => {

					if (success) {
						MapDailyMissionsData(response.ScriptData);

						UIManager.instance.highlightTrailManager.UpdateTrails();

						AnalyticsManager.DailyMissionClaim(shortCode);
					}
					else
					{
						UnityEngine.Debug.LogError("ClaimDailyMission Failed: "+response.BaseData.JSON);
					}

                    if (onComplete!=null)	
                    {
                        onComplete(success, response);
                    }
				});
		}

		void MapDailyMissionsData(GSData data)
		{
			// A response without the list leaves the current missions untouched and raises no
			// loaded event.
			if (data.GetGSDataList("DailyMissions")==null) {
				return;
			}

			// The copy is taken before Clear so the previous flags can still be looked up by
			// shortCode for each incoming mission.
			List<Model.DailyMission> oldDailyMissions = new List<Model.DailyMission>(dailyMissions);

			dailyMissions.Clear();

			List<GSData> dailyMissionsData = data.GetGSDataList("DailyMissions");
			int len = dailyMissionsData.Count;

			for (int i = 0; i < len; i++)
			{
				Model.DailyMission dailyMission = new Model.DailyMission(dailyMissionsData[i]);

				//preserve previous new content state from before data refresh / push nofications
				Model.DailyMission oldDailyMission = oldDailyMissions.Find(item => item.shortCode == dailyMission.shortCode);

				if (oldDailyMission != null)
				{
					dailyMission.newContent = oldDailyMission.newContent;
					dailyMission.trailID = oldDailyMission.trailID;
				}

				dailyMissions.Add(dailyMission);
			}

			// Orders by completed descending, then by progressPercentage and level ascending;
			// ToList assigns a new list object to the field, so anyone holding the old reference
			// keeps the unsorted list.
			dailyMissions = dailyMissions.OrderByDescending(item => item.completed)
				.ThenBy(item => item.progressPercentage)
				.ThenBy(item => item.level)
				.ToList();

			InvokeDailyMissionsLoadedEvent();
		}

		public bool haveNewContent 
		{
			get
			{
				return false;
			}
		}
	}
}
