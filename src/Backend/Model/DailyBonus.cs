/*
 * Holds one day's entry of the daily bonus, read from GameSparks data.
 */
using UnityEngine;
using GameSparks.Core;

namespace Backend.Model {
	public class DailyBonus {
        public string name;
        public int day;
        public bool claimed;
        public string type;
        public string crate;
        public int amount;
        public bool today;

        // filling the model with the data from the gamesparks data
		public DailyBonus(GSData data) {
			if (data.GetInt ("amount") != null)
				amount = (int)data.GetInt ("amount");
			
			// A missing or non-boolean claimed value reads as false, because null compares unequal
			// to true.
			claimed = data.GetBoolean ("claimed") == true;

			type = data.GetString ("type");
			// Unlike amount, today and crate, day is required: the cast throws when it is absent.
			day = (int)data.GetInt ("day");

			if (data.GetBoolean ("today") != null) {
				today = (bool)data.GetBoolean ("today");
			}

			if (data.ContainsKey ("crate")) {
				crate = data.GetString ("crate");
			}
		}
	}
}
