using System.ComponentModel;
using UnityEngine;

/// <summary>
/// Counts property changes in the current tracking data and fires once the count reaches
/// targetCount.
/// </summary>
public class CounterScriptingTrigger : ScriptingTrigger
{
    [Header("Counter trigger")]
    public string propertyName = string.Empty;
    /// <summary>
    /// Compared with greater-or-equal, so a target of 0 or less fires on the first change or
    /// SetCount.
    /// </summary>
    public float targetCount = 1;

    private float currentCount = 0;
    private bool isListening;

    #region Monobehavior_functions

    /// <summary>
    /// Subscribing in Start assumes the current tracking data already exists at that point.
    /// </summary>
    void Start()
    {
        IsListening = true;        
    }

    void OnDestroy()
    {
        IsListening = false;
    }

    #endregion

    #region Event_Handling

    /// <summary>
    /// Counts only changes whose property name matches exactly and only while the trigger is
    /// enabled.
    /// </summary>
    void OnTrackingPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (Enabled && e.PropertyName == propertyName)
        {
            IncreaseCount();
        }
    }

    #endregion

    #region Public_functions

    /// <summary>
    /// Set the current count explicitly.  Will cause the event to be triggered
    /// immediately if the count is greater or the same as the target count.
    /// </summary>
    /// <param name="count">The target count.</param>
    public void SetCount(int count)
    {
        SetCount((float) count);
    }

    /// <summary>
    /// Set the current count explicitly.  Will cause the event to be triggered
    /// immediately if the count is greater or the same as the target count.
    /// </summary>
    /// <param name="count">The target count.</param>
    public void SetCount(float count)
    {        
        // Setting a count at or above the target fires at once; setting it lower only stores it.
        currentCount = count;
        Validate();
    }

    /// <summary>
    /// Increase the current count by 1.  Will cause the event to be triggered
    /// if the count is greater or the same as the target count.
    /// </summary>
    public void IncreaseCount()
    {
        wasUpdated = true;
        runningTime = 1.0f;

        currentCount += 1;
        Validate();
    }

    /// <summary>
    /// When not one-time, every further change at or above the target fires again.
    /// </summary>
    private void Validate()
    {
        // Wheh targetcount is reached, trigger
        if (currentCount >= targetCount)
        {
            if (isOneTime)
            {                
                // One-time triggers unsubscribe before firing, so later changes are ignored until
                // Reset.
                IsListening = false;
            }

            Trigger();
        }
    }

    public override void Reset()
    {
        // Reset clears the count and subscribes again, even for one-time triggers.
        currentCount = 0;

        IsListening = true;

        base.Reset();
    }

    #endregion

    #region Private_functions

    public bool IsListening
    {
        set
        {
            // The flag guards against subscribing twice or unsubscribing a handler that was never
            // added.
            if (value && !isListening)
            {
                isListening = true;
                // The handler is attached to whichever tracking data is current at the time;
                // replacing that object later leaves the subscription on the old one.
                TrackingManager.CurrentTrackingData.PropertyChanged += OnTrackingPropertyChanged;
            }
            else if (!value && isListening)
            {
                isListening = false;
                TrackingManager.CurrentTrackingData.PropertyChanged -= OnTrackingPropertyChanged;
            }
        }
        get
        {
            return isListening;
        }
    }

    #endregion
}
