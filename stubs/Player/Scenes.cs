// The start: the scenes of the build. No scene files exist, so each scene names the root objects it holds;
// the engine stand-in gives their serialized references blank objects, as the scene would have wired them.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Scenes
    {
        /// <summary>
        /// The endless chunk scenes (entrance_exit_variation; CH checkpoint, RE bonus, LA landing): the first leave
        /// the tutorial and the start, the rest lead on from exit A.
        /// </summary>
        private static readonly string[] ChunkNames =
        {
            "TUTORIAL_A_01", "START_A_01", "A_A_01", "A_A_02", "A_A_CH01", "A_A_RE01", "A_A_LA01"
        };

        /// <summary>The crew members the crew screen has a style for.</summary>
        private static readonly CrewMemberType[] CrewMembers =
        {
            CrewMemberType.Trainer, CrewMemberType.Loot, CrewMemberType.Vanity, CrewMemberType.Energy, CrewMemberType.Boost, CrewMemberType.Andre
        };

        /// <summary>The chunk library asset the Endless scene's level builder refers to.</summary>
        private static Lorviro.Procedural.ChunkLibrary Chunks()
        {
            var library = ScriptableObject.CreateInstance<Lorviro.Procedural.ChunkLibrary>();
            library.name = "ChunkLibrary";
            foreach (string name in ChunkNames)
            {
                string[] parts = name.Split('_');
                library.serializedList.Add(new Lorviro.Procedural.ChunkLibrary.Chunk(parts[0], parts[1], parts[2]));
            }
            return library;
        }

        /// <summary>
        /// The endless settings asset (difficulty, chaser, chunk frequencies) at its defaults, with a daily letter
        /// in about one in five letter pickups.
        /// </summary>
        private static EndlessModeSettings EndlessSettings()
        {
            var settings = ScriptableObject.CreateInstance<EndlessModeSettings>();
            settings.letterPickupFrequency = 5;
            return settings;
        }

        /// <summary>
        /// A chunk scene; the tutorial's ends its level: a trigger across the chunk's top that marks the endless
        /// tutorial played.
        /// </summary>
        private static void Chunk(string name)
        {
            var chunk = new GameObject(name, typeof(Lorviro.Procedural.ChunkData)).GetComponent<Lorviro.Procedural.ChunkData>();
            if (name == "TUTORIAL_A_01")
            {
                var end = new GameObject("TutorialEnd", typeof(BoxCollider), typeof(CollisionScriptingTrigger), typeof(BackendFlagScriptingEvent));
                end.transform.SetParent(chunk.transform, false);
                end.transform.localPosition = new Vector3(chunk.GetBounds().center.x, chunk.height, 0f);
                end.GetComponent<BoxCollider>().size = new Vector3(Lorviro.Procedural.ChunkData.CHUNK_WIDTH, 1f, 2f);
                var flag = end.GetComponent<BackendFlagScriptingEvent>();
                flag.key = "endlessTutorial";
                flag.value = true;
                end.GetComponent<CollisionScriptingTrigger>().scriptingEvents = new ScriptingEvent[] { flag };
            }
        }

        /// <summary>Registers the scenes in build order: the bootstrap scene is index 0, "Main" index 1.</summary>
        public static void Register()
        {
            // Each customization bundle holds one asset of its slot's type, whose id is its name.
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.SUIT_FOLDER, Customization<SuitCustomizationData>);
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.HEAD_FOLDER, Customization<HeadCustomizationData>);
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.EMOTE_FOLDER, Customization<EmoteCustomizationData>);
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.TRAIL_FOLDER, Customization<TrailCustomizationData>);
            BundleContent.Add(CustomizationHelper.CUSTOMIZATION_FOLDER + CustomizationHelper.PROJECTILE_FOLDER, Customization<ProjectileCustomizationData>);

            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == LevelManager.UI_SCENE && UIManager.instance != null)
                {
                    UiWidgets(UIManager.instance);
                }
            };

            Engine.AddScene("Bootstrap", () =>
            {
                new GameObject("GameLoader", typeof(GameLoader));
            });

            Engine.AddScene(LevelManager.MAIN_SCENE, () =>
            {
                new GameObject("GameManager", typeof(GameManager));
                // It ticks the client's timers (cool-downs, refills, offers) once a second.
                new GameObject("TimerHandler", typeof(TimerHandler));
                new GameObject("Main Camera", typeof(Camera), typeof(Lorviro.IBCamera), typeof(InterpolatedTransform), typeof(InterpolatedTransformUpdater)).tag = "MainCamera";
                RaceObjects.Player();
                new GameObject("SimulationManager", typeof(SimulationManager));
                new GameObject("LoadingSequence", typeof(LoadingSequence));
                new GameObject("LoadingPipe", typeof(LoadingPipe));
                // The results room holds a pedestal for the player and each of up to four ghosts.
                var room = new GameObject("ResultScreenRoom", typeof(ResultScreenRoom)).GetComponent<ResultScreenRoom>();
                room.pedestals = new Transform[Defines.maxNumberOfGhosts + 1];
                for (int i = 0; i < room.pedestals.Length; i++)
                {
                    room.pedestals[i] = new GameObject("Pedestal" + (i + 1)).transform;
                    room.pedestals[i].SetParent(room.transform, false);
                }
                new GameObject("EndOfRaceSequence", typeof(EndOfRaceSequence));
                // The pool of ghost racers: a character that replays a recording, with its ball; one per opponent.
                GameObject ghost = Engine.MakePrefab("Ghost", root =>
                {
                    root.AddComponent<MIMGhost>();
                    root.AddComponent<InterpolatedTransform>();
                    root.AddComponent<InterpolatedTransformUpdater>();
                    new GameObject("Projectile", typeof(MIMGhostProjectile)).transform.SetParent(root.transform, false);
                });
                // It also holds the effects the endless super kick and checkpoints ask for by name, and the score
                // numbers the pickups show.
                new GameObject("ObjectPool", typeof(ObjectPool)).GetComponent<ObjectPool>().pool = new[]
                {
                    new ObjectPool.ObjectPoolEntry { prefab = ghost, amount = Defines.maxNumberOfGhosts },
                    Pooled<EffectBase>("ZKick"),
                    Pooled<EffectBase>("CheckpointEffect"),
                    ScorePop()
                };
                new GameObject("ThreadWorker", typeof(ThreadWorker));
                RaceObjects.AudioManager();
                RaceObjects.EnvironmentManager();
                new GameObject("WeatherManager", typeof(WeatherManager));
                new GameObject("LevelDirectionalLight", typeof(Light), typeof(LevelDirectionalLight));
                new GameObject("LevelManager", typeof(LevelManager));
            });

            Engine.AddScene(LevelManager.UI_SCENE, () =>
            {
                new GameObject("EventSystem", typeof(EventSystem));
                var ui = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(UIManager)).GetComponent<UIManager>();
                // The icon collection holds the crew's faces (the crew styles name them).
                ui.icons = Icons(IconData.UiIconCollections.Icons, Array.ConvertAll(CrewMembers, m => "CrewFace_" + m));
                // The flag collection holds a flag for each country of the content (the edit user popup offers them).
                ui.flags = Icons(IconData.UiIconCollections.Flags, "DE", "FR", "GB", "SE", "US");
                ui.levels = Icons(IconData.UiIconCollections.LevelImages);
                ui.currencies = Icons(IconData.UiIconCollections.Currencies);
                ui.popupImages = Icons(IconData.UiIconCollections.popupImages);
                ui.crewScreen = CrewScreen(ui.transform);
                ui.careerScreen = CareerScreen(ui.transform);
                ui.resultScreen = ResultScreen(ui.transform);
                ui.customizationScreen = CustomizationScreen(ui.transform);
                // The popup manager with the popups the scene sets up itself.
                ui.popupManager = Popups(ui.transform);
                // The endless missions panel: a row for each of the three missions of a tier.
                ui.endlessMissionsPanel = UiChild<EndlessMissionsPanel>("endlessMissionsPanel", ui.transform);
                ui.endlessMissionsPanel.missionsHolder = UiChild<EndlessMissionsHolder>("missionsHolder", ui.endlessMissionsPanel.transform);
                ui.endlessMissionsPanel.missionsHolder.rows = new EndlessMissionRow[3];
                for (int i = 0; i < ui.endlessMissionsPanel.missionsHolder.rows.Length; i++)
                {
                    ui.endlessMissionsPanel.missionsHolder.rows[i] = UiChild<EndlessMissionRow>("row" + (i + 1), ui.endlessMissionsPanel.missionsHolder.transform);
                }
                // The top bar's currency display, which the daily bonus panels count down and up too.
                ui.topBarScreen = UiChild<MenuTopBarScreen>("topBarScreen", ui.transform);
                ui.topBarScreen.currencyOverlay = UiChild<CurrencyOverlay>("currencyOverlay", ui.topBarScreen.transform);
                // The league screen and its division bonuses popup: its row shows a division's speed level, coloured for levels 0 to 20.
                ui.tournamentScreen = UiChild<TournamentScreen>("tournamentScreen", ui.transform);
                ui.tournamentScreen.bonusPopup = UiChild<SOLRALIODivBonusesPopup>("bonusPopup", ui.tournamentScreen.transform);
                var bonusRow = UiChild<SOLRALIODivBonusRow>("divBonusRow", ui.tournamentScreen.bonusPopup.transform);
                bonusRow.gameObject.SetActive(false);
                bonusRow.speedHolder = UiChild<SpeedHolder>("speedHolder", bonusRow.transform);
                bonusRow.speedHolder.colorRanges = new[] { new SpeedHolder.SpeedColorRange { from = 0, to = 20 } };
                ui.tournamentScreen.bonusPopup.adapterParams.rowPrefab = (RectTransform)bonusRow.transform;
                ui.shopPanel = ShopPanel(ui.transform);
                ui.settingsScreen = SettingsScreen(ui.transform);
                ui.lootCrateScreen = LootCrateScreen(ui.transform);
                ui.playMenu = PlayMenu(ui.transform);
                // The shared background, saved hidden, sits under the canvas while no screen holds it.
                ui.background = UiChild<UIBackground>("background", ui.transform);
                ui.background.gameObject.SetActive(false);
                ui.background.defaultParent = ui.transform;
                // The other screens: each an object of its own under the canvas, saved hidden (UIManager shows them).
                foreach (FieldInfo field in typeof(UIManager).GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (typeof(ScreenBase).IsAssignableFrom(field.FieldType) && field.GetValue(ui) == null)
                    {
                        var screen = new GameObject(field.Name, typeof(RectTransform), field.FieldType);
                        screen.transform.SetParent(ui.transform, false);
                        screen.SetActive(false);
                        field.SetValue(ui, screen.GetComponent(field.FieldType));
                    }
                }
            });

            Engine.AddScene(LevelManager.LOCKER_ROOM, () =>
            {
                var lockerRoom = new GameObject("LockerRoomManager", typeof(LockerRoomManger)).GetComponent<LockerRoomManger>();
                // The camera sits under a rig of its own: LockerRoomCamera.SetActive toggles its parent too.
                var cameraRig = new GameObject("LockerRoomCameraRig");
                lockerRoom.lockerRoomCamera = new GameObject("lockerRoomCamera", typeof(Camera), typeof(LockerRoomCamera)).GetComponent<LockerRoomCamera>();
                lockerRoom.lockerRoomCamera.transform.SetParent(cameraRig.transform, false);
                // The career map's planets, shown over the locker room while the career screen is up.
                PlanetRing(new GameObject("ArenaSelectRoom", typeof(ArenaSelectRoom)).GetComponent<ArenaSelectRoom>());
                // It is the main camera while the race camera is off (the loot crate takes Camera.main).
                lockerRoom.lockerRoomCamera.tag = "MainCamera";
                lockerRoom.lootCratePrefab = LootCratePrefab();
                // The share backdrop is saved hidden.
                lockerRoom.shareBackground = new GameObject("shareBackground", typeof(MeshRenderer));
                lockerRoom.shareBackground.SetActive(false);
                lockerRoom.crewMemberHolder = CrewMemberHolder();
            });

            Engine.AddScene(LevelManager.INTRO_SCENE, () =>
            {
                // The intro story: two frames, each with an image (its art is missing, so it loads blank)
                // and one caption.
                var story = new GameObject("StoryManager", typeof(StoryManager)).GetComponent<StoryManager>();
                story.storyFrames = new StoryFrameBase[2];
                for (int i = 0; i < story.storyFrames.Length; i++)
                {
                    var frame = new GameObject("Frame" + (i + 1), typeof(RectTransform), typeof(StoryFrameBase)).GetComponent<StoryFrameBase>();
                    frame.transform.SetParent(story.transform, false);
                    var image = new GameObject("Image", typeof(RectTransform), typeof(Image), typeof(StoryImageLoader)).GetComponent<StoryImageLoader>();
                    image.transform.SetParent(frame.transform, false);
                    image.imageId = "Image";
                    frame.imageLoaders = new[] { image };
                    var caption = new GameObject("Caption", typeof(RectTransform), typeof(StoryCaption)).GetComponent<StoryCaption>();
                    caption.transform.SetParent(frame.transform, false);
                    caption.sid = "ID_INTRO_CAPTION_" + (i + 1);
                    frame.storyElements = new StoryElement[] { caption };
                    frame.showWithStoryElement = true;
                    story.storyFrames[i] = frame;
                }
                // The story camera the story moves and the camera tuning panel of debug builds tunes.
                new GameObject("StoryCamera", typeof(StoryCamera));
                // The camera tuning panel of debug builds.
                new GameObject("StoryDebugPanel", typeof(RectTransform), typeof(StoryDebugPanel));
            });

            Engine.AddScene(LevelManager.PROCEDURAL, () =>
            {
                // The endless level: its settings asset, the level builder with its chunk library, the chaser and the
                // countdown.
                new GameObject("LevelData", typeof(LevelData)).GetComponent<LevelData>().gameModeSettings = EndlessSettings();
                var builder = new GameObject("LevelBuilder", typeof(LevelBuilder)).GetComponent<LevelBuilder>();
                typeof(LevelBuilder).GetField("library", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(builder, Chunks());
                new GameObject("LevelChaser", typeof(LevelChaser));
                new GameObject("CountDownCylinder", typeof(MeshRenderer), typeof(CountDownCylinder));
            });

            // Level scenes are named by the server's level ids.
            Engine.UnknownScene = name => () =>
            {
                new GameObject("LevelData", typeof(LevelData));
                new GameObject("CountDownCylinder", typeof(MeshRenderer), typeof(CountDownCylinder));
            };

            // The endless chunks are scenes of their own bundles.
            Func<string, Action> levelScene = Engine.UnknownScene;
            Engine.UnknownScene = name => Array.IndexOf(ChunkNames, name) >= 0
                ? () => Chunk(name)
                : levelScene(name);
        }

        /// <summary>A pool entry: two copies of a (blank) prefab holding the component, named as the game asks for it.</summary>
        private static ObjectPool.ObjectPoolEntry Pooled<T>(string name) where T : Component
        {
            return new ObjectPool.ObjectPoolEntry { prefab = Resources.Load<T>(name).gameObject, amount = 2, ifEmpty = ObjectPool.EmptyBehaviour.ReuseOldest };
        }

        /// <summary>
        /// The pool entry of the floating score number: a UI object with its label, faded by its curve (read
        /// backwards: full at the start, gone at the end); ten at a time, the oldest reused past that.
        /// </summary>
        private static ObjectPool.ObjectPoolEntry ScorePop()
        {
            GameObject prefab = Engine.MakePrefab("ScorePop", root =>
            {
                var rect = root.AddComponent<RectTransform>();
                ScoreNumber number = root.AddComponent<ScoreNumber>();
                number.rectTransform = rect;
                number.canvasGroup = root.AddComponent<CanvasGroup>();
                number.label = new GameObject("label", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
                number.label.transform.SetParent(root.transform, false);
                number.fadeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            });
            return new ObjectPool.ObjectPoolEntry { prefab = prefab, amount = 10, ifEmpty = ObjectPool.EmptyBehaviour.ReuseOldest };
        }

        /// <summary>A UI object of a scene holding the component, under the parent.</summary>
        private static T UiChild<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(T));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>();
        }

        /// <summary>The shop with its four tabs; the loot tab holds a crate card for each rarity the store sells.</summary>
        private static ShopPanel ShopPanel(Transform canvas)
        {
            var shop = UiChild<ShopPanel>("shopPanel", canvas);
            shop.offersPanel = UiChild<OffersPanel>("offersPanel", shop.transform);
            shop.currencyPanel = UiChild<CurrencyPanel>("currencyPanel", shop.transform);
            shop.ticketsPanel = UiChild<LiveTicketsPanel>("ticketsPanel", shop.transform);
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

        /// <summary>
        /// The career map: its camera, the main camera while the map shows, looks at the planet ring from 10 away.
        /// The ring has a planet for each arena and two coming-soon ones (the arena panel's page marker has two
        /// pages past the last arena); the planet in front shows full size, its neighbours at half, those two
        /// places away not at all.
        /// </summary>
        private static void PlanetRing(ArenaSelectRoom room)
        {
            room.cam = new GameObject("careerCamera", typeof(Camera)).GetComponent<Camera>();
            room.cam.tag = "MainCamera";
            room.cam.transform.SetParent(room.transform, false);
            room.cam.transform.localPosition = new Vector3(0f, 0f, -10f);
            room.planetRotator = new GameObject("planetRotator", typeof(PlanetRotator)).GetComponent<PlanetRotator>();
            room.planetRotator.transform.SetParent(room.transform, false);
            room.planetRotator.careerCamera = room.cam.transform;
            room.planetRotator.extraPlanets = 2;
            room.planetRotator.planetScaleCurve = new AnimationCurve(new Keyframe(-2f, 0f), new Keyframe(0f, 1f), new Keyframe(2f, 0f));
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

        /// <summary>
        /// The loot crate: a prefab whose button (with its collider) and orb controller are parts of its own (they
        /// refer to the crate), whose light is its bottom glow, and whose orbs take their places at the orb controller
        /// (up to six items a crate). The button sits on the crate's front, over its target 0.4 below it (the end
        /// of the drag down); the camera holder stands 3 in front of the crate, facing it.
        /// </summary>
        private static GameObject LootCratePrefab()
        {
            GameObject prefab = Engine.MakePrefab("LootCrate", root =>
            {
                var controller = root.AddComponent<LootCrateController>();
                var button = new GameObject("button", typeof(BoxCollider), typeof(LootCrateButton)).GetComponent<LootCrateButton>();
                button.transform.SetParent(root.transform, false);
                button.transform.localPosition = new Vector3(0f, 1.2f, -0.6f);
                button.buttonTarget = new GameObject("buttonTarget").transform;
                button.buttonTarget.SetParent(root.transform, false);
                button.buttonTarget.localPosition = new Vector3(0f, 0.8f, -0.6f);
                controller.cameraHolder = new GameObject("cameraHolder").transform;
                controller.cameraHolder.SetParent(root.transform, false);
                controller.cameraHolder.localPosition = new Vector3(0f, 1f, -3f);
                new GameObject("orbController", typeof(OrbController)).transform.SetParent(root.transform, false);
            });
            var crate = prefab.GetComponent<LootCrateController>();
            crate.lightRenderers = new[] { crate.bottomGlow };
            // Its debug level object is not set in the build (set, the crate opens without the server).
            crate.TestLevelObject = null;
            crate.orbController.orbHolders = new Transform[6];
            for (int i = 0; i < crate.orbController.orbHolders.Length; i++)
            {
                crate.orbController.orbHolders[i] = crate.orbController.transform;
            }
            return prefab;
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

        /// <summary>
        /// The popup manager with the level-up popup (the scene's own object: its progress bar refers to it) and the
        /// tutorial popup with an image for each tutorial type.
        /// </summary>
        private static PopupManager Popups(Transform canvas)
        {
            var popups = UiChild<PopupManager>("popupManager", canvas);
            popups.levelUpPopup = UiChild<LevelUpPopup>("levelUpPopup", popups.transform);
            popups.tutorialPopup = UiChild<TutorialPopup>("tutorialPopup", popups.transform);
            var types = new[] { TutorialPopup.TutorialPopupTypes.Charging, TutorialPopup.TutorialPopupTypes.Teleporting };
            popups.tutorialPopup.data = new TutorialPopup.TutorialPopupData[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                popups.tutorialPopup.data[i] = new TutorialPopup.TutorialPopupData
                {
                    type = types[i],
                    headerSid = "ID_TUTORIAL_" + types[i].ToString().ToUpperInvariant() + "_HEADER",
                    imagePrefab = Resources.Load<GameObject>("Tutorial/" + types[i])
                };
            }
            return popups;
        }

        /// <summary>
        /// The settings screen, saved hidden: its settings tab holds the debug holder (shown in debug builds) with
        /// the ads/share/rate buttons and the popup test panel.
        /// </summary>
        private static SettingsScreen SettingsScreen(Transform canvas)
        {
            var screen = UiChild<SettingsScreen>("settingsScreen", canvas);
            screen.gameObject.SetActive(false);
            screen.settingsPanel = UiChild<SettingsTabPanel>("settingsPanel", screen.transform);
            screen.settingsPanel.debugHolder = UiChild<DebugHolder>("debugHolder", screen.settingsPanel.transform).gameObject;
            UiChild<PopupTestPanel>("popupTestPanel", screen.settingsPanel.debugHolder.transform);
            return screen;
        }

        /// <summary>The loot crate screen, saved hidden: its item card shows an item's stats.</summary>
        private static LootCrateScreen LootCrateScreen(Transform canvas)
        {
            var screen = UiChild<LootCrateScreen>("lootCrateScreen", canvas);
            screen.gameObject.SetActive(false);
            screen.engramPanel = UiChild<EngramPanel>("engramPanel", screen.transform);
            screen.engramPanel.customizationStatsHolder = StatsHolder(screen.engramPanel.transform);
            return screen;
        }

        /// <summary>
        /// An item's stats bar: a part for each of the ten levels a stat has (UpgradeModel), each with its active
        /// and new overlays.
        /// </summary>
        private static CustomizationStatsHolder StatsHolder(Transform parent)
        {
            var holder = UiChild<CustomizationStatsHolder>("statsHolder", parent);
            holder.parts = new CustomizationStatsPart[10];
            for (int i = 0; i < holder.parts.Length; i++)
            {
                holder.parts[i] = UiChild<CustomizationStatsPart>("part" + (i + 1), holder.transform);
                holder.parts[i].activeOverlay = UiChild<RectTransform>("activeOverlay", holder.parts[i].transform).gameObject;
                holder.parts[i].newOverlay = UiChild<RectTransform>("newOverlay", holder.parts[i].transform).gameObject;
            }
            return holder;
        }

        /// <summary>The play menu, saved hidden: its events and league buttons are the tiles that show the events and the league rank.</summary>
        private static PlayMenu PlayMenu(Transform canvas)
        {
            var menu = UiChild<PlayMenu>("playMenu", canvas);
            menu.gameObject.SetActive(false);
            menu.eventsButton = UiChild<UIButtonBase>("eventsButton", menu.transform);
            menu.eventsButton.gameObject.AddComponent<EventsPod>();
            menu.leagueButton = UiChild<UIButtonBase>("leagueButton", menu.transform);
            menu.leagueButton.gameObject.AddComponent<LeaguePod>();
            return menu;
        }

        /// <summary>
        /// What the UI scene holds in the parts the engine has wired: the popups that show no button row have no
        /// button layout (PopupBase then skips the button handling), the profile's daily bonus track only shows, and
        /// the level loading screen's store rows each sell a kind of power-up; its ghost slots, with labels of their
        /// own, are added after the wiring (so no other label is wired to them). Then the locker room's menu buttons,
        /// which no other script refers to (added after the wiring, so no blank reference is wired to them), by the
        /// ids the menu tutorials flash, show and block.
        /// </summary>
        private static void UiWidgets(UIManager ui)
        {
            PopupManager popups = ui.popupManager;
            foreach (PopupBase popup in new PopupBase[] { popups.editUserPopup, popups.redeemCodePopup, popups.redeemCodeRewardPopup, popups.streakFailPopup, popups.tutorialPopup })
            {
                popup.m_buttonLayout = null;
            }
            ui.profilePanel.missionsHolder.dailyBonusPanel.isInProfile = true;
            // The level loading screen's power-up store: a row for the shield, the super kick and the score multiplier.
            LSPowerUpStoreHolder store = ui.levelLoadingScreen.powerUpStoreHolder;
            store.shieldItem.powerUpType = Backend.Model.PowerUpModel.Powerups.Shield;
            store.superKickItem.powerUpType = Backend.Model.PowerUpModel.Powerups.SuperKick;
            store.doubleScoreItem.powerUpType = Backend.Model.PowerUpModel.Powerups.ScoreMultiplier;
            // Its ghost holder: a slot for each ghost a race can have, saved empty (hidden), each with its empty and
            // filled looks and its own name, level, suit image and flag.
            LSGhostsHolder ghosts = ui.levelLoadingScreen.ghostHolder;
            ghosts.ghosts = new LoadingLevelGhost[Defines.maxNumberOfGhosts];
            for (int i = 0; i < ghosts.ghosts.Length; i++)
            {
                LoadingLevelGhost slot = UiChild<LoadingLevelGhost>("ghost" + (i + 1), ghosts.transform);
                slot.gameObject.SetActive(false);
                slot.empty = UiChild<RectTransform>("empty", slot.transform).gameObject;
                slot.player = UiChild<RectTransform>("player", slot.transform).gameObject;
                slot.player.SetActive(false);
                slot.ghostName = UiChild<LocalizedText>("ghostName", slot.player.transform);
                slot.ghostLevel = UiChild<LocalizedText>("ghostLevel", slot.player.transform);
                slot.ghostImage = UiChild<Image>("ghostImage", slot.player.transform);
                slot.ghostFlag = UiChild<Image>("ghostFlag", slot.player.transform);
                ghosts.ghosts[i] = slot;
            }

            var lockerRoomButtons = UiChild<RectTransform>("lockerRoomButtons", ui.transform);
            foreach (string id in new[] { "PlayEndlessButton", "crewButton", "shopButton", "lootCrateButton", "customizeButton" })
            {
                // Made inactive, so the button has its id when it wakes and registers.
                var go = new GameObject(id, typeof(RectTransform));
                go.SetActive(false);
                go.transform.SetParent(lockerRoomButtons, false);
                go.AddComponent<Button>();
                go.AddComponent<TextButton>().buttonID = id;
                go.SetActive(true);
            }
        }

        /// <summary>An icon collection asset of the UI scene: its art is missing, so it holds its Default entry and the given ids, each a blank sprite.</summary>
        private static IconData Icons(IconData.UiIconCollections collection, params string[] ids)
        {
            var data = ScriptableObject.CreateInstance<IconData>();
            data.name = collection.ToString();
            data.collectionIdentifier = collection;
            data.icons = new IconData.iconInfo[ids.Length + 1];
            for (int i = 0; i < data.icons.Length; i++)
            {
                data.icons[i] = new IconData.iconInfo { imageID = i == 0 ? "Default" : ids[i - 1], image = BlankSprite() };
            }
            return data;
        }

        /// <summary>
        /// The career screen with its arena panel, whose planet ring takes drags anywhere on the (1080 x 1920)
        /// screen, and its level panel; the level info box holds one background per league tier (Regular, Pro,
        /// Elite, Master) and its speed bar colours speed levels 0 to 20.
        /// </summary>
        private static CareerScreen CareerScreen(Transform canvas)
        {
            var screen = UiChild<CareerScreen>("careerScreen", canvas);
            screen.arenaPanel = UiChild<ArenaPanel>("arenaPanel", screen.transform);
            screen.arenaPanel.touchArea = UiChild<RectTransform>("touchArea", screen.arenaPanel.transform);
            screen.arenaPanel.touchArea.sizeDelta = new Vector2(1080f, 1920f);
            screen.levelSelectPanel = UiChild<LevelSelectPanel>("levelSelectPanel", screen.transform);
            LevelInfoBox infoBox = UiChild<LevelInfoBox>("infoBox", screen.levelSelectPanel.transform);
            infoBox.leagueBackgrounds = new[] { BlankSprite(), BlankSprite(), BlankSprite(), BlankSprite() };
            infoBox.speedHolder = UiChild<SpeedHolder>("speedHolder", infoBox.transform);
            infoBox.speedHolder.colorRanges = new[] { new SpeedHolder.SpeedColorRange { from = 0, to = 20 } };
            return screen;
        }

        /// <summary>
        /// The result screen with its score page, whose drawers show one after the other; the last has no next
        /// one, so a plain drawer that shows nothing ends the chain (the wiring would give an empty field the
        /// drawer itself).
        /// </summary>
        private static ResultScreen ResultScreen(Transform canvas)
        {
            var screen = UiChild<ResultScreen>("resultScreen", canvas);
            ScoreResultSubScreen scores = UiChild<ScoreResultSubScreen>("scoreResultScreen", screen.transform);
            screen.scoreResultScreen = scores;
            scores.scoreDrawer = UiChild<ResultScreenScoreResultDrawer>("scoreDrawer", scores.transform);
            scores.creditsDrawer = UiChild<ResultScreenCreditsDrawer>("creditsDrawer", scores.transform);
            scores.rewardDrawer = UiChild<ResultScreenRewardDrawer>("rewardDrawer", scores.transform);
            scores.scoreDrawer.nextDrawer = scores.creditsDrawer;
            scores.creditsDrawer.nextDrawer = scores.rewardDrawer;
            scores.rewardDrawer.nextDrawer = UiChild<ResultScreenDrawerBase>("drawerEnd", scores.transform);
            return screen;
        }

        /// <summary>
        /// The crew screen, saved hidden: its style assets, one a crew member with the name and face its dialogues
        /// show (dialogues and crew panels look them up by id), and its bottom bar's buttons for the members the
        /// server has.
        /// </summary>
        private static CrewScreen CrewScreen(Transform canvas)
        {
            var screen = UiChild<CrewScreen>("crewScreen", canvas);
            screen.gameObject.SetActive(false);
            screen.crewStyleData = new CrewStyleData[CrewMembers.Length];
            for (int i = 0; i < CrewMembers.Length; i++)
            {
                CrewStyleData style = ScriptableObject.CreateInstance<CrewStyleData>();
                style.member = CrewMembers[i];
                style.memberID = Backend.Service.CrewService.GetMemberIDFromMember(CrewMembers[i]);
                style.name = style.memberID;
                style.memberNameSid = "ID_CREW_" + style.memberID.ToUpperInvariant() + "_NAME";
                style.faceImageID = "CrewFace_" + CrewMembers[i];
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

        /// <summary>
        /// The customization screen, saved hidden: its item lists (which its bottom bar refreshes too) and its item
        /// panel, which shows the item's stats; its bottom bar holds a tab for each item type, told apart by the name
        /// of its icon, each with its own highlight and button; it opens on the first (suits).
        /// </summary>
        private static CustomizationScreen CustomizationScreen(Transform canvas)
        {
            var screen = UiChild<CustomizationScreen>("customizationScreen", canvas);
            screen.gameObject.SetActive(false);
            screen.customizationHolder = UiChild<CustomizationHolder>("customizationHolder", screen.transform);
            screen.customizationHolder.infoPanel = UiChild<ItemDescriptionPanel>("infoPanel", screen.customizationHolder.transform);
            screen.customizationHolder.infoPanel.statsHolder = StatsHolder(screen.customizationHolder.infoPanel.transform);
            screen.bottomBar = UiChild<CustomizationBottomBar>("bottomBar", screen.transform);
            var types = new[] { Backend.Model.Inventory.InventoryItem.ItemTypes.Suit, Backend.Model.Inventory.InventoryItem.ItemTypes.Ball, Backend.Model.Inventory.InventoryItem.ItemTypes.Trail, Backend.Model.Inventory.InventoryItem.ItemTypes.Emote };
            var icons = new[] { "Suit", "Ball", "Trail", "Emotes" };
            for (int i = 0; i < types.Length; i++)
            {
                var tab = UiChild<CustomizationBarButton>(icons[i] + "Tab", screen.bottomBar.transform);
                tab.type = types[i];
                tab.selection = UiChild<Image>("selection", tab.transform);
                tab.iconImage = UiChild<Image>("icon", tab.transform);
                tab.iconImage.sprite = BlankSprite();
                tab.iconImage.sprite.name = icons[i];
                tab.button = UiChild<UIButtonBase>("button", tab.transform);
            }
            return screen;
        }

        /// <summary>A sprite whose art is missing.</summary>
        private static Sprite BlankSprite()
        {
            return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        }
    }
}
