/*
 * Keeps a client-side list of achievements and a map of uncapped progress keyed by base short
 * code, both filled from backend responses. OnConnect requests the full set, and ClaimAchievement
 * sends a claim and rebuilds the list from the reply. UpdateAchievement patches entries already in
 * the list from the passed GSData. A rebuild or update ends by sorting the list, raising the
 * static achievementsLoadedEvent and refreshing the top bar's notifications, so listeners see the
 * sorted list. IsReady is false while the initial load is pending.
 */
using System.Collections.Generic;
using System.Linq;
using Backend.Model;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace Backend.Service
{
    /// <summary>
    ///     The service responsible for Achievements
    /// </summary>
    internal class AchievementsService : ServiceBase
    {
        /// <summary>
        /// Each rebuild or update replaces this with a newly sorted list, so a reference held
        /// elsewhere goes stale.
        /// </summary>
        public List<Achievement> achievements = new List<Achievement>();
        /// <summary>
        /// Keyed by shortCodeBase and never cleared here. A rebuild only overwrites the keys
        /// present in the new data, so entries from earlier loads stay.
        /// </summary>
        public Dictionary<string, int> achievementProgress = new Dictionary<string, int>();

        public override void OnConnect(System.Action<bool> onComplete)
        {
            LoadAchievements(onComplete);
        }

        public override void OnDisconnect()
        {
            base.OnDisconnect();
        }

        private void LoadAchievements(System.Action<bool> onComplete)
        {
            // IsReady stays false while the request is pending and ends up equal to its success.
            IsReady = false;
            ServiceHelper.SendEventData("LOAD_ACHIEVEMENTS",
                ServiceHelper.ServiceRequestOption.Critical, (success, response) =>
                {
                    if (success)
                    {
                        MapAchievementsData(response.ScriptData);
                    }
                    else
                    {
                        Debug.LogError("LoadAchievements Failed: " + response.BaseData.JSON);
                    }

                    IsReady = success;
                    // onComplete is invoked without a null check, so OnConnect callers must pass
                    // one.
                    onComplete(IsReady);
                });
        }

        public void UpdateAchievement(GSData data)
        {
            var achievementsData = data.GetGSDataList("Achievements");
            for (int i = 0, ilen = achievementsData.Count; i < ilen; i++)
            {
                // An entry without a shortCode is logged and skipped. The others update objects
                // already in the list in place; this method adds no new achievements.
                if (achievementsData[i].GetString("shortCode") != null)
                {
                    var achievement =
                        achievements.Find(oFind => oFind.shortCode == achievementsData[i].GetString("shortCode"));
                    achievement.SetData(achievementsData[i]);
                }
                else
                {
                    Debug.LogWarning("Couldn't get achievement data");
                }
            }

            // Sort achievement. 
            // Completed > Percentage > Level.

            achievements = achievements
                .OrderByDescending(item => item.completed)
                .ThenByDescending(item => item.progressPercentage)
                .ThenBy(item => item.level).ToList();

            // Listeners run after the sort: completed first, then higher progressPercentage, then
            // lower level. For example, completed A comes first, then unfinished C at 80 percent
            // level 1, then unfinished B at 80 percent level 2.
            InvokeAchievementsLoadedEvent();

            UIManager.instance.topBarScreen.levelbarOverlay.UpdateNotifications();
        }

        public delegate void AchievementsLoadedEvent();

        /// <summary>
        /// Static, so one subscription covers every instance. Handlers run synchronously inside the
        /// call that rebuilt or updated the list.
        /// </summary>
        public static event AchievementsLoadedEvent achievementsLoadedEvent;

        public static void InvokeAchievementsLoadedEvent()
        {
            if (achievementsLoadedEvent != null)
                achievementsLoadedEvent();
        }

        /// <summary>
        /// The list is copied before the claim so that MapAchievementsData can carry over each
        /// unclaimed achievement's newContent. The copy holds the same objects, so clearing
        /// newContent below also shows in it. A shortCode missing from the list is skipped here and
        /// the request is still sent.
        /// </summary>
        public void ClaimAchievement(string shortCode, System.Action<bool, LogEventResponse> onComplete)
        {
            var eventData = new Dictionary<string, object>();
            eventData.Add("shortCode", shortCode);

            var oldAchievements = new List<Achievement>(achievements);
            var achievement = achievements.Find(oFind => oFind.shortCode == shortCode);
            if (achievement != null)
            {
                Services.HighlightTrailService.SetHaveSeenNotification(achievement.trailID);
                achievement.newContent = false;
            }

            // On failure the list is not rebuilt, and the newContent flag cleared above stays
            // false.
            ServiceHelper.SendEventData("ACHIEVEMENT_CLAIM", eventData, ServiceHelper.ServiceRequestOption.Critical, (success, response) =>
                {
                    if (success)
                    {
                        AnalyticsManager.AchievementUnlocked(shortCode, null);

                        MapAchievementsData(response.ScriptData, oldAchievements);

                        UIManager.instance.highlightTrailManager.UpdateTrails();
                    }
                    else
                    {
                        Debug.LogError("LoadAchievements Failed: " + response.BaseData.JSON);
                    }

                    if (onComplete != null)
                    {
                        onComplete(success, response);
                    }
                });
        }

        /// <summary>
        /// By defualt if shortCode isn't in dictionary the progress will be 0 
        /// </summary>
        /// <param name="shortCodeBase"></param>
        /// <returns></returns>
        public int GetAchievementBaseProgress(string shortCodeBase)
        {
            // Example: if the last rebuild stored 12 for a base code, this returns 12; a base code
            // never stored returns 0.
            if (achievementProgress.ContainsKey(shortCodeBase))
                return achievementProgress[shortCodeBase];
            
            return 0;
        }


        /// <summary>
        ///     Create a list of achievements from the json data with script data
        /// </summary>
        /// <param name="data"></param>
        private void MapAchievementsData(GSData data, List<Achievement> oldAchievements = null)
        {
            // With no Achievements list, the method returns before clearing, so the list, the
            // progress map and the listeners are all left untouched.
            if (data.GetGSDataList("Achievements") == null)
                return;

            achievements.Clear();

            var achievementsData = data.GetGSDataList("Achievements");
            for (int i = 0, ilen = achievementsData.Count; i < ilen; i++)
            {
                // Entries lacking an achievement object are logged and left out of the rebuilt
                // list.
                if (achievementsData[i].GetGSData("achievement") != null)
                {
                    var achievement = new Achievement();
                    achievement.SetData(achievementsData[i]);
                    achievements.Add(achievement);

                    if (oldAchievements != null)
                    {
                        var old = oldAchievements.Find(oFind => oFind.shortCode == achievement.shortCode);

                        // newContent is carried over only to achievements that are still
                        // unclaimed; a claimed one keeps whatever SetData gave it.
                        if (old != null && !achievement.claimed)
                        {
                            achievement.newContent = old.newContent;
                        }
                    }

                    // When several entries share one shortCodeBase, the value from the last of
                    // them wins.
                    achievementProgress[achievement.shortCodeBase] = achievementsData[i]
                        .GetGSData("progress").GetInt("currentUncapped").Value;
                }
                else
                {
                    Debug.LogWarning("Couldn't get achievement data");
                }
            }

            // Sort achievement. 
            // Completed > Percentage > Level.
            achievements = achievements
                .OrderByDescending(item => item.completed)
                .ThenByDescending(item => item.progressPercentage)
                .ThenBy(item => item.level).ToList();

            InvokeAchievementsLoadedEvent();

            UIManager.instance.topBarScreen.levelbarOverlay.UpdateNotifications();
        }

        public bool haveNewContent {
            get
            {
                // True when at least one achievement is completed but not yet claimed.
                // AchievementCount counts the same set, so this equals AchievementCount > 0.
                return achievements.FindAll(oFind => oFind.claimed == false && oFind.completed == true).Count > 0;
            }
        }

        public int AchievementCount
        {
            get
            {
                return achievements.FindAll(oFind => oFind.claimed == false && oFind.completed == true).Count;
            }
        }
    }
}
