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
                new GameObject("SimulationManager", typeof(SimulationManager));
                new GameObject("LoadingSequence", typeof(LoadingSequence));
                new GameObject("EndOfRaceSequence", typeof(EndOfRaceSequence));
                new GameObject("ObjectPool", typeof(ObjectPool));
                new GameObject("AudioManager", typeof(AudioManager));
                new GameObject("EnvironmentManager", typeof(EnvironmentManager));
                new GameObject("WeatherManager", typeof(WeatherManager));
                new GameObject("LevelDirectionalLight", typeof(LevelDirectionalLight));
                new GameObject("Player", typeof(MIMPlayer));
                new GameObject("Main Camera", typeof(Camera), typeof(Lorviro.IBCamera)).tag = "MainCamera";
                new GameObject("LevelManager", typeof(LevelManager));
            });

            Engine.AddScene(LevelManager.UI_SCENE, () =>
            {
                new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(UIManager));
                new GameObject("EventSystem", typeof(EventSystem));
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
    }
}
