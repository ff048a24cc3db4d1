/*
 * Each frame while enabled, compares the current game mode's level timer against the configured
 * time. It calls Trigger once the timer has reached that time.
 */
using UnityEngine;

public class TimerScriptingTrigger : ScriptingTrigger
{
    public Type type = Type.LevelTimer;

    public float time = 0;    

    public void CheckTimer()
    {
        if (!Enabled)
        {
            return;
        }

        switch (type)
        {
            case Type.LevelTimer:
                // Example: with time 30, nothing happens while LevelTimerSeconds is 29.9, and
                // Trigger is called from the frame it reaches 30 or more.
                if (GameMode.Current.LevelTimerSeconds >= time)
                {
                    Trigger();
                }
                break;
            default:
                break;
        }
    }

    void Update()
    {
        if (Enabled)
        {
            // CheckTimer repeats the Enabled check so it can also be called directly from outside
            // Update.
            CheckTimer();
        }
    }

    public enum Type
    {
        LevelTimer
    }
}
