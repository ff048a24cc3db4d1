/*
 * Stores one tournament season: its id, whether it is active, and three parallel arrays that give
 * the level, difficulty tier and background index for each division. UpdateData fills them from
 * GameSparks data, and the getters read them by division index with bounds checks.
 */
using System.Collections.Generic;
using GameSparks.Core;

namespace Backend.Model
{
    public class TournamentSeasonModel
    {
        public int      id = -1; 
        public bool     isActive;
        public string[] levels;
        public string[] difficulties;
        public int[]    backgrounds;

        public TournamentSeasonModel() {}

        public void UpdateData(GSData data)
        {
            if(data.ContainsKey("id")) id = data.GetInt("id").Value;
            if(data.ContainsKey("isActive")) isActive = data.GetBoolean("isActive").Value;

            // All three arrays are rebuilt with one slot per entry, so index j in each refers to
            // the same division; an entry without backgroundIndex leaves 0 in its slot.
            if(data.ContainsKey("levels"))
            {
                // Levels
                List<GSData> list = data.GetGSDataList("levels");
                int len           = list.Count;

                levels        = new string[len];
                difficulties  = new string[len];
                backgrounds   = new int[len];

                for(int j=0;j<len;j++) 
                {
                    levels[j] = list[j].GetString("levelId");
                    difficulties[j] = list[j].GetString("tier");

                    if(list[j].ContainsKey("backgroundIndex")) backgrounds[j] = list[j].GetInt("backgroundIndex").Value;
                }
            }
        }

        /// <summary>
        /// Only levels is cleared here; difficulties and backgrounds keep their last values.
        /// </summary>
        public void Clear()
        {
            id       = -1;
            isActive = false;
            levels   = null;
        }

        /// <summary>
        /// Out-of-range or unloaded lookups give an empty string; for example, index 3 with three
        /// levels loaded returns empty.
        /// </summary>
        public string GetLevelForDivision(int idx)
        {
            if(levels != null && idx >= 0 && idx < levels.Length) return levels[idx];
            return string.Empty;
        }

        public string GetDifficultyForDivision(int idx)
        {
            // Like GetLevelForDivision, this returns an empty string if no
            // "levels" data has been loaded yet.
            if(difficulties != null && idx >= 0 && idx < difficulties.Length) return difficulties[idx];
            return string.Empty;
        }

        /// <summary>
        /// Returns 0 when the index is out of range or nothing is loaded, the same value held by a
        /// division without backgroundIndex.
        /// </summary>
        public int GetBackgroundForDivision(int idx)
        {
            if(backgrounds != null && idx >= 0 && idx < backgrounds.Length) return backgrounds[idx];
            return 0;
        }
    }
}
