using UnityEngine;

/// <summary>
/// Yield waiting for a certain time, used as yield return new WaitForSecondsRealtime( 1.0f )
/// Waits for seconds as real time ( Time.realtimeSinceStartup )
/// </summary>
public class WaitForSecondsRealtime : CustomYieldInstruction
{
    readonly float _endTime;
    
    public override bool keepWaiting
    {
        get
        {
            // Uses real time, so pausing via timeScale does not lengthen the wait.
            return _endTime > Time.realtimeSinceStartup;
        }
    }

    public WaitForSecondsRealtime(float seconds):base()
    {
        _endTime = Time.realtimeSinceStartup + seconds;
    }
}
