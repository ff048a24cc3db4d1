/*
 * Tracks the player's daily letter progress and keeps it in step with GameSparks. On creation it
 * subscribes to the daily letter timer, and when the timer's hash code differs from the stored one
 * it requests fresh data. SetData stores the letter count, hash code, completion and crate rarity,
 * then raises dailyLettersUpdatedEvent. AddLetter increments the count locally and, by default,
 * sends it to the server, whose reply is applied through SetData.
 */
namespace Backend.Model {
    using System.Collections.Generic;
    using GameSparks.Core;
    using UnityEngine;
    using GameSparks.Api.Responses;

    /// <summary>
    /// This is the model for the daily letters
    /// </summary>
    public class DailyLettersModel {

        public delegate void DailyLettersUpdated();
        public event DailyLettersUpdated dailyLettersUpdatedEvent;
        public int currentLetter;
        public int hashCode;
        public bool completed;
        public LootCrateModel.Rarity lootCrateRarity;
        private TimerModel timer;

        public DailyLettersModel() {
            this.timer = Services.TimerService.GetTimer("dailyLetterTimer", true);
            timer.timerUpdatedEvent += this.OnDailyLettersTimerUpdated;
        }

        public void DailyLettersUpdatedEvent() {
            // Checks for subscribers before raising the event, so a model with no listeners does
            // not throw.
            if (this.dailyLettersUpdatedEvent != null) {
                this.dailyLettersUpdatedEvent();
            }
        }

        /// <summary>
        /// set the data from the story data
        /// </summary>
        public void SetData(GSData data) {
			if(data.ContainsKey("letter")) {
                currentLetter = (int)data.GetInt("letter");
			}

            if(data.ContainsKey("hashCode")) {
                hashCode = (int)data.GetInt("hashCode");
            }

            if(data.ContainsKey("completed")) {
                completed = (bool)data.GetBoolean("completed");
            }

            if(data.ContainsKey("rewards")) {
                List<GSData> rewards = data.GetGSDataList("rewards");
                // Only the first reward's shortCode sets the crate rarity.
                lootCrateRarity = LootCrateModel.ConvertRarityString(rewards[0].GetString("shortCode"));
            }

            // The event is raised on every call, even when none of the keys were present.
            this.DailyLettersUpdatedEvent();
        }

        private void OnDailyLettersTimerUpdated() {
            // A hash code that differs from the stored one triggers a fetch of the latest letter
            // data; an equal one does nothing.
            if(timer.hashCode != this.hashCode) {
                UnityEngine.Debug.Log("The timer for the daily letters have been updated. Will load new data");
                GetLatestData();
            }
        }

        /// <summary>
        /// add letter to the current count
        /// </summary>
        public void AddLetter(bool notifyGS = true) {
            // Example: with currentLetter 3, AddLetter() makes it 4 and sends LETTER 4, while
            // AddLetter(false) changes only the local count.
            currentLetter++;

            if(notifyGS) {
                NotifyGameSparks();
            }
        }

        /// <summary>
        /// make a call to gamesparks to add the letter
        /// </summary>
        public void NotifyGameSparks() {
			Dictionary<string, object> data = new Dictionary<string, object> { { "LETTER", currentLetter } };

			ServiceHelper.SendEventData("PLAYER_SET_LETTER", data, (success, response) => {
				if (success) {
					this.SetData(response.ScriptData.GetGSData("result"));
					// A completed sequence shows 6 in the notification instead of the current
					// letter.
					MissionNotificationManager.ShowDailyLetters(completed ? 6 : this.currentLetter);
				}
			});
        }

        public void GetLatestData() {
            ServiceHelper.SendEventData("PLAYER_GET_LETTER", (success, response) => {
                if(success) {
                    if(response.ScriptData != null) {
                        if(response.ScriptData.ContainsKey("currentDailyLetter")) {
                            SetData(response.ScriptData.GetGSData("currentDailyLetter"));
                        }
                    }
                }
            });
        }
    }
}
