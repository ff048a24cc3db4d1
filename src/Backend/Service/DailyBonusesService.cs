/*
 * Keeps the player's daily bonus state in step with the backend: connect and resume request
 * DAILY_BONUSES_LOAD, and a claim sends DAILY_BONUSES_CLAIM. Both paths feed the response into
 * MapDailyBonusData, which rebuilds the streak and day lists and copies the counters and the
 * claimedToday flag. It then raises dailyBonusesLoadedEvent and may ask the UI to show the daily
 * bonus popup. IsReady is false while a load is in flight and afterwards equals whether the
 * request succeeded.
 */
namespace Backend.Service
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using Backend.Model;
	using GameSparks.Core;
	using GameSparks.Api.Responses;

	internal class DailyBonusesService : ServiceBase
	{
		public delegate void DailyBonusesLoadedEvent();
		public static event DailyBonusesLoadedEvent dailyBonusesLoadedEvent;
		public static void InvokeDailyBonusesLoadedEvent()
		{
			if (dailyBonusesLoadedEvent != null)
			{
				dailyBonusesLoadedEvent();
			}
		}

		public delegate void DailyBonusesClaimedEvent();
		public static event DailyBonusesClaimedEvent dailyBonusesClaimedEvent;
		public static void InvokeDailyBonusesClaimedEvent()
		{
			if (dailyBonusesClaimedEvent != null)
			{
				dailyBonusesClaimedEvent();
			}
		}

		public int streakNumber;
		public int daysNumber;
		public List<DailyBonus> dailyBonusesStreak = new List<DailyBonus>();
		public List<DailyBonus> dailyBonusesDays = new List<DailyBonus>();
		/// <summary>
		/// Starts true so that ShowDailyBonus stays false until real data arrives.
		/// </summary>
		public bool claimedToday = true;

		public override void OnConnect(Action<bool> onComplete)
		{
			LoadDailyBonuses(onComplete);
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
		public override void OnResumed()
		{
			// Reloads without a completion callback; readiness is still tracked through IsReady.
			LoadDailyBonuses(null);
			base.OnResumed();
		}

		void LoadDailyBonuses(Action<bool> onComplete)
		{
			IsReady = false;

			ServiceHelper.SendEventData
			(
				"DAILY_BONUSES_LOAD",
				ServiceHelper.ServiceRequestOption.Critical,
				(bool success, LogEventResponse response) =>
				{
					if (success)
					{
						MapDailyBonusData(response.ScriptData);
					}

					// IsReady follows the request outcome even when MapDailyBonusData found no
					// bonus data and returned early.
					IsReady = success;

					if (onComplete != null)
						onComplete(success);

				}
			);
		}

		public void ClaimDailyBonus(string shortCode)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("shortCode", shortCode);

			ServiceHelper.SendEventData
			(
				"DAILY_BONUSES_CLAIM",
				data,
				ServiceHelper.ServiceRequestOption.Critical,
				(bool success, LogEventResponse response) =>
				{
					if (success)
					{
						try
						{
							// The claim response carries the full bonus state, so it is mapped
							// again; a parse error is logged and may leave the lists partly
							// rebuilt.
							MapDailyBonusData(response.ScriptData);
						}
						catch (System.Exception)
						{
							Debug.LogError("Couldn't parse Daily Bonus data");
						}
					}
					else
					{
						Debug.LogError("ClaimDailyBonus Failed: " + response.BaseData.JSON);
					}
				}
			);
		}
		void MapDailyBonusData(GSData data)
		{
			// The lists are cleared before validation. A response without DailyBonuses or streak
			// leaves them empty, keeps the old counters and claimedToday, and raises no loaded
			// event.
			dailyBonusesStreak.Clear();
			dailyBonusesDays.Clear();

			if (Defines.VerboseLogging)
				Debug.Log("<color=pink>" + data.JSON + "</color>");


			if (data.GetGSData("DailyBonuses") == null || data.GetGSData("DailyBonuses").GetGSDataList("streak") == null)
			{
				if (data.GetGSData("DailyBonuses") != null)
					Debug.Log(data.GetGSData("DailyBonuses").JSON);
				Debug.LogWarning("no bonuses");
				return;
			}


			List<GSData> streaks = data.GetGSData("DailyBonuses").GetGSDataList("streak");
			int streakItems = streaks.Count;
			for (int i = 0; i < streakItems; i++)
			{
				// Each entry is parsed on its own, so a bad entry is logged and skipped while the
				// rest still load.
				try
				{
					DailyBonus achievement = new DailyBonus(streaks[i]);
					dailyBonusesStreak.Add(achievement);
				}
				catch (Exception e)
				{
					Debug.LogError("Error parsing Achievements from backend: " + e.Message);
				}
			}

			List<GSData> days = data.GetGSData("DailyBonuses").GetGSDataList("days");
			int daysItems = days.Count;
			for (int i = 0; i < daysItems; i++)
			{
				try
				{
					DailyBonus achievement = new DailyBonus(days[i]);
					dailyBonusesDays.Add(achievement);
				}
				catch (Exception e)
				{
					Debug.LogError("Error parsing Achievements from backend: " + e.Message);
				}
			}

			this.streakNumber = data.GetGSData("DailyBonuses").GetInt("streakNumber").Value;
			this.daysNumber = data.GetGSData("DailyBonuses").GetInt("daysNumber").Value;
			// Comparing the nullable result with true turns a missing flag into false.
			this.claimedToday = data.GetGSData("DailyBonuses").GetBoolean("claimedToday") == true;

			InvokeDailyBonusesLoadedEvent();

			// The popup is requested only for an unclaimed day once the endless tutorial is done
			// or tutorials are skipped; ShowDailyBonus applies the same test plus ServicesReady.
			if (!claimedToday)
			{
				if (Services.UserService.User.tutorialModel.endlessTutorial || Defines.skipIntroAndTutorials)
				{
					UIEvents.InvokeShowDailyBonusPopupEvent();
				}
			}
		}

		public bool ShowDailyBonus
		{
			get
			{
				return Services.ServicesReady && (Services.UserService.User.tutorialModel.endlessTutorial || Defines.skipIntroAndTutorials) && claimedToday == false;
			}
		}
	}
}
