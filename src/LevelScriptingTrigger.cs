/*
 * Maps level events broadcast through GameEvents.levelEvent onto arrays of scripting events,
 * triggering the array that matches each event type. Subscription follows the component's enabled
 * state: OnEnable subscribes and OnDisable unsubscribes through IsListening. The isListening flag
 * keeps the handler from being added or removed twice.
 */
using UnityEngine;

/// <summary>
/// A trigger that listens for level events like activate, starting, checkpoints, restarting and completing
/// </summary>
public class LevelScriptingTrigger : ScriptingTrigger
{
    public ScriptingEvent[] onActivated;
    public ScriptingEvent[] onIntro;
    public ScriptingEvent[] onCountdown;
    public ScriptingEvent[] onStart;
    public ScriptingEvent[] onRestart;
    public ScriptingEvent[] onComplete;

    /// <summary>
    /// Mirrors whether OnLevelEvent is currently attached to GameEvents.levelEvent; only
    /// IsListening changes it.
    /// </summary>
    private bool isListening = false;

    #region Monobehavior_functions

    void OnEnable()
    {
        IsListening = true;
    }

    void OnDisable()
    {
        IsListening = false;
    }

    #endregion

    #region Event_handling

    private void OnLevelEvent(GameEvents.LevelEventType type)
    {
        // The Enabled check runs per event, so a disabled trigger stays subscribed but ignores
        // every event until it is enabled again.
        if (!Enabled)
        {
            return;
        }

        switch (type)
        {
            case GameEvents.LevelEventType.Activated:
                // ActivateEvent skips null arrays and null entries, so an unassigned array for an
                // event type simply does nothing.
                ActivateEvent(onActivated);
                break;
            case GameEvents.LevelEventType.Intro:
                ActivateEvent(onIntro);
                break;
            case GameEvents.LevelEventType.Countdown:
                ActivateEvent(onCountdown);
                break;
            case GameEvents.LevelEventType.Start:
                ActivateEvent(onStart);
                break;
            case GameEvents.LevelEventType.Restart:
                ActivateEvent(onRestart);
                break;
            case GameEvents.LevelEventType.Checkpoint:                
                break;
            case GameEvents.LevelEventType.Complete:
                ActivateEvent(onComplete);
                break;
            default:
                break;
        }
    }

    #endregion

    #region Private_functions

    public bool IsListening
    {
        set
        {
            // Only a real change of state touches the subscription; setting the same value twice
            // is a no-op, so the handler never stacks.
            if (value && !isListening)
            {
                Debug.Log(name + " is listening...");
                isListening = true;
                GameEvents.levelEvent += OnLevelEvent;
            }
            else if (!value && isListening)
            {
                isListening = false;
                GameEvents.levelEvent -= OnLevelEvent;
            }
        }
        get
        {
            return isListening;
        }
    }

    #endregion
}
