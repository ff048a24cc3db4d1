/*
 * Placeholder row that shows a countdown when its timer exists and is active, and otherwise shows
 * a waiting-for-players label. While the countdown is shown, the row listens to tournament
 * messages. An instance_timer_expired message switches it back to the waiting state, and any
 * message, or disabling the object, removes the listener.
 */
using Backend.Model;
using GameSparks.Api.Messages;
using UnityEngine;

public class SOLRALIOEmptyRow : MonoBehaviour
{
    public GameObject waitingForPlayersLabel;
    public GameObject timerLayer;
    public UnityEngine.UI.LocalizedTimer timer;

    string timerId = string.Empty;

    /// <summary>
    /// Tracks whether OnTournamentMessage is attached, so removal happens only after an add.
    /// </summary>
    bool eventListenerRegistered;

    public void SetData(string timerId)
    {
        this.timerId = timerId;

        // The countdown needs a non-empty id, a timer found by TimerService, and that timer being
        // active; otherwise the waiting label is shown.
        if(!string.IsNullOrEmpty(timerId) && Backend.Services.TimerService.GetTimer(timerId, false) != null && Backend.Services.TimerService.GetTimer(timerId, false).active)
        {
            waitingForPlayersLabel.SetActive(false);
            timerLayer.SetActive(true);
            timer.timerID = timerId;
            // Removing first keeps repeated SetData calls from attaching the handler twice.
            UnRegisterEventListener();
            eventListenerRegistered = true;
            Backend.Services.MessageService.tournamentMessage += OnTournamentMessage;
        }
        else
        {
            UnRegisterEventListener();
            waitingForPlayersLabel.SetActive(true);
            timerLayer.SetActive(false);
        }            
    }

    void OnTournamentMessage(ScriptMessage msg)
    {
        // The handler detaches on the first message of any reason, so messages after an unrelated
        // one are not received.
        UnRegisterEventListener();
        switch (msg.Data.GetString("reason"))
        {
            case "instance_timer_expired":
                SetData(string.Empty);
                break;
        }
    }

    private void OnDisable()
    {
        UnRegisterEventListener();
    }

    void UnRegisterEventListener()
    {
        if (eventListenerRegistered)
        {
            Backend.Services.MessageService.tournamentMessage -= OnTournamentMessage;
        }
        eventListenerRegistered = false;
    }
}
