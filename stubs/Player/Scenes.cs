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
