// The start: the scenes of the build. No scene files exist, so each scene names the root objects it holds;
// the engine stand-in gives their serialized references blank objects, as the scene would have wired them.
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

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
                ui.settingsScreen = SettingsScreen(ui.transform);
                ui.popupManager = UiObject<PopupManager>("popupManager", ui.transform);
                TypedPopups(ui.popupManager);
                // The debug panel lists its rows in a holder of its own.
                ui.debugPanel = UiObject<DebugPanel>("debugPanel", ui.transform);
                ui.debugPanel.rowHolder = UiObject<RectTransform>("rowHolder", ui.debugPanel.transform);
            });

            Engine.AddScene(LevelManager.LOCKER_ROOM, () =>
            {
                var lockerRoom = new GameObject("LockerRoomManager", typeof(LockerRoomManger)).GetComponent<LockerRoomManger>();
                // The camera sits under a rig of its own: LockerRoomCamera.SetActive toggles its parent too.
                var cameraRig = new GameObject("LockerRoomCameraRig");
                lockerRoom.lockerRoomCamera = new GameObject("lockerRoomCamera", typeof(Camera), typeof(LockerRoomCamera)).GetComponent<LockerRoomCamera>();
                lockerRoom.lockerRoomCamera.transform.SetParent(cameraRig.transform, false);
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
                // The camera tuning panel of debug builds.
                new GameObject("StoryDebugPanel", typeof(RectTransform), typeof(StoryDebugPanel));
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

        /// <summary>A UI object of the scene holding the component, under the parent.</summary>
        private static T UiObject<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(T));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>();
        }

        /// <summary>
        /// The settings screen, saved hidden, with each tab panel on an object of its own (a panel hides its
        /// object), and the language popup in the settings tab.
        /// </summary>
        private static SettingsScreen SettingsScreen(Transform canvas)
        {
            var screen = UiObject<SettingsScreen>("settingsScreen", canvas);
            screen.gameObject.SetActive(false);
            screen.settingsPanel = UiObject<SettingsTabPanel>("settingsPanel", screen.transform);
            screen.settingsPanel.languagePopup = UiObject<LanguagePopup>("languagePopup", screen.settingsPanel.transform);
            screen.codexPanel = UiObject<CodexPanel>("codexPanel", screen.transform);
            screen.aboutPanel = UiObject<AboutTabPanel>("aboutPanel", screen.transform);
            screen.creditsPanel = UiObject<CreditsPanel>("creditsPanel", screen.transform);
            screen.testPanel = UiObject<SettingsTestPanel>("testPanel", screen.transform);
            screen.tabHolder = UiObject<TabHolder>("tabHolder", screen.transform);
            // The settings tab's debug holder (shown in debug builds) with the ads/share/rate buttons and the popup test panel.
            screen.settingsPanel.debugHolder = UiObject<DebugHolder>("debugHolder", screen.settingsPanel.transform).gameObject;
            var popupTests = UiObject<PopupTestPanel>("popupTestPanel", screen.settingsPanel.debugHolder.transform);
            popupTests.holder = UiObject<RectTransform>("popupTestButtons", popupTests.transform).gameObject;
            return screen;
        }

        /// <summary>
        /// The popup manager's typed popups, each on an object of its own (a popup hides its object); the
        /// tutorial popup has an image for each tutorial type.
        /// </summary>
        private static void TypedPopups(PopupManager popups)
        {
            popups.editUserPopup = UiObject<EditUserPopup>("editUserPopup", popups.transform);
            popups.editUserPopup.tabHolder = UiObject<TabHolder>("tabHolder", popups.editUserPopup.transform);
            popups.editUserPopup.nameHolder = UiObject<NameSelectorHolder>("nameHolder", popups.editUserPopup.transform);
            popups.editUserPopup.nameHolder.rowHolder = UiObject<RectTransform>("rowHolder", popups.editUserPopup.nameHolder.transform);
            popups.pushPopup = UiObject<PushNotificationPopup>("pushPopup", popups.transform);
            popups.redeemCodePopup = UiObject<RedeemCodePopup>("redeemCodePopup", popups.transform);
            popups.redeemCodeRewardPopup = UiObject<RedeemCodeRewardPopup>("redeemCodeRewardPopup", popups.transform);
            popups.streakFailPopup = UiObject<StreakFailPopup>("streakFailPopup", popups.transform);
            popups.tutorialPopup = UiObject<TutorialPopup>("tutorialPopup", popups.transform);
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
        }

        /// <summary>
        /// The UI scene's widgets that no other script refers to, added once the engine has wired the scene (so no
        /// blank reference of another script is wired to them): the labels the settings tab and the redeem popups
        /// read back, the tutorial popup's two buttons, and the locker room's menu buttons, by the ids the menu
        /// tutorials flash, show and block. The popups that show no button row have no button layout (PopupBase
        /// then skips the button handling).
        /// </summary>
        private static void UiWidgets(UIManager ui)
        {
            PopupManager popups = ui.popupManager;
            foreach (PopupBase popup in new PopupBase[] { popups.editUserPopup, popups.redeemCodePopup, popups.redeemCodeRewardPopup, popups.streakFailPopup, popups.tutorialPopup })
            {
                popup.m_buttonLayout = null;
            }
            ui.settingsScreen.settingsPanel.gameServiceDescription = UiObject<LocalizedText>("gameServiceDescription", ui.settingsScreen.settingsPanel.transform);
            popups.redeemCodePopup.errorMessage = UiObject<LocalizedText>("errorMessage", popups.redeemCodePopup.transform);
            popups.redeemCodeRewardPopup.description = UiObject<LocalizedText>("description", popups.redeemCodeRewardPopup.transform);
            popups.tutorialPopup.okButton = UiObject<TextButton>("okButton", popups.tutorialPopup.transform);
            popups.tutorialPopup.continueButton = UiObject<TextButton>("continueButton", popups.tutorialPopup.transform);

            var lockerRoomButtons = UiObject<RectTransform>("lockerRoomButtons", ui.transform);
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
            var screen = new GameObject("crewScreen", typeof(RectTransform), typeof(CrewScreen)).GetComponent<CrewScreen>();
            screen.transform.SetParent(canvas, false);
            screen.gameObject.SetActive(false);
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
            screen.bottomBar = new GameObject("bottomBar", typeof(RectTransform), typeof(CrewBottomBar)).GetComponent<CrewBottomBar>();
            screen.bottomBar.transform.SetParent(screen.transform, false);
            var buttons = new[] { CrewMemberType.Trainer, CrewMemberType.Loot, CrewMemberType.Boost };
            screen.bottomBar.crewButtons = new CrewMemberButton[buttons.Length];
            for (int i = 0; i < buttons.Length; i++)
            {
                CrewMemberButton button = new GameObject(buttons[i] + "Button", typeof(RectTransform), typeof(CrewMemberButton)).GetComponent<CrewMemberButton>();
                button.transform.SetParent(screen.bottomBar.transform, false);
                button.member = buttons[i];
                screen.bottomBar.crewButtons[i] = button;
            }
            return screen;
        }
    }
}
