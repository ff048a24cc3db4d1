/*
 * Copies a player's experience, level and limit values from server data into a UserStatsModel,
 * creating the model when it is null, then signals UserStatsModel that stats changed.
 */
using Backend.Model;
using GameSparks.Core;

namespace Backend.Model
{
    static class StatsModelMapper
    {
        public static UserStatsModel UpdateStats(this UserStatsModel model, GSData data)
        {
            if(model == null)
                model = new UserStatsModel();
            if (data != null)
            {
                if (data.ContainsKey("xp"))
                {
                    // XP and the XP limits are read as longs and the others as ints, through Value
                    // or a cast.
                    model.XP = data.GetLong("xp").Value;
                }

                if (data.ContainsKey("level"))
                {
                    // The stored level is one more than the server's, so server level 0 becomes
                    // level 1.
                    model.level = (int)data.GetInt("level") + 1;
                }

                if (data.ContainsKey("energy_limit"))
                {
                    model.energyLimit = (int)data.GetInt("energy_limit");
                }
                
                if (data.ContainsKey("leagueTickets_limit"))
                {
                    model.leagueTicketLimit = (int)data.GetInt("leagueTickets_limit");
                }

                if (data.ContainsKey("curr_level_limit"))
                {
                    model.currentXPLimit = data.GetLong("curr_level_limit").Value;
                }

                if (data.ContainsKey("next_level_limit"))
                {
                    model.nextXPLimit = data.GetLong("next_level_limit").Value;
                }

            }
            
            // The notification fires even when data is null and nothing changed.
            UserStatsModel.UserStatsUpdatedEvent();
            return model;
        }
    }
}
