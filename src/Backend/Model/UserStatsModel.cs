/*
 * Holds the user's level, XP thresholds, tournament standing, best leaderboard result and the
 * limits for energy and league tickets, plus a static event for announcing stat changes.
 */
using System;

namespace Backend.Model
{
    [Serializable]
    public class UserStatsModel
    {
        public int      level;
        public long     XP;
        public long     currentXPLimit;
        public long     nextXPLimit;
        public int      tournamentDivision;
        public int      tournamentRank;
        public int      bestLeaderBoardPosition;
        public int      bestLeaderBoardArena;
        public int      bestLeaderBoardLevel;
        public int      energyLimit = 10;
        public int      leagueTicketLimit = 5;

        public string   bestLeaderBoardDifficulty = string.Empty;

        public UserStatsModel() {}

        #region UserStatsUpdatedEvent
        public delegate void UserStatsUpdatedEventHandler();
        
        /// <summary>
        /// Static, so every instance shares one subscriber list; UserStatsUpdatedEvent raises it
        /// and does nothing when no handler is attached.
        /// </summary>
        public static event UserStatsUpdatedEventHandler userStatsUpdatedEvent;
        public static void UserStatsUpdatedEvent()
        {
            if(userStatsUpdatedEvent != null) userStatsUpdatedEvent();
        }
        #endregion
    }
}
