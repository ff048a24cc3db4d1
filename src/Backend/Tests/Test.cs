/*
 * Manual test MonoBehaviour for the backend. Once services report ready, it subscribes to loot
 * messages and tries to start a trainer crew mission chosen by short code. Its other public
 * handlers log race, inventory and ghost data, build a sample race model, or consume a received
 * loot crate.
 */
using Backend.Model;
using Backend.Model.Inventory;
using Backend.Model.Message;
using Backend.Service;
using Backend.Util;
using Facebook.Unity;
using GameSparks.RT;
using Ionic;
using Ionic.Zip;
using System.Collections.Generic;
using UnityEngine;
using Backend;
namespace Backend.Tests
{
    class Test : MonoBehaviour
    {
        private void Awake()
        {
            // Subscribing in Awake means the ready event raised at the end of startup is not
            // missed.
            Services.servicesReadyEvent += OnServicesReadyEvent;
        }
        private void OnServicesReadyEvent(bool available)
        {
            // This runs on every true event, so each reconnect adds the loot handler again and
            // retries the mission.
            if (available)
            {


                Services.MessageService.newLootEvent += OnLootMessage;

                string shortCode = "M_TM1";


                CrewMemberModel trainer = Services.UserService.GetUser().GetCrewMember(CrewMemberType.Trainer);
                // The mission is looked up only when a trainer exists; a missing mission is
                // silently skipped.
                if (trainer != null)
                {
                    CrewMemberMissionModel mission = trainer.GetMissionByShortCode(shortCode);
                    if (mission != null)
                    {
                        Services.CrewService.StartMission(CrewMemberType.Trainer, mission, (success) =>
                        {
                            Debug.Log($"Was mission started? {success}");
                        });
                    }
                }
                else
                {
                    Debug.Log("Crew member does not exist!");
                }
            }


        }

        public void OnRaceStarted(string sessionId, bool trainingMode)
        {
            Debug.Log($"Race ID = {sessionId} Training mode={trainingMode}");

            // Fills a race model with fixed sample values and stamps it with the current Unix time
            // in seconds.
            RaceModel race = new RaceModel();
            race.sessionKey = sessionId;
            race.finishPos = 1;
            race.finishTime = 20;
            race.raceMode = "regular";
            race.raceEndTime = Common.EpochTimestamp();
            race.totalScore = 22000;
            race.totalCoin = 15150;
            race.totalXP = 22500;

        }

        public void OnRaceEnded(bool valid)
        {
            Debug.Log($"Race end result validation = {valid}");
        }

        public void OnLootMessage(LootMessage message)
        {
            Debug.Log("New loot RECEIVED!");
            Debug.Log(message);

            string lootId = message.lootCrate.id;
            Debug.Log(lootId);

            // The received crate is consumed right away, using its id and rarity.
            Services.LootService.ConsumeLootCrate(lootId, message.lootCrate.rarity);
        }

        public void OnInventoryReady()
        {
            Debug.Log("INVENTORY READY");

            List<InventoryItem> inventory = Services.StoreService.inventory;
            foreach (var item in inventory)
            {
                Debug.Log(item.name);
                Debug.Log(item.ownedByUser);
                Debug.Log(item.amountOwnedByUser);
            }
        }

        public void OnGhostsReady(List<Model.GhostModel> ghosts)
        {
            Debug.Log("GHOSTS READY");
            foreach (Model.GhostModel model in ghosts)
            {
                Debug.Log("TEST: " + model.downloadURL);
            }
        }




        public void OnLevelsSynced()
        {
        }
    }
}
