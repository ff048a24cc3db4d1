/*
 * Fills a GhostModel from server data. UpdateGhostDetails copies player, placement and location
 * fields, while UpdateSkills and UpdateCustomization create the nested skill and customization
 * models on first use and hand the data to their own mappers. Only keys that are present overwrite
 * fields. UpdateGhostDetails accepts a null ghost and returns a new one; the other two dereference
 * ghost and so need a non-null one.
 */
using Backend.Model;
using GameSparks.Core;

namespace Backend.Model
{
    static class GhostModelMapper
    {
        public static GhostModel UpdateGhostDetails(this GhostModel ghost, GSData data)
        {
            if(ghost == null)
            {
                ghost = new GhostModel();
            }
            if (data != null)
            {
                // The id is a nested object with its string under $oid, the MongoDB extended-JSON
                // form; both levels must exist, or ghostId stays unchanged.
                if (data.ContainsKey("_id") && data.GetGSData("_id").ContainsKey("$oid"))
                {
                    ghost.ghostId = data.GetGSData("_id").GetString("$oid");
                }

                if (data.ContainsKey("uploadId"))
                {
                    ghost.uploadId = data.GetString("uploadId");
                }

                if (data.ContainsKey("playerId"))
                {
                    ghost.playerId = data.GetString("playerId");
                }

                if (data.ContainsKey("playerDisplayName"))
                {
                    ghost.playerDisplayName = data.GetString("playerDisplayName");
                }

                // Numeric fields are read through Value or a cast, so each present key must hold a
                // number of the expected type.
                if (data.ContainsKey("playerLevel"))
                {
                    ghost.playerLevel = data.GetInt("playerLevel").Value;
                }

                if (data.ContainsKey("country"))
                {
                    ghost.nationality = data.GetString("country");
                }

                if (data.ContainsKey("finishPos"))
                {
                    ghost.finishPos = data.GetInt("finishPos").Value;
                }

                if (data.ContainsKey("finishTime"))
                {
                    ghost.finishTime = data.GetLong("finishTime").Value;
                }

                // The short codes are stored as arenaId and levelId, and league is stored as
                // tierId.
                if (data.ContainsKey("arenaShortCode"))
                {
                    ghost.arenaId = data.GetString("arenaShortCode");
                }

                if (data.ContainsKey("levelShortCode"))
                {
                    ghost.levelId = data.GetString("levelShortCode");
                }

                if (data.ContainsKey("league"))
                {
                    ghost.tierId = (int)data.GetInt("league");
                }
            }

            return ghost;
        }

        public static GhostModel UpdateSkills(this GhostModel ghost, GSData data)
        {
            if (ghost.skills == null)
            {
                ghost.skills = new SkillModel();
            }

            ghost.skills.UpdateSkills(data);
            return ghost;
        }

        public static GhostModel UpdateCustomization(this GhostModel ghost, GSData data)
        {
            if (ghost.customization == null)
            {
                ghost.customization = new CustomizationModel();
            }

            // The return value can be ignored because customization is non-null here, so the
            // mapper updates that same instance.
            ghost.customization.UpdateCustomization(data);

            return ghost;
        }
    }
}
