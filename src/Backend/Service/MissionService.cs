using System.Collections.Generic;
using GameSparks.Core;
using Backend.Model;
using UnityEngine;

namespace Backend.Service
{
    /// <summary>
    /// The endless missions (one tier of mini missions at a time) and the daily letters, fed by LOAD_PLAYER
    /// and the MSG_PLAYER_MISSION messages.
    /// </summary>
    public class MissionService
    {
        public delegate void PlayerMissionsUpdated();
        public event PlayerMissionsUpdated playerMissionsUpdatedEvent;

        private MissionModel missionModel = new MissionModel();
        private DailyLettersModel dailyLettersModel;

        public MissionModel MissionModel
        {
            get { return missionModel; }
        }

        /// <summary>
        /// Created on first read, since it subscribes to the daily letter timer.
        /// </summary>
        public DailyLettersModel DailyLettersModel
        {
            get
            {
                if (dailyLettersModel == null)
                {
                    dailyLettersModel = new DailyLettersModel();
                }
                return dailyLettersModel;
            }
        }

        private void PlayerMissionsUpdatedEvent()
        {
            if (playerMissionsUpdatedEvent != null)
            {
                playerMissionsUpdatedEvent();
            }
        }

        /// <summary>
        /// A whole mission tier, from the load or a new tier.
        /// </summary>
        public void SetMissionsData(GSData missionTierData)
        {
            missionModel.SetData(missionTierData);
            PlayerMissionsUpdatedEvent();
        }

        public void SetMissionData(string missionId, GSData mission)
        {
            missionModel.SetMissionData(missionId, mission);
            PlayerMissionsUpdatedEvent();
        }

        public void ResetMissionData(string missionId, GSData mission)
        {
            missionModel.ResetMission(missionId);
            if (mission != null)
            {
                missionModel.SetMissionData(missionId, mission);
            }
            PlayerMissionsUpdatedEvent();
        }

        /// <summary>
        /// Marks the mission complete and shows its notification. lastOfTier is set for the last mission of
        /// a tier that was already replaced by the next one: it is no longer in the model, and it completed
        /// the whole tier.
        /// </summary>
        public void SetMissionComplete(string missionId, bool lastOfTier = false)
        {
            if (missionModel.SetMissionComplete(missionId) || lastOfTier)
            {
                int completed = lastOfTier ? missionModel.missions.Length : missionModel.CompletedMissionCount;
                MissionNotificationManager.ShowMissionNotification(missionId, completed);
            }
            PlayerMissionsUpdatedEvent();
        }

        public void SetDailyLettersData(GSData data)
        {
            DailyLettersModel.SetData(data);
        }

        /// <summary>
        /// Buys the mission complete for its skip cost in soft currency; the backend answers with
        /// MSG_PLAYER_MISSION mission_completed and the new balance.
        /// </summary>
        public void SkipMission(string missionId)
        {
            var data = new Dictionary<string, object> { { "MID", missionId } };
            ServiceHelper.SendEventData("PLAYER_MISSION_SKIP", data, (success, response) =>
            {
                if (!success)
                {
                    Debug.LogWarning("MissionService :: SkipMission :: Could not skip mission " + missionId);
                }
            });
        }
    }
}
