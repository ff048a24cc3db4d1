// The start: the scenes of the build. No scene files exist, so each scene names the root objects it holds;
// the engine stand-in gives their serialized references blank objects, as the scene would have wired them.
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Scenes
    {
        /// <summary>Registers the scenes in build order: the bootstrap scene is index 0, "Main" index 1.</summary>
        public static void Register()
        {
            // Each customization bundle holds one asset of its slot's type, whose id is its name.
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.SUIT_FOLDER, Customization<SuitCustomizationData>);
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.HEAD_FOLDER, Customization<HeadCustomizationData>);
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.EMOTE_FOLDER, Customization<EmoteCustomizationData>);
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.TRAIL_FOLDER, Customization<TrailCustomizationData>);
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.PROJECTILE_FOLDER, Customization<ProjectileCustomizationData>);

            Engine.AddScene("Bootstrap", () =>
            {
                new GameObject("GameLoader", typeof(GameLoader));
            });

            Engine.AddScene(LevelManager.MAIN_SCENE, () =>
            {
                new GameObject("GameManager", typeof(GameManager));
                new GameObject("Main Camera", typeof(Camera), typeof(Lorviro.IBCamera), typeof(InterpolatedTransform)).tag = "MainCamera";
                new GameObject("Player", typeof(MIMPlayer), typeof(InterpolatedTransform));
                new GameObject("SimulationManager", typeof(SimulationManager));
                new GameObject("LoadingSequence", typeof(LoadingSequence));
                new GameObject("LoadingPipe", typeof(LoadingPipe));
                new GameObject("EndOfRaceSequence", typeof(EndOfRaceSequence));
                new GameObject("ObjectPool", typeof(ObjectPool));
                new GameObject("AudioManager", typeof(AudioManager));
                new GameObject("EnvironmentManager", typeof(EnvironmentManager));
                new GameObject("WeatherManager", typeof(WeatherManager));
                new GameObject("LevelDirectionalLight", typeof(Light), typeof(LevelDirectionalLight));
                new GameObject("LevelManager", typeof(LevelManager));
            });

            Engine.AddScene(LevelManager.UI_SCENE, () =>
            {
                new GameObject("EventSystem", typeof(EventSystem));
                var ui = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(UIManager)).GetComponent<UIManager>();
                ui.icons = Icons(IconData.UiIconCollections.Icons);
                ui.flags = Icons(IconData.UiIconCollections.Flags);
                ui.levels = Icons(IconData.UiIconCollections.LevelImages);
                ui.currencies = Icons(IconData.UiIconCollections.Currencies);
                ui.popupImages = Icons(IconData.UiIconCollections.popupImages);
                ui.crewScreen = CrewScreen(ui.transform);
                ui.shopPanel = ShopPanel(ui.transform);
                // The crate screen with its reward panel (an object of its own, which hides itself between rewards).
                ui.lootCrateScreen = UiChild<LootCrateScreen>("lootCrateScreen", ui.transform);
                ui.lootCrateScreen.engramPanel = UiChild<EngramPanel>("engramPanel", ui.lootCrateScreen.transform);
            });

            Engine.AddScene(LevelManager.LOCKER_ROOM, () =>
            {
                var lockerRoom = new GameObject("LockerRoomManager", typeof(LockerRoomManger)).GetComponent<LockerRoomManger>();
                // The camera sits under a rig of its own: LockerRoomCamera.SetActive toggles its parent too.
                var cameraRig = new GameObject("LockerRoomCameraRig");
                lockerRoom.lockerRoomCamera = new GameObject("lockerRoomCamera", typeof(Camera), typeof(LockerRoomCamera)).GetComponent<LockerRoomCamera>();
                lockerRoom.lockerRoomCamera.transform.SetParent(cameraRig.transform, false);
                // It is the main camera while the race camera is off (the loot crate takes Camera.main).
                lockerRoom.lockerRoomCamera.tag = "MainCamera";
                lockerRoom.lootCratePrefab = LootCratePrefab();
                // The room (where the crate stands) and the share backdrop are objects of their own.
                lockerRoom.lockerRoomHolder = new GameObject("lockerRoomHolder");
                lockerRoom.shareBackground = new GameObject("shareBackground", typeof(MeshRenderer));
                lockerRoom.shareBackground.SetActive(false);
                lockerRoom.crewMemberHolder = CrewMemberHolder();
            });

            Engine.AddScene(LevelManager.INTRO_SCENE, () =>
            {
                new GameObject("StoryManager", typeof(StoryManager));
            });

            Engine.AddScene(LevelManager.PROCEDURAL, () =>
            {
                new GameObject("LevelData", typeof(LevelData));
                new GameObject("LevelBuilder", typeof(LevelBuilder));
            });

            // Level scenes are named by the server's level ids.
            Engine.UnknownScene = name => () =>
            {
                new GameObject("LevelData", typeof(LevelData));
            };
        }

        /// <summary>The shop with its four tabs; the loot tab holds a crate card for each rarity the store sells.</summary>
        private static ShopPanel ShopPanel(Transform canvas)
        {
            var shop = UiChild<ShopPanel>("shopPanel", canvas);
            shop.offersPanel = UiChild<OffersPanel>("offersPanel", shop.transform);
            shop.offersPanel.storePrefabHC = Prefab("ShopItemOffer");
            shop.currencyPanel = UiChild<CurrencyPanel>("currencyPanel", shop.transform);
            shop.currencyPanel.storePrefabHC = Prefab("ShopItemHardCurrency");
            shop.currencyPanel.storePrefabSC = Prefab("ShopItemSoftCurrency");
            shop.ticketsPanel = UiChild<LiveTicketsPanel>("ticketsPanel", shop.transform);
            shop.ticketsPanel.storePrefabHC = Prefab("ShopItemLiveTickets");
            shop.lootPanel = UiChild<LootBoxPanel>("lootPanel", shop.transform);
            var rarities = new[] { Backend.Model.Inventory.InventoryItem.ItemRarities.Common, Backend.Model.Inventory.InventoryItem.ItemRarities.Rare, Backend.Model.Inventory.InventoryItem.ItemRarities.Epic };
            shop.lootPanel.loot = new ShopItemLoot[rarities.Length];
            for (int i = 0; i < rarities.Length; i++)
            {
                shop.lootPanel.loot[i] = UiChild<ShopItemLoot>("loot" + rarities[i], shop.lootPanel.transform);
                shop.lootPanel.loot[i].rarity = rarities[i];
            }
            // The tabs are saved hidden; the shop shows the one it opens on.
            foreach (ScreenBase tab in new ScreenBase[] { shop.offersPanel, shop.currencyPanel, shop.ticketsPanel, shop.lootPanel })
            {
                tab.gameObject.SetActive(false);
            }
            return shop;
        }

        /// <summary>The crew's elevator with the holder that rides it, and a model prefab for each member the server has.</summary>
        private static CrewMemberHolder CrewMemberHolder()
        {
            var holder = new GameObject("crewMemberHolder", typeof(CrewMemberHolder)).GetComponent<CrewMemberHolder>();
            holder.elevator = new GameObject("elevator", typeof(CrewElevator)).GetComponent<CrewElevator>();
            var members = new[] { "trainer", "loot", "boost" };
            holder.prefabs = new CrewMemberHolder.CrewMemberPrefabData[members.Length];
            for (int i = 0; i < members.Length; i++)
            {
                holder.prefabs[i] = new CrewMemberHolder.CrewMemberPrefabData { memberID = members[i], prefab = Resources.Load<GameObject>("Crew/" + members[i]) };
            }
            return holder;
        }

        /// <summary>A prefab a scene refers to: its art is missing, so it is blank (it gives any component asked of it).</summary>
        private static GameObject Prefab(string name)
        {
            return Resources.Load<GameObject>(name);
        }

        /// <summary>
        /// A prefab holding the script, with its parts as objects of their own (a crate or booster icon copies its
        /// level mark into its level holder, so the two must not be the icon's own object).
        /// </summary>
        private static GameObject Prefab<T>() where T : Component
        {
            return Resources.Load<T>(typeof(T).Name).gameObject;
        }

        /// <summary>
        /// The loot crate: a prefab whose light is one (blank) renderer, whose button and orbs refer to the crate
        /// itself, and whose orbs take their places at the orb controller (up to six items a crate).
        /// </summary>
        private static GameObject LootCratePrefab()
        {
            var crate = Resources.Load<LootCrateController>("LootCrate");
            crate.lightRenderers = new[] { crate.bottomGlow };
            // Its debug level object is not set in the build (set, the crate opens without the server).
            crate.TestLevelObject = null;
            foreach (Component part in new Component[] { crate.button, crate.orbController })
            {
                // A blank part was given the scripts its references asked for (a crate of its own and the
                // other parts); a part holds its own script only and shares the one crate.
                foreach (MonoBehaviour script in part.GetComponents<MonoBehaviour>())
                {
                    if (script != part)
                    {
                        Object.DestroyImmediate(script);
                    }
                }
            }
            crate.button.lootCrateController = crate;
            crate.orbController.lootcrateController = crate;
            crate.orbController.orbHolders = new Transform[6];
            for (int i = 0; i < crate.orbController.orbHolders.Length; i++)
            {
                crate.orbController.orbHolders[i] = crate.orbController.transform;
            }
            return crate.gameObject;
        }

        /// <summary>The row of a crew mission: a blank prefab whose reward icons are prefabs with parts of their own.</summary>
        private static GameObject MissionRowPrefab()
        {
            GameObject prefab = Prefab("SendCrewOnMissionRow");
            var row = prefab.GetComponent<SendCrewOnMissionRow>();
            row.lootRewardPrefab = Prefab<LootRewardIcon>();
            row.boostRewardPrefab = Prefab<BoostRewardIcon>();
            return prefab;
        }

        /// <summary>A UI object of a scene holding the component, under the parent.</summary>
        private static T UiChild<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(T));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>();
        }

        /// <summary>A customization asset: its art is missing, so it holds its id (and an emote a blank clip).</summary>
        private static T Customization<T>(string id) where T : CustomizationData
        {
            var data = ScriptableObject.CreateInstance<T>();
            data.name = id;
            data.id = id;
            if (data is EmoteCustomizationData emote)
            {
                emote.emote = new AnimationClip { name = id };
            }
            return data;
        }

        /// <summary>An icon collection asset of the UI scene: its art is missing, so it holds its Default entry.</summary>
        private static IconData Icons(IconData.UiIconCollections collection)
        {
            var data = ScriptableObject.CreateInstance<IconData>();
            data.name = collection.ToString();
            data.collectionIdentifier = collection;
            data.icons = new[] { new IconData.iconInfo { imageID = "Default", image = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) } };
            return data;
        }

        /// <summary>
        /// The crew screen, saved hidden: its style assets, one a crew member (dialogues and crew panels look
        /// them up by id), and its bottom bar's buttons for the members the server has.
        /// </summary>
        private static CrewScreen CrewScreen(Transform canvas)
        {
            var screen = UiChild<CrewScreen>("crewScreen", canvas);
            screen.gameObject.SetActive(false);
            screen.sendOnMissionPanel = UiChild<SendCrewOnMissionPanel>("sendOnMissionPanel", screen.transform);
            screen.sendOnMissionPanel.rowPrefab = MissionRowPrefab();
            screen.awayOnMissionPanel = UiChild<AwayOnMissionPanel>("awayOnMissionPanel", screen.transform);
            screen.awayOnMissionPanel.lootRewardsPrefab = Prefab<LootRewardIcon>();
            screen.awayOnMissionPanel.trainerSkillLevelPrefab = Prefab("SkillBar");
            screen.awayOnMissionPanel.trainerPUCountPrefab = Prefab("PickupRewardHolder");
            screen.awayOnMissionPanel.boostRewardsPrefab = Prefab<BoostRewardIcon>();
            screen.missionRewardPanel = UiChild<MissionRewardPanel>("missionRewardPanel", screen.transform);
            screen.shuttlePanel = UiChild<ShuttlePanel>("shuttlePanel", screen.transform);
            screen.shuttlePanel.shuttleMissionPrefab = Prefab("ShuttleMission");
            var members = new[] { CrewMemberType.Trainer, CrewMemberType.Loot, CrewMemberType.Vanity, CrewMemberType.Energy, CrewMemberType.Boost, CrewMemberType.Andre };
            screen.crewStyleData = new CrewStyleData[members.Length];
            for (int i = 0; i < members.Length; i++)
            {
                CrewStyleData style = ScriptableObject.CreateInstance<CrewStyleData>();
                style.member = members[i];
                style.memberID = Backend.Service.CrewService.GetMemberIDFromMember(members[i]);
                style.name = style.memberID;
                screen.crewStyleData[i] = style;
            }
            screen.bottomBar = UiChild<CrewBottomBar>("bottomBar", screen.transform);
            var buttons = new[] { CrewMemberType.Trainer, CrewMemberType.Loot, CrewMemberType.Boost };
            screen.bottomBar.crewButtons = new CrewMemberButton[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                screen.bottomBar.crewButtons[i] = UiChild<CrewMemberButton>(buttons[i] + "Button", screen.bottomBar.transform);
                screen.bottomBar.crewButtons[i].member = buttons[i];
            }
            return screen;
        }
    }
}
