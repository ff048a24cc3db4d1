using System;
using UnityEngine;

/// <summary>
/// A scripting event for controlling triggers
/// </summary>
public class TriggerScriptingEvent : ScriptingEvent
{
    public TriggerScriptingItem[] triggers;

    /// <summary>
    /// When the scripting event is triggered, do the work here.
    /// NOTE: You must add 'base.OnTrigger()' at the end every time you override this function!
    /// </summary>
    public override void OnTrigger()
    {
        // Returns before base.OnTrigger when the list is empty, so neither the end step nor the
        // chain runs.
        if (triggers == null || triggers.Length == 0)
        {
            Debug.LogWarning("TriggerScriptingEvent " + name + " has no target");
            return;
        }

        foreach (TriggerScriptingItem item in triggers)
        {
            // The reset happens before the enabled and one-time flags are applied, so those
            // settings override whatever Reset restores.
            if (item.reset)
            {
                item.trigger.Reset();
            }

            switch (item.isEnabled)
            {
                case Enabled.Enable:
                    item.trigger.Enabled = true;
                    break;
                case Enabled.Disable:
                    item.trigger.Enabled = false;
                    break;
                default:
                    break;
            }

            switch (item.isRepeating)
            {
                case Repeating.OneTime:
                    // isOneTime is changed on the target trigger itself and stays that way until
                    // something else changes it.
                    item.trigger.isOneTime = true;
                    break;
                case Repeating.Repeating:
                    item.trigger.isOneTime = false;
                    break;
                default:
                    break;
            }
        }

        base.OnTrigger();
    }

    [Serializable]
    public class TriggerScriptingItem
    {
        public ScriptingTrigger trigger;
        /// <summary>
        /// Enabled has no value that leaves the trigger as it is, so every item always sets it to
        /// enabled or disabled.
        /// </summary>
        public Enabled isEnabled = Enabled.Enable;
        public Repeating isRepeating;
        public bool reset = true;
    }

    public enum Enabled { Enable, Disable}

    public enum Repeating { OneTime, Repeating}
}
