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
                Player();
                new GameObject("SimulationManager", typeof(SimulationManager));
                new GameObject("LoadingSequence", typeof(LoadingSequence));
                new GameObject("LoadingPipe", typeof(LoadingPipe));
                new GameObject("EndOfRaceSequence", typeof(EndOfRaceSequence));
                new GameObject("ObjectPool", typeof(ObjectPool));
                new GameObject("AudioManager", typeof(AudioManager));
                var environment = new GameObject("EnvironmentManager", typeof(EnvironmentManager)).GetComponent<EnvironmentManager>();
                environment.defaultEnvironment = DefaultEnvironment();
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
                var lockerRoom = new GameObject("LockerRoomManager", typeof(LockerRoomManger)).GetComponent<LockerRoomManger>();
                // The locker room camera sits in a rig of its own, which it shows and hides with itself.
                var cameraRig = new GameObject("LockerRoomCameraRig");
                var lockerRoomCamera = new GameObject("LockerRoomCamera", typeof(Camera), typeof(LockerRoomCamera));
                lockerRoomCamera.transform.SetParent(cameraRig.transform);
                lockerRoom.lockerRoomCamera = lockerRoomCamera.GetComponent<LockerRoomCamera>();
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
        /// The player character as its prefab holds it: the controller on the character, the rig with the body
        /// in its first level of detail, and the projectile with its mesh; the engine fills in the rest.
        /// </summary>
        private static void Player()
        {
            var player = new GameObject("Player", typeof(MIMPlayer), typeof(InterpolatedTransform), typeof(InterpolatedTransformUpdater), typeof(Lorviro.Core.CharacterController)).GetComponent<MIMPlayer>();

            var rig = new GameObject("Rig", typeof(Animator), typeof(LODGroup), typeof(CharacterCustomization), typeof(CharacterRig));
            rig.transform.SetParent(player.transform);
            var body = new GameObject("Body", typeof(SkinnedMeshRenderer));
            body.transform.SetParent(rig.transform);
            rig.GetComponent<LODGroup>().SetLODs(new[] { new LOD(0.6f, new Renderer[] { body.GetComponent<SkinnedMeshRenderer>() }), new LOD(0.3f, new Renderer[0]) });
            player.rig = rig.GetComponent<CharacterRig>();
            player.rig.lodGroup = rig.GetComponent<LODGroup>();

            var projectile = new GameObject("Projectile", typeof(MIMPlayerProjectile), typeof(InterpolatedTransform), typeof(InterpolatedTransformUpdater)).GetComponent<MIMPlayerProjectile>();
            projectile.transform.SetParent(player.transform);
            var mesh = new GameObject("ProjectileMesh", typeof(MeshRenderer));
            mesh.transform.SetParent(projectile.transform);
            projectile.projectileMesh = mesh;
            projectile.parent = player;

            var ballCatcher = new GameObject("BallCatcher", typeof(SphereCollider));
            ballCatcher.transform.SetParent(player.transform);
            player.ballCatcher = ballCatcher.GetComponent<SphereCollider>();
        }

        /// <summary>The fallback level theme of the main scene: its art is missing, so it holds one empty background and blank materials.</summary>
        private static EnvironmentData DefaultEnvironment()
        {
            var data = ScriptableObject.CreateInstance<EnvironmentData>();
            data.name = "DefaultEnvironment";
            data.backgrounds = new[] { new EnvironmentData.BackgroundData() };
            data.tubeMaterial = BlankMaterial("Tube");
            data.tubeSplitterMaterial = BlankMaterial("TubeSplitter");
            data.foregroundFieldMaterial = BlankMaterial("ForegroundField");
            data.foregroundObjectMaterial = BlankMaterial("ForegroundObject");
            data.startPlatformMaterial = BlankMaterial("StartPlatform");
            data.stadiumBleachersMaterial = BlankMaterial("StadiumBleachers");
            data.billboards = new Texture2D[0];
            return data;
        }

        private static Material BlankMaterial(string name)
        {
            var material = (Material)System.Activator.CreateInstance(typeof(Material), true);
            material.name = name;
            return material;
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
