/*
 * Keeps a local map of server-driven timers keyed by shortCode. On connect or resume it sends the
 * TIMERS_GET event and passes the returned timers list to UpdateTimers. UpdateTimers updates known
 * timers in place, creates new ones, and completes and removes any timer the server no longer
 * lists. IsReady follows the request's success and drops to false on disconnect or suspend. Each
 * created or updated timer raises timerUpdatedEvent, and GetCostToSkip turns remaining seconds
 * into a skip price on a piecewise linear scale.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;
using UnityEngine;

namespace Backend.Service
{
    using Model;
    using System.Linq;

    public class TimerService : ServiceBase
    {
        public delegate void TimersLoadedEventHandler();
        /// <summary>
        /// Instance events: subscribers attach to this TimerService object, not to a static event.
        /// </summary>
        public event TimersLoadedEventHandler timersLoadedEvent;
        public delegate void TimerUpdatedEventHandler(string timerId, TimerModel model);
        public event TimerUpdatedEventHandler timerUpdatedEvent;

        public void TimersLoadedEvent()
        {
            if (timersLoadedEvent != null)
            {
                timersLoadedEvent();
            }
        }

        public void TimerUpdatedEvent(string timerId, TimerModel model)
        {
            if (timerUpdatedEvent != null)
            {
                timerUpdatedEvent(timerId, model);
            }
        }

        public const float MILLISECONDS_PER_SECOND = 1000f;
        public const float SECONDS_PER_MINUTE = 60f; // Don't change. In our context, what a minute means to us.
        public const float MINUTES_PER_HOUR = 60f; // Don't change. In our context, what an hour means to us.
        public const float HOURS_PER_DAY = 24f; // Don't change. In our context, what a day means to us.
        public const float DAYS_PER_WEEK = 7f; // Don't change. In our context, what a week means to us.

        /// <summary>
        /// Live timers keyed by shortCode. GetTimers hands out this same dictionary, so callers
        /// that change it change the service's state.
        /// </summary>
        protected Dictionary<string, TimerModel> timers = new Dictionary<string, TimerModel>();

        #region Callbacks
        public override void OnConnect(System.Action<bool> onComplete)
        {
            LoadTimers(onComplete);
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
            // Resuming reloads without a callback; the service is ready again only once the
            // request succeeds.
            LoadTimers(null);
            base.OnResumed();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Sync the timer data from the database
        /// </summary>
        private void LoadTimers(System.Action<bool> onComplete)
        {
            IsReady = false;
            Debug.Log("TimerService.Sync");

            ServiceHelper.SendEventData("TIMERS_GET", (bool success, LogEventResponse response) =>
                {
                    if (success)
                    {
                        if (Defines.VerboseLogging) // Maximum verbosity
                        {
                            Debug.Log("TimerService.Sync completed successfully " + response.JSONString);
                        }
                        
                        UpdateTimers(response.ScriptData.GetGSDataList("timers"));
                    }
                    // A failed request leaves the existing timers untouched and only marks the
                    // service not ready.
                    IsReady = success;

                    if (onComplete != null)
                    {
                        onComplete(IsReady);          
                    }
                });
        }

        /// <summary>
        /// Iterates through all the timer data and updates the timers it finds. (Calls another helper with more params)
        /// </summary>
        public void UpdateTimers(List<GSData> data)
        {
            Dictionary<string, TimerModel> newTimers = new Dictionary<string, TimerModel>();
            // A shortCode repeated in one list makes newTimers.Add throw, which ends the update
            // before stale timers are removed.
            for (int i = 0, count = data.Count; i < count; i++)
            {
                string timerId = data[i].GetString("shortCode");
                TimerModel timer = UpdateTimer(timerId, data[i]);
                if (timer != null)
                {
                    newTimers.Add(timerId, timer);
                }
            }

            // Timers missing from the server list are completed before removal. This includes ones
            // created locally through GetTimer with createIfNoneExistent.
            List<string> removableKeys = new List<string>();
            foreach (var timer in timers)
            {
                if (!newTimers.ContainsKey(timer.Key))
                {
                    removableKeys.Add(timer.Key);
                }
            }

            if (removableKeys != null && removableKeys.Count > 0)
            {
                int count = removableKeys.Count;
                for (int i = 0; i < count; i++)
                {
                    var timerKey = removableKeys[i];
                    timers[timerKey].CompleteTimer();
                    timers.Remove(timerKey);
                    Debug.Log("TimerService.UpdateTimers " + timerKey + " was abandoned, completing it");
                }
            }
        }

        /// <summary>
        /// Main update timer function
        /// </summary>
        public TimerModel UpdateTimer(GSData data)
        {
            if (data == null)
            {
                return null;
            }

            string id = data.GetString("shortCode");
            return UpdateTimer(id, data);
        }

        /// <summary>
        /// Creates a new timer if the timer doesn't already exist
        /// </summary>
        public TimerModel UpdateTimer(string timerId, GSData data)
        {
            // Empty ids and null data are rejected with a log, and no event is raised.
            if (string.IsNullOrEmpty(timerId) || data == null)
            {
                Debug.Log("TimerService.UpdateTimer got invalid timer data");
                return null;
            }

            TimerModel model = null;
            if (timers.TryGetValue(timerId, out model))
            {
                if (Defines.VerboseLogging)
                {
                    Debug.Log("TimerService.UpdateTimer: Updating timer: " + timerId + " data: " + data.JSON);
                }
                model.UpdateTimer(data);
            }
            else
            {
                if (Defines.VerboseLogging)
                {
                    Debug.Log("TimerService.UpdateTimer: Adding timer: " + timerId + " data: " + data.JSON);
                }
                // Existing models are updated in place, so references held elsewhere keep pointing
                // at the live timer; only unknown ids get a new model. timerUpdatedEvent fires in
                // both cases.
                model = new TimerModel(data);
                timers.Add(timerId, model);
            }

            TimerUpdatedEvent(timerId, model);
            return model;
        }

        /// <summary>
        /// Attempts to get a timer, has option to create a timer if it doesn't exist
        /// </summary>
        public TimerModel GetTimer(string timerID, bool createIfNoneExistent = false)
        {
            if (timers.ContainsKey(timerID))
            {
                return timers[timerID];
            }

            if (createIfNoneExistent)
            {
                // A timer created here exists only locally and is completed and removed on the
                // next UpdateTimers unless the server lists the same shortCode.
                TimerModel newTimer = new TimerModel(timerID);
                timers.Add(timerID, newTimer);
                return newTimer;
            }

            return null;
        }

        public Dictionary<string, TimerModel> GetTimers()
        {
            return timers;
        }

        #endregion

        /// <summary>
        /// Main utility function that wraps the magic number and returns a cost where that cost is in seconds
        /// </summary>
        public static int GetCostToSkip(int secondsRemaining)
        {
            //Formula:
            //0 sec == 0
            //1s - 60s == 1
            //1m - 60m == 20
            //1h - 24h == 260
            //> 1d == 1000

            float oneMinute = SECONDS_PER_MINUTE;
            // Band edges in seconds are 60, 3600, 86400 and 604800. Each linear band starts where
            // the previous one ended: 1 at one minute, 20 at one hour, 260 at one day and 1000 at
            // one week.
            float oneHour = oneMinute * MINUTES_PER_HOUR;
            float oneDay = oneHour * HOURS_PER_DAY;
            float oneWeek = oneDay * DAYS_PER_WEEK;

            float cost = 0;

            if (secondsRemaining <= 0)
            {
                cost = 0;
            }
            else if (0 < secondsRemaining && secondsRemaining <= oneMinute)
            {
                cost = 1;
            }
            else if (oneMinute < secondsRemaining && secondsRemaining <= oneHour)
            {
                // Example: 1800 seconds gives 19 / 3540 * 1740 + 1 = 10.34, rounded to 10.
                cost = (19f / (oneHour - oneMinute)) * (secondsRemaining - oneMinute) + 1;
            }
            else if (oneHour < secondsRemaining && secondsRemaining <= oneDay)
            {
                cost = (240f / (oneDay - oneHour)) * (secondsRemaining - oneHour) + 20;
            }
            else
            {
                // This band has no upper bound: two weeks, 1209600 seconds, gives 740 / 518400 *
                // 1123200 + 260 = 1863.3, rounded to 1863.
                cost = (740f / (oneWeek - oneDay)) * (secondsRemaining - oneDay) + 260;
            }

            return Mathf.RoundToInt(cost);
        }

        #region Logging

        public string GetLog(string extra)
        {
            // The header carries the timer count. Each timer's log is prefixed with extra, and the
            // timer is asked to indent its own lines by two more spaces.
            string result = extra + "Timer Service :: Timers :: length : " + timers.Count + " :\n";

            foreach (string key in timers.Keys)
            {
                result = result + extra  + timers[key].GetLog(extra +  "  ");
            }

            return result;
        }

        #endregion

        #region Test Functions
        /// <summary>
        /// Always false in this class.
        /// </summary>
        public bool isTest { get { return false; } }

        #endregion
    }
}
