using UnityEngine;

namespace Game.Tests.Support
{
    /// <summary>
    /// A career race or an endless run started as the game starts one, and level objects placed in it as a level's
    /// prefabs would be. The physics stand-in hits nothing, so a contact is given as the hit its handler gets.
    /// </summary>
    public static class InRace
    {
        /// <summary>Starts at the locker room, picks the first career level as the level screen does, loads it and plays.</summary>
        public static MIMPlayer Start()
        {
            Support.Start.ToLockerRoom();
            Backend.Services.CareerService.SetCurrentLevel(0, 0, 0);
            GameManager.CurrentGameMode = GameManager.GameModes.Career;
            UIManager.LoadLevel(Backend.Services.CareerService.CurrentLevelId);
            Support.Start.Until(() => GameManager.GameState == GameManager.State.Playing, 900);
            return GameManager.Player;
        }

        /// <summary>Starts at the locker room and marks the endless tutorial done, as the game does once it is played.</summary>
        public static void EndlessTutorialDone()
        {
            Support.Start.ToLockerRoom();
            Backend.Services.UserService.User.tutorialModel.SetFlag("endlessTutorial", true);
        }

        /// <summary>Starts an endless run from the play menu (its tutorial done) and runs until the loading screen's power-up store shows.</summary>
        public static LSPowerUpStoreHolder ToEndlessStore()
        {
            EndlessTutorialDone();
            UIManager.instance.playMenu.OnLoadEndless();
            LSPowerUpStoreHolder store = UIManager.instance.levelLoadingScreen.powerUpStoreHolder;
            Support.Start.Until(() => store.showing, 900);
            return store;
        }

        /// <summary>Runs until the loading run is on.</summary>
        public static MIMPlayer UntilRunning()
        {
            Support.Start.Until(() => GameMode.Current.State == GameMode.GameModeState.Running, 900);
            return GameManager.Player;
        }

        /// <summary>The player reaches the finish line: what its contact does (OnHitFinish), since the stand-in world has no colliders.</summary>
        public static void Finish()
        {
            GameManager.Player.CurrentState = MIMCharacterBase.CharacterState.Finished;
        }

        /// <summary>An instance of the level object's prefab at a position in the race; author sets up the prefab first.</summary>
        public static T Place<T>(Vector3 position, System.Action<T> author = null) where T : Component
        {
            T prefab = Resources.Load<T>(typeof(T).Name);
            author?.Invoke(prefab);
            T placed = Object.Instantiate(prefab);
            placed.transform.position = position;
            return placed;
        }

        /// <summary>The hit a cast would report on the object's collider at a point.</summary>
        public static RaycastHit Hit(Component target, Vector3 point, Vector3 normal)
        {
            Collider collider = target.GetComponent<Collider>() ?? target.gameObject.AddComponent<BoxCollider>();
            return new RaycastHit { collider = collider, point = point, normal = normal };
        }

        /// <summary>A touch of finger 0: down at from, dragged to to, held for the frames, then lifted.</summary>
        public static void Drag(Vector2 from, Vector2 to, int heldFrames)
        {
            Input.SimulateTouch(0, TouchPhase.Began, from);
            Support.Start.Frames(1);
            Input.SimulateTouch(0, TouchPhase.Moved, to);
            Support.Start.Frames(heldFrames);
            Input.SimulateTouch(0, TouchPhase.Ended, to);
            Support.Start.Frames(2);
        }

        /// <summary>A tap of finger 0.</summary>
        public static void Tap(Vector2 at)
        {
            Input.SimulateTouch(0, TouchPhase.Began, at);
            Support.Start.Frames(1);
            Input.SimulateTouch(0, TouchPhase.Ended, at);
            Support.Start.Frames(2);
        }
    }
}
