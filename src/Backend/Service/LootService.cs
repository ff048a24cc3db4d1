/*
 * Holds the player's loot crates as fetched from the backend. GetLootCrates and ConsumeLootCrate
 * both empty the list and send an event. On success they rebuild the list from the "crates" entry
 * in the response's script data, one LootCrateModel per element. GetCrates and the callbacks all
 * hand out this same list instance, so later calls change what earlier holders see.
 */
using System.Collections.Generic;
using Backend.Model;
using Backend.Util;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace Backend.Service
{
    internal class LootService
    {
        public delegate void NewLootCrate(LootCrateModel crate);
        public event NewLootCrate  newLootCrateEvent;
        public void NewLootCrateEvent(LootCrateModel crate)
        {
            if (this.newLootCrateEvent != null)
                this.newLootCrateEvent(crate);
        }

        public delegate void LootCratesLoaded(List<LootCrateModel> crates);
        public event   LootCratesLoaded lootCratesLoadedEvent;

        public void LootCratesLoadedEvent(List<LootCrateModel> crates)
        {
            if (this.lootCratesLoadedEvent != null)
                this.lootCratesLoadedEvent(crates);
        }

        /// <summary>
        /// Extra new-content flag set from outside through haveNewContent; it is reset when a
        /// loaded crate list is empty.
        /// </summary>
        private bool                 m_haveContent = false;
        private List<LootCrateModel> crates = new List<LootCrateModel>();
        public Dictionary<string, string> trailIDs = new Dictionary<string, string>();
        /// <summary>
        /// The list is emptied before sending, so it stays empty until a successful response
        /// refills it. On failure nothing is refilled and no analytics is recorded.
        /// </summary>
        public void ConsumeLootCrate(string lootCrateId, LootCrateModel.Rarity rarity)
        {
            ClearData();
            Dictionary<string, object> eventAttributes = new Dictionary<string, object>{
                {"LOOT_ID", lootCrateId}
            };
            ServiceHelper.SendEventData("LOOT_CONSUME", eventAttributes,(success, response) => {
                if(success)
                {
                    AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "LOOT_CONSUME", 1f, lootCrateId, rarity.ToString(), null, null, null);
                    UpdateData(response.ScriptData);
                }
            });
        }

        public void GetLootCrates(LootCratesLoaded callback)
        {
            ClearData();
            ServiceHelper.SendEventData("LOOT_GETALL", (success, response) => {
                if(success)
                {
                    UpdateData(response.ScriptData);
                }
                // Invoked on success and failure alike, and after a failed request it receives the
                // emptied list; callback must not be null.
                callback(crates);
            });
        }

        private void ClearData()
        {
            crates.Clear();
        }

        private void UpdateData(GSData data)
        {
            ClearData();
            List<GSData> crateData = data.GetGSDataList("crates");
            UpdateData(crateData);
        }
        private void UpdateData(List<GSData> data)
        {
            // Zero entries add nothing and only clear m_haveContent.
            if (data.Count>0)
            for(int i = 0; i < data.Count; i++)
            {
                crates.Add(LootCrateFactory(data[i]));
            }
            else if(m_haveContent) m_haveContent=false;
        }

        public List<LootCrateModel> GetCrates()
        {
            return crates;
        }

        public int crateCount {get {return crates.Count;}}
        /// <summary>
        /// True while any crate is loaded, or while the flag set from outside is on.
        /// </summary>
        public bool haveNewContent {get{return crates.Count>0 || m_haveContent;} set{ m_haveContent = value;}}

        public static LootCrateModel LootCrateFactory(GSData data)
        {
            return new LootCrateModel(data);
        }
    }
}
