/*
 * Holds one achievement's rewards, text and progress, all filled by SetData from a GSData
 * response. SetData reads the optional "achievement" block for rewards, name, description and
 * short code, then reads the "progress" block. It then derives the progress fraction and
 * recomputes level and shortCodeBase from the "TIER" part of the short code.
 */
using System;
using UnityEngine;
using GameSparks.Core;

namespace Backend.Model
{
	public class Achievement
	{
		#region Accessors
		public string shortCode;
		public string shortCodeBase;
		public string name;
		public string description;
		public float progressPercentage;
        public int progressCurrent;
		public int progressMax;
        public int level;
		public bool completed;
		public bool claimed;
		public string trailID = string.Empty;

		/// <summary>
		/// These nullable rewards stay null when the response has no matching award key, which
		/// tells the caller there is no reward of that kind.
		/// </summary>
		public int? rewardHC;

		public int? rewardSC;

		public int? rewardXP;

		public string rewardItemShortCode;

		public bool newContent;
		#endregion


		public Achievement() 
        {
			
		}

		public void SetData(GSData 	data )
		{
			const bool TRUE = true;

			GSData achievement = data.GetGSData("achievement");
			GSData progress = data.GetGSData("progress");

		    if (achievement != null)
			{
				if (achievement.ContainsKey("currency1Award")) rewardHC = achievement.GetInt("currency1Award").Value;
				if (achievement.ContainsKey("currency2Award")) rewardSC = achievement.GetInt("currency2Award").Value;
				if (achievement.ContainsKey("currency6Award")) rewardXP = achievement.GetInt("currency6Award").Value;
				if (achievement.ContainsKey("virtualGoodAward")) rewardItemShortCode = achievement.GetGSData("virtualGoodAward").GetString("shortCode");
				if (achievement.ContainsKey("name")) name = achievement.GetString("name");
				if (achievement.ContainsKey("description")) description = achievement.GetString("description");
				if (achievement.ContainsKey("shortCode")) shortCode = achievement.GetString("shortCode");
			}

			// Unlike the achievement block, the progress block is read without a null check or key
			// checks.
			progressCurrent = progress.GetInt("current").Value;
			progressMax = progress.GetInt("max").Value;
			level = (int)progress.GetInt("level");
            // GetBoolean gives a nullable bool, so comparing it with true turns a missing value
            // into false.
            completed = progress.GetBoolean("completed") == TRUE;
			claimed = progress.GetBoolean("claimed") == TRUE;
            // The result is a fraction from 0 to 1, not a percentage: 3 of 4 gives 0.75. If
            // progressMax is 0, float division gives Infinity or NaN instead of throwing.
            progressPercentage = ((float)progressCurrent / (float)progressMax);

            // This overwrites the level read from progress. For "RUN_TIER_3", IndexOf("TIER") is
            // 4, so parsing starts at 9, giving level 3 and base "RUN". If parsing fails, TryParse
            // sets level to 0. The short code must contain "_TIER", because IndexOf returning -1
            // makes Substring throw.
            int.TryParse(shortCode.Substring(shortCode.IndexOf("TIER") + 5), out level);
            shortCodeBase = shortCode.Substring(0, shortCode.IndexOf("_TIER"));

        }
	}
}
