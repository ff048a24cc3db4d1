/*
 * Raises the static tickEvent at most once per frame, whenever another whole second of unscaled
 * real time has passed since Start, and only while a subscriber exists.
 */
using UnityEngine;

public class TimerHandler : MonoBehaviour
{
    public delegate void TimerTickEvent();
    public static event TimerTickEvent tickEvent;

    float startTime;
    float lastSec;

    void Start()
    {
        startTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        if (tickEvent != null)
        {
            float seconds = Mathf.Floor(Time.realtimeSinceStartup - startTime);
            if (seconds > lastSec)
            {
                lastSec = seconds;
                tickEvent();
            }
        }
    }
}
