/*
 * Holds the player's best endless-race score and race count, updated from GameSparks data.
 */
using UnityEngine;
using GameSparks.Core;

namespace Backend.Model {
    /// <summary>
    /// This is the model for the endless races
    /// </summary>
	public class EndlessModel {
		public int highScore;
        public int raceCount = 0;

		public EndlessModel() {

		}

        /// <summary>
        /// Only keys present in the data overwrite the stored values.
        /// </summary>
        public void SetData(GSData data) {
            if(data.ContainsKey("highScore")) {
                highScore = (int)data.GetInt("highScore");
            }

            if(data.ContainsKey("raceCount")) {
                raceCount = (int)data.GetInt("raceCount");
            }
        }
	}
}
