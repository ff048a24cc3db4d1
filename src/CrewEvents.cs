using UnityEngine;

/// <summary>
/// Events that trigger when something related to crew members occurs
/// </summary>
public class CrewEvents : MonoBehaviour
{
    /// <summary>
    /// Static events, so subscribers must unsubscribe on destroy or they stay referenced.
    /// </summary>
    public delegate void CrewLevelUpEvent(CrewMemberType member);
    public static event CrewLevelUpEvent crewLevelUp;
    /// <summary>
    /// Triggered when a crew member levels up
    /// </summary>
    /// <param name="member"></param>
    public static void InvokeCrewLevelUpEvent(CrewMemberType member)
    {
        // The null check skips raising when nobody has subscribed.
        if (crewLevelUp != null) crewLevelUp(member);
    }

    public delegate void ShuttleSentAwayEvent();
    public static event ShuttleSentAwayEvent shuttleSentAway;
    /// <summary>
    /// Triggered when the shuttle is sent away
    /// </summary>
    public static void InvokeShuttleSentAwayEvent()
    {
        if (shuttleSentAway != null) shuttleSentAway();
    }

    public delegate void ShuttleReturnEvent();
    public static event ShuttleReturnEvent shuttleReturn;
    /// <summary>
    /// Triggered when the shuttle returns
    /// </summary>
    public static void InvokeShuttleReturnEvent()
    {
        if (shuttleReturn != null) shuttleReturn();
    }
}
