/*
 * Shows, hides or clears one UI element (a screen, an overlay item or a tutorial popup) when
 * triggered, and can pause the game until the event ends. OnTrigger replaces the base version
 * without calling it, so it plays the trigger clip itself and calls End only when autoHide is set.
 * Popups instead end through the close callback, or right away on Hide and Clear. OnTriggerEnd
 * restores a pause this event set and removes the current overlay item for overlays. It then runs
 * the base end handling, which plays the end clip and triggers the chain events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scripting event for handling the user interface (single)
/// </summary>
public class UIScriptingEvent : ScriptingEvent
{
    public Type type = Type.Screen;
    public Action action = Action.Show;

    public bool pauseWhileActive = false;
    public TutorialPopup.TutorialPopupTypes popupType;
    public OverlayScreen.OverlayType overlayType;
    public UIEvents.UIScreen screenType;

    public bool autoHide = true;

    /// <summary>
    /// The game state captured just before this event paused the game; it is only read while
    /// pausedByEvent is true.
    /// </summary>
    private GameManager.State previousState;

    /// <summary>
    /// True while this event holds a pause that it set itself.
    /// </summary>
    private bool pausedByEvent = false;

    /// <summary>
    /// When the scripting event is triggered, do the work here.
    /// NOTE: You must add 'base.OnTrigger()' at the end every time you override this function!
    /// </summary>
    public override void OnTrigger()
    {
        // Stop all waits
        StopAllCoroutines();

        // Try again later if the UI isn't ready
        if (!UIManager.isReady)
        {
            Debug.Log("UI isn't ready, retrying " + name + " in 1 second...");
            // Trigger with a delay reschedules through a coroutine, and the StopAllCoroutines call
            // above cancels any earlier pending retry, so only one retry waits at a time.
            Trigger(1.0f);
            return;
        }

        AudioManager.PlaySFXClip(triggerClip, 1f);

        // Pause when active
        if (action == Action.Show && pauseWhileActive)
        {
            // Skipped when the game is already paused, so pausedByEvent stays false and
            // OnTriggerEnd will not lift a pause set elsewhere.
            if (GameManager.GameState != GameManager.State.Paused)
            {
                previousState = GameManager.GameState;
                GameManager.GameState = GameManager.State.Paused;
                pausedByEvent = true;
            }
        }

        switch (type)
        {
            case Type.Screen:
                switch (action)
                {
                    case Action.Show:                        
                        UIEvents.InvokeShowUIScreenEvent(screenType, true);
                        break;
                    case Action.Hide:
                        // Nothing is hidden here; only a warning is logged.
                        Debug.LogWarning(name + ": Hiding of UIScreens is not supported, show the one you want or clear");                        
                        break;
                    case Action.Clear:
                        // Clearing is done by showing the None screen.
                        UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.None, true);
                        break;
                    default:
                        break;
                }
                break;
            case Type.Overlay:
                switch (action)
                {
                    case Action.Show:
                        UIManager.instance.overlayScreen.ShowItem(overlayType);
                        break;
                    case Action.Hide:
                        UIManager.instance.overlayScreen.RemoveItem(overlayType);
                        break;
                    case Action.Clear:
                        UIManager.instance.overlayScreen.ClearAllItems();
                        break;
                    default:
                        break;
                }
                break;
            case Type.Popup:
                // This overwrites the serialized field for good, so the automatic End below is
                // always skipped for popups.
                autoHide = false;
                switch (action)
                {
                    case Action.Show:
                        // OnPopupClosed is handed over as the close callback, so the event ends
                        // only when that callback runs.
                        PopupManager.ShowTutorialPopup(this.popupType, OnPopupClosed, false);
                        break;
                    case Action.Hide:
                        PopupManager.HideTutorialPopup();
                        End();
                        break;
                    case Action.Clear:
                        PopupManager.HideTutorialPopup();
                        End();
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
        
        // End applies endDelay, so with autoHide the UI element stays up for that many seconds
        // before OnTriggerEnd runs.
        if (autoHide)
        {
            End();
        }
    }

    public void OnPopupClosed()
    {
        End();
    }

    public override void OnTriggerEnd()
    {        
        // The stored state is restored only when this event set the pause itself.
        if (pauseWhileActive && pausedByEvent)
        {
            // Restores the captured state; for example, a game in Playing before a paused popup
            // goes back to Playing.
            GameManager.GameState = previousState;
            pausedByEvent = false;
        }

        switch (type)
        {
            case Type.Screen:
                break;
            case Type.Overlay:
                // RemoveCurrentItem is called for every overlay action, including Hide and Clear.
                UIManager.instance.overlayScreen.RemoveCurrentItem();
                break;
            case Type.Popup:
                break;
            default:
                break;
        }

        // The base end stops pending coroutines, plays triggerEndClip and triggers the chain
        // events, so it runs after the pause and overlay cleanup.
        base.OnTriggerEnd();
    }

    public enum Action
    {
        Show, Hide, Clear
    }

    public enum Type
    {
        Screen, Overlay, Popup
    }
}
