using UnityEngine;

/// <summary>
/// Base class for all scripting triggers
/// </summary>
public class ScriptingTrigger : LevelTriggerBase
{
    public ScriptingEvent[] scriptingEvents;

    protected bool wasUpdated = false;
    protected bool wasTriggered = false;
    protected float runningTime = 0.0f;
        
    /// <summary>
    /// Invoke the scripting event if it was triggered
    /// </summary>
    /// <param name="point"></param>
    /// <param name="direction"></param>
    public override void Trigger(Vector3 point, Vector3 direction)
    {
        // Triggers without events never mark themselves as triggered and never disable themselves
        // as one-time.
        if (Enabled && scriptingEvents != null && scriptingEvents.Length > 0)
        {
            wasTriggered = true;
            runningTime = 1.0f;
            
            ActivateEvent(scriptingEvents);        
            
            if (isOneTime)
            {
                // A one-time trigger disables itself only after its events have been started.
                Enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Null entries are skipped, and each event applies its own trigger delay.
    /// </summary>
    public void ActivateEvent(ScriptingEvent[] events)
    {        
        if (events != null && events.Length > 0)
        {
            foreach (ScriptingEvent item in events)
            {
                if (item != null)
                {
                    item.Trigger();
                }
            }
        }
    }
}
