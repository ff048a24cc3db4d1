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
                new GameObject("Main Camera", typeof(Camera), typeof(Lorviro.IBCamera), typeof(InterpolatedTransform), typeof(InterpolatedTransformUpdater)).tag = "MainCamera";
                RaceObjects.Player();
                new GameObject("SimulationManager", typeof(SimulationManager));
                new GameObject("LoadingSequence", typeof(LoadingSequence));
                new GameObject("LoadingPipe", typeof(LoadingPipe));
                new GameObject("EndOfRaceSequence", typeof(EndOfRaceSequence));
                RaceObjects.ObjectPool();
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
                ui.icons = Icons(IconData.UiIconCollections.Icons);
                ui.flags = Icons(IconData.UiIconCollections.Flags);
                ui.levels = Icons(IconData.UiIconCollections.LevelImages);
                ui.currencies = Icons(IconData.UiIconCollections.Currencies);
                ui.popupImages = Icons(IconData.UiIconCollections.popupImages);
            });

            Engine.AddScene(LevelManager.LOCKER_ROOM, () =>
            {
                RaceObjects.LockerRoomManager();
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
                new GameObject("CountDownCylinder", typeof(MeshRenderer), typeof(CountDownCylinder));
            };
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
