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
                new GameObject("EnvironmentManager", typeof(EnvironmentManager)).GetComponent<EnvironmentManager>().defaultEnvironment = DefaultEnvironment();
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
                // The career screen with its arena and level panels; the level info box holds one background per
                // league tier (Regular, Pro, Elite, Master).
                var career = UiChild<CareerScreen>("CareerScreen", ui.transform);
                UiChild<ArenaPanel>("ArenaPanel", career.transform);
                var levelSelect = UiChild<LevelSelectPanel>("LevelSelectPanel", career.transform);
                var infoBox = UiChild<LevelInfoBox>("LevelInfoBox", levelSelect.transform);
                infoBox.leagueBackgrounds = new[] { BlankSprite(), BlankSprite(), BlankSprite(), BlankSprite() };
                // Its speed bar colours speed levels 0 to 20.
                UiChild<SpeedHolder>("SpeedHolder", infoBox.transform).colorRanges = new[] { new SpeedHolder.SpeedColorRange { from = 0, to = 20 } };
            });

            Engine.AddScene(LevelManager.LOCKER_ROOM, () =>
            {
                new GameObject("LockerRoomManager", typeof(LockerRoomManger));
                new GameObject("ArenaSelectRoom", typeof(ArenaSelectRoom));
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

        /// <summary>
        /// The default environment asset, the fallback for whatever a level's environment leaves empty: its art is
        /// missing, so it holds one blank background and blank materials.
        /// </summary>
        private static EnvironmentData DefaultEnvironment()
        {
            var data = ScriptableObject.CreateInstance<EnvironmentData>();
            data.name = "DefaultEnvironment";
            data.backgrounds = new[] { new EnvironmentData.BackgroundData() };
            data.tubeMaterial = Resources.Load<Material>("Tube");
            data.tubeSplitterMaterial = Resources.Load<Material>("TubeSplitter");
            data.foregroundFieldMaterial = Resources.Load<Material>("ForegroundField");
            data.foregroundObjectMaterial = Resources.Load<Material>("ForegroundObject");
            data.startPlatformMaterial = Resources.Load<Material>("StartPlatform");
            data.stadiumBleachersMaterial = Resources.Load<Material>("StadiumBleachers");
            data.billboards = new Texture2D[0];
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

        /// <summary>A UI object of a scene holding the component, under the parent.</summary>
        private static T UiChild<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(T));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>();
        }

        /// <summary>A sprite whose art is missing.</summary>
        private static Sprite BlankSprite()
        {
            return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        }
    }
}
