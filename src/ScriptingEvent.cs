using System.Collections;
using UnityEngine;

/// <summary>
/// Base class for all scripting events
/// </summary>
[System.Serializable]
public class ScriptingEvent : MonoBehaviour
{
    /// <summary>
    /// Delays are in seconds; zero or less runs the step at once, in the same call.
    /// </summary>
    [Header("Scripting event")]
    public AudioClip triggerClip;
    public AudioClip triggerEndClip;
    public float triggerDelay = 0.0f;
    public float endDelay = 0.0f;
    [Tooltip("Chain events trigger after this event completes")]
    public ScriptingEvent[] chainEvents;

    /// <summary>
    /// isActive stays true from OnTrigger until OnTriggerEnd.
    /// </summary>
    protected bool isActive = false;
    protected float runningTime = 0.0f;

    public bool isEnabled = true;

    /// <summary>
    /// Invoke this whenever you want the event to trigger itself
    /// (using the configured trigger delay)
    /// </summary>
    public void Trigger()
    {
        Trigger(triggerDelay);
    }

    /// <summary>
    /// Same as above but waits for X seconds
    /// </summary>
    /// <param name="delay">Delay in seconds</param>
    public void Trigger(float delay)
    {
        // A disabled event ignores Trigger calls, including ones that would only be delayed.
        if (!isEnabled)
        {
            return;
        }

        if (delay <= 0.0f)
        {
            OnTrigger();
        }
        else
        {
            // Delays run as coroutines on this component, so Cancel, StopAllCoroutines, or
            // disabling the object drops a pending trigger.
            StartCoroutine(DelayedTrigger(delay));
        }
    }

    private IEnumerator DelayedTrigger(float delay)
    {
        yield return new WaitForSeconds(delay);

        OnTrigger();
    }

    /// <summary>
    /// Invoke this whenever the event has completed or should end
    /// (using the configured end delay)
    /// </summary>
    public void End()
    {
        End(endDelay);
    }

    /// <summary>
    /// Same as above but waits for X seconds
    /// </summary>
    /// <param name="delay">Delay in seconds</param>
    public void End(float delay)
    {
        // End is not gated by isEnabled, so a disabled event can still finish and fire its chain.
        if (delay <= 0.0f)
        {
            OnTriggerEnd();
        }
        else
        {
            StartCoroutine(DelayedEnd(delay));
        }
    }

    private IEnumerator DelayedEnd(float delay)
    {
        yield return new WaitForSeconds(delay);

        OnTriggerEnd();
    }

    /// <summary>
    /// Trigger an array of scripting events
    /// </summary>
    /// <param name="events"></param>
    protected void TriggerEvents(ScriptingEvent[] events)
    {
        if (!HasEvents(events))
        {
            return;
        }

        foreach (ScriptingEvent scriptingEvent in events)
        {
            // Null entries and self references are skipped, so an event cannot chain straight into
            // itself; longer loops are still possible.
            if (scriptingEvent == null || scriptingEvent == this)
            {
                continue;
            }

            scriptingEvent.Trigger();
        }
    }

    /// <summary>
    /// Checks if an array is defined and has scripting events in it
    /// </summary>
    /// <param name="events"></param>
    /// <returns></returns>
    public bool HasEvents(ScriptingEvent[] events)
    {
        return (events != null && events.Length > 0);
    }

    /// <summary>
    /// Terminate the current delay coroutines
    /// </summary>
    public void Cancel()
    {
        // This also stops a pending end, so the chain events of that end will not fire.
        StopAllCoroutines();
    }

    /// <summary>
    /// When the scripting event is triggered, do the work here.
    /// NOTE: You must add 'base.OnTrigger()' at the end every time you override this function!
    /// </summary>
    public virtual void OnTrigger()
    {
        if (!isEnabled)
        {
            return;
        }

        isActive = true;
        // runningTime is set but never read in this class.
        runningTime = 1.0f;

        // Stops any pending delayed trigger or end before the new run, so repeated triggers do not
        // stack.
        StopAllCoroutines();

        AudioManager.PlaySFXClip(triggerClip, 1f);

        // By default, all events immediately request to end
        // (which of course can also be delayed)
        End();
    }

    /// <summary>
    /// When the scripting event is ended, do the actions here.
    /// NOTE: You must add 'base.OnTriggerEnd()' at the end every time you override this function!
    /// </summary>
    public virtual void OnTriggerEnd()
    {
        // The end sound plays and the chain fires on every end, including an early one forced by
        // End(0).
        isActive = false;

        StopAllCoroutines();

        AudioManager.PlaySFXClip(triggerEndClip, 1f);

        TriggerEvents(chainEvents);
    }
}
