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
                ui.dailyBonusPopup = DailyBonusPopup(ui.transform);
                // The old loading screen is switched off in the scene: the connection screen leads on to the locker room.
                var oldLoadingScreen = UIObject("pressToStartScreen", ui.transform);
                oldLoadingScreen.SetActive(false);
                ui.pressToStartScreen = oldLoadingScreen.AddComponent<PressToStartScreen>();
            });

            Engine.AddScene(LevelManager.LOCKER_ROOM, () =>
            {
                new GameObject("LockerRoomManager", typeof(LockerRoomManger));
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

        /// <summary>The daily bonus popup: its panel's two card lists, claim background and card prefab are objects of their own.</summary>
        private static DailyBonusPopup DailyBonusPopup(Transform canvas)
        {
            var popup = new GameObject("dailyBonusPopup", typeof(RectTransform), typeof(DailyBonusPopup)).GetComponent<DailyBonusPopup>();
            popup.transform.SetParent(canvas, false);
            var panel = new GameObject("dailyBonusPanel", typeof(RectTransform), typeof(DailyBonusPanel)).GetComponent<DailyBonusPanel>();
            panel.transform.SetParent(popup.transform, false);
            popup.dailyBonusPanel = panel;
            panel.holder = popup;
            panel.dailyBonusesDaysList = UIObject("dailyBonusesDaysList", panel.transform);
            panel.dailyBonusesStreakList = UIObject("dailyBonusesStreakList", panel.transform);
            panel.claimBackground = UIObject("claimBackground", panel.transform);
            panel.dailyBonusPrefab = Resources.Load<DailyBonusItem>("dailyBonusPrefab").gameObject;
            return popup;
        }

        private static GameObject UIObject(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go;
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
    }
}
