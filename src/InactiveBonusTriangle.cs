/*
 * Binds a countdown label to the energy timer and hides it whenever that timer has run out,
 * listening to timer service events while the object is enabled.
 */
using UnityEngine;
using Backend.Service;
using Backend.Model;
using UnityEngine.UI;

public class InactiveBonusTriangle : MonoBehaviour {
    public LocalizedTimer timeLeftLabel;
    private bool initialized;

    void Init()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;
    }

    void OnEnable()
    {
        Init();
        timeLeftLabel.timerID = "energyTimer";
        // Subscribing here and unsubscribing in OnDisable keeps one handler per enable cycle.
        Backend.Services.TimerService.timerUpdatedEvent += OnTimerUpdatedEvent;
        // This only hides the label; OnTimerUpdatedEvent shows it again once the timer reports
        // time left.
        if (timeLeftLabel.timerModel.secondsRemaining < 1)
        {
            timeLeftLabel.gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        Backend.Services.TimerService.timerUpdatedEvent -= OnTimerUpdatedEvent;
    }

    private void OnTimerUpdatedEvent(string timerId, TimerModel model)
    {
        if (timerId == "energyTimer")
        {
            timeLeftLabel.gameObject.SetActive(model.secondsRemaining > 0);
        }
    }
}
