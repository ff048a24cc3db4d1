/*
 * Turns a level-up notification into typed fields: the base Message stores title, subtitle, text
 * and payload, and the constructor then copies the XP and the previous, current, next and
 * next-after-next levels, with their limits, out of that same payload.
 */
using GameSparks.Core;

namespace Backend.Model.Message
{
	public class LevelUpMessage : Message
	{
		public LevelUpMessage (string title, string subTitle, string message, GSData data) : base (title, subTitle, message, data)
		{
			// fromLevel and previousLevel read the same key, as do toLevel and currentLevel, so
			// each pair always holds equal values; a missing key makes the nullable cast throw.
			fromLevel = (int) data.GetInt ("prev_level");
			toLevel = (int)data.GetInt("curr_level");

			currentXP = (long) data.GetLong("current_XP");

			currentLevel = (int) data.GetInt("curr_level");
			currentLevelLimit = (long) data.GetLong("curr_level_limit");

			previousLevel = (int) data.GetInt("prev_level");
			previousLevelLimit = (long) data.GetLong("prev_level_limit");

			nextLevel = (int) data.GetInt("next_level");
			nextLevelLimit = (long) data.GetLong("next_level_limit");

			nextAfterNextLevel = (int) data.GetInt("next_next_level");
			nextAfterNextLevelLimit = (long) data.GetLong("next_next_level_limit");


		
		}

		public int fromLevel;
		public int toLevel;

		public long currentXP;

		public int currentLevel;
		public long currentLevelLimit;

		public int previousLevel;
		public long previousLevelLimit;

		public int nextLevel;
		public long nextLevelLimit;

		public int nextAfterNextLevel;
		public long nextAfterNextLevelLimit;
	}
}
