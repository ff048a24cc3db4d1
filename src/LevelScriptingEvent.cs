using UnityEngine;

/// <summary>
/// A scripting event for controlling the level: start, restart, reload, finish, pause, resume, next level and countdown.
/// Can be chained as well with other scripting events.
/// </summary>
public class LevelScriptingEvent : ScriptingEvent
{
    /// <summary>
    /// Chosen in the inspector; each value maps to exactly one action in OnTrigger.
    /// </summary>
    [Header("Level event")]
    public Type type = Type.Start;

    /// <summary>
    /// When the scripting event is triggered, do the work here.
    /// NOTE: You must add 'base.OnTrigger()' at the end every time you override this function!
    /// </summary>
    public override void OnTrigger()
    {
        switch (type)
        {
            case Type.Start:
                LevelEvents.LevelTriggerEvent(LevelEvents.LevelTriggerType.Start);
                break;
            case Type.Restart:
                // Restart resets the current level data, while Reload reloads the level; the two
                // are separate actions.
                LevelManager.CurrentLevelData.ResetLevel();
                break;
            case Type.Reload:
                LevelManager.CurrentLevelData.ReloadLevel();
                break;
            case Type.Finish:
                // Finishing is done by changing the player's state, not by raising a level trigger
                // event.
                GameManager.Player.CurrentState = MIMCharacterBase.CharacterState.Finished;
                break;
            case Type.Pause:
                GameManager.Pause();
                break;
            case Type.Resume:
                GameManager.Resume();
                break;
            case Type.NextLevel:
                // The loading screen is shown before the next level load is requested, so it is
                // already up while loading runs.
                UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LoadingScreen, true);
                LevelManager.LoadNextLevel();
                break;
            case Type.Countdown:
                LevelEvents.LevelTriggerEvent(LevelEvents.LevelTriggerType.Countdown);
                break;
            default:
                break;
        }

        // The base call comes last, so the trigger sound, the end request and any chain events
        // follow the level action.
        base.OnTrigger();
    }

    public enum Type
    {
        /// <summary>
        /// New values should go at the end, because serialized fields store the enum by its number.
        /// </summary>
        Start, Restart, Finish, Pause, Resume, NextLevel, Countdown, Reload
    }
}
