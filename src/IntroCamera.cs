/*
 * Subscribes to GameEvents.levelEvent while the component is enabled and unsubscribes when it is
 * disabled, so events reach OnLevelEvent only during that time. Of the level event types, only
 * Intro is routed anywhere, to StartIntro.
 */
using UnityEngine;

public class IntroCamera : MonoBehaviour {
    public Lorviro.IBCamera ibCam;
    public float startZoomValue = -10.0f;
    public Vector3 positionOffset = Vector3.zero;


    private void OnEnable() {
        GameEvents.levelEvent += OnLevelEvent;
    }

    private void OnDisable() {
        GameEvents.levelEvent -= OnLevelEvent;
    }

    /// <summary>
    /// The switch lists each GameEvents.LevelEventType case; only Intro has an action.
    /// </summary>
    private void OnLevelEvent(GameEvents.LevelEventType type) {
        switch(type) {
            case GameEvents.LevelEventType.Activated:
                
                break;
            case GameEvents.LevelEventType.Intro:
                StartIntro();
                break;
            case GameEvents.LevelEventType.Start:
                
                break;
            case GameEvents.LevelEventType.Restart:

                break;
            case GameEvents.LevelEventType.Checkpoint:

                break;
            case GameEvents.LevelEventType.Complete:

                break;
        }
    }

    private void StartIntro() {
    }
}
