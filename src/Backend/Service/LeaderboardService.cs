/*
 * Fetches race leaderboards from the GameSparks backend and turns each returned entry into a
 * LeaderboardItem for the caller. Each public fetch method builds a request capped at 100 entries
 * and sends it. On success it passes the response data through a GetFormatedLeaderboardData
 * overload, which builds one LeaderboardItem per entry. The tier-and-level helpers only compose a
 * leaderboard short code and forward to the matching ById method. Results arrive asynchronously
 * through the callback as (true, items) or (false, null).
 */
using System;
using System.Collections.Generic;
using Backend.Util;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Backend.Service
{
    public class LeaderboardService
    {
        /// <summary>
        /// One display row of a leaderboard; with the default constructor all numbers are 0 and
        /// trackingTime is true.
        /// </summary>
        public class LeaderboardItem
        {
            public string id;
            public long rank;
            public string name;
            public string country;
            public long finishTime;
            public long value;
            public int level;
            public bool isPlayer;
            /// <summary>
            /// True when the row ranks by finishTime, false when it ranks by value; only the
            /// matching field is filled and the other stays 0.
            /// </summary>
            public bool trackingTime = true;

            public LeaderboardItem() {}

            /// <summary>
            /// Builds a row from an around-me entry. The entry must carry a rank and a number under
            /// trackerKey, since reading .Value of an empty nullable throws; USER_LEVEL may be
            /// absent, and then level is 0.
            /// </summary>
            public LeaderboardItem(GameSparks.Api.Responses.AroundMeLeaderboardResponse._LeaderboardData data, string trackerKey)
            {
                id   = data.UserId;
                name = data.UserName;
                // A non-empty COUNTRY_FLAG script value wins over the player's platform country.
                if(!String.IsNullOrEmpty(data.GetStringValue("COUNTRY_FLAG")))
                {
                    country = data.GetStringValue("COUNTRY_FLAG");
                }
                else
                {
                    country = data.Country;
                }
                rank = data.Rank.Value;
                if(trackerKey == "FINISH_TIME")
                {
                    finishTime = data.GetNumberValue("FINISH_TIME").Value;
                    trackingTime = true;
                }
                else
                {
                    value = data.GetNumberValue(trackerKey).Value;
                    trackingTime = false;
                }
                level = data.GetNumberValue("USER_LEVEL").HasValue ? (int)data.GetNumberValue("USER_LEVEL").Value : 0;
                // Marks the signed-in user's own row, so Services.UserService.User must be set
                // when the row is built.
                isPlayer = Services.UserService.User.id == id;
            }

            /// <summary>
            /// Same mapping as the around-me constructor, for entries of a plain leaderboard data
            /// response.
            /// </summary>
            public LeaderboardItem(GameSparks.Api.Responses.LeaderboardDataResponse._LeaderboardData data, string trackerKey)
            {
                id   = data.UserId;
                name = data.UserName;
                if(!String.IsNullOrEmpty(data.GetStringValue("COUNTRY_FLAG")))
                {
                    country = data.GetStringValue("COUNTRY_FLAG");
                }
                else
                {
                    country = data.Country;
                }
                rank = data.Rank.Value;
                if(trackerKey == "FINISH_TIME")
                {
                    finishTime = data.GetNumberValue("FINISH_TIME").Value;
                    trackingTime = true;
                }
                else
                {
                    value = data.GetNumberValue(trackerKey).Value;
                    trackingTime = false;
                }
                level = data.GetNumberValue("USER_LEVEL").HasValue ? (int)data.GetNumberValue("USER_LEVEL").Value : 0;
                isPlayer = Services.UserService.User.id == id;
            }
        }
        /// <summary>
        /// Example: tierId "gold" and levelId "3" give the short code
        /// LB_RACE_RESULTS_GLOBAL.LEAGUE.GOLD.LEVEL.3. Only the tier is upper-cased, and tierId
        /// must not be null.
        /// </summary>
        public static void GetLeaderboardForTierAndLevel(string tierId, string levelId, Action<bool, LeaderboardItem[]> callback, string trackerKey = "FINISH_TIME")
        {
            GetLeaderboardForId("LB_RACE_RESULTS_GLOBAL.LEAGUE."+tierId.ToUpper()+".LEVEL."+levelId, callback, trackerKey);
        }
        /// <summary>
        /// Requests up to 100 entries of the named leaderboard; trackerKey decides which score
        /// field of every row is filled.
        /// </summary>
        public static void GetLeaderboardForId(string leaderboardId, Action<bool, LeaderboardItem[]> callback, string trackerKey = "FINISH_TIME")
        {
            new LeaderboardDataRequest()
                .SetLeaderboardShortCode(leaderboardId)
                .SetEntryCount(100)
                .Send((responce) => {
                    // The callback is optional; on any error it gets false and a null array, not
                    // an empty one.
                    if(!responce.HasErrors)
                    {
                        if(callback != null)
                        {
                            callback(true, GetFormatedLeaderboardData(responce.Data, trackerKey));
                        }
                    }
                    else
                    {
                        if(callback != null)
                        {
                            callback(false, null);
                        }
                    }
                });
        }

        public static void GetLeaderboardAroundMeForTierAndLevel(string tierId, string levelId, Action<bool, LeaderboardItem[]> callback, string trackerKey = "FINISH_TIME")
        {
            GetLeaderboardAroundMeForId("LB_RACE_RESULTS_GLOBAL.LEAGUE."+tierId.ToUpper()+".LEVEL."+levelId, callback, trackerKey);
        }
        /// <summary>
        /// Asks for up to 100 entries around the signed-in player and also for the first 100
        /// entries, then maps them with the around-me overload.
        /// </summary>
        public static void GetLeaderboardAroundMeForId(string leaderboardId, Action<bool, LeaderboardItem[]> callback, string trackerKey = "FINISH_TIME")
        {
            new AroundMeLeaderboardRequest()
                .SetLeaderboardShortCode(leaderboardId)
                .SetEntryCount(100)
                .SetIncludeFirst(100)
                .Send((responce) => {
                    if(!responce.HasErrors)
                    {
                        if(callback != null)
                        {
                                    callback(true, GetFormatedLeaderboardData(responce.Data, trackerKey));
                        }
                    }
                    else
                    {
                        if(callback != null)
                        {
                            callback(false, null);
                        }
                    }
                });
        }

        /// <summary>
        /// Same flow as GetLeaderboardForId, but the request carries the social flag, and server
        /// errors are logged with their JSON before false is reported.
        /// </summary>
        public static void GetSocialLeaderboardForId(string leaderboardId, Action<bool, LeaderboardItem[]> callback, string trackerKey = "FINISH_TIME")
        {
            new SocialLeaderboardDataRequest()
                .SetLeaderboardShortCode(leaderboardId)
                .SetSocial(true)
                .SetEntryCount(100)
                .SetIncludeFirst(100)
                .Send((responce) => {
                    if(!responce.HasErrors)
                    {
                        if(callback != null)
                        {
                                    callback(true, GetFormatedLeaderboardData(responce.Data, trackerKey));
                        }
                    }
                    else
                    {
                        if(callback != null)
                        {
                            UnityEngine.Debug.Log("Error fetching friend leaderboard : " + responce.Errors.JSON);
                            callback(false, null);
                        }
                    }
                });
        }

        /// <summary>
        /// Keeps entries in the order the server returned them, and an empty result gives an empty
        /// array. There are two overloads because the two response types expose distinct entry
        /// classes; the compiler picks one by the type of responce.Data.
        /// </summary>
        private static LeaderboardItem[] GetFormatedLeaderboardData(GSEnumerable<LeaderboardDataResponse._LeaderboardData> data, string trackerKey = "FINISH_TIME")
        {
            List<LeaderboardItem> items = new List<LeaderboardItem>();
            foreach (LeaderboardDataResponse._LeaderboardData d in data)
            {
                items.Add(new LeaderboardItem(d, trackerKey));
            }
            return items.ToArray();
        }

        private static LeaderboardItem[] GetFormatedLeaderboardData(GSEnumerable<AroundMeLeaderboardResponse._LeaderboardData> data, string trackerKey = "FINISH_TIME")
        {
            List<LeaderboardItem> items = new List<LeaderboardItem>();
            foreach (AroundMeLeaderboardResponse._LeaderboardData d in data)
            {
                items.Add(new LeaderboardItem(d, trackerKey));
            }
            return items.ToArray();
        }
    }
}
